/// <summary>
/// Method meaning the servers responses to when the client have 
/// recieved its geometry, so the data transfer has been completed
/// successfully
/// </summary>
public class GraphicsInitedResponseEvent : ClientGameEvent  {

    public GraphicsInitedResponseEvent()
    {
        EventType = 38;
    }
}
