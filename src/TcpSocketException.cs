using System;
/// <summary>
/// thrown when tcp connection is lost or tcp connection is shutting down.
/// </summary>
public class TcpSocketException : Exception
{
    public TcpSocketException(string message, Exception innerEx) : base(message, innerEx)
    {
    }
}
