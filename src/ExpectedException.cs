/*
 * Attribute that records an exception type in its settable ExceptionType property.
 */
using System;

public class ExpectedException : Attribute
{
    public ExpectedException(Type exceptionType)
    {
        ExceptionType = exceptionType;
    }

    public Type ExceptionType { get; set; }
}
