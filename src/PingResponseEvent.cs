/// <summary>
/// this event is a response to a ping from the client,
/// meaning the client has requested a response from the server.
/// </summary>
public class PingResponseEvent : ClientGameEvent
{

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public PingResponseEvent()
    {
        EventType = 48;
    }
}
