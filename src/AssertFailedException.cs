/*
 * Exception that carries only a message, passed straight to the Exception base.
 */
using System;

public class AssertFailedException : Exception
{
    public AssertFailedException(string message) : base(message)
    {
    }
}
