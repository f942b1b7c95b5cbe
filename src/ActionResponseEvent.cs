/// <summary>
/// response of the server to an action of the player
/// </summary>
public class ActionResponseEvent : ClientGameEvent
{
    public ActionResponseEvent()
    {
        EventType = 35;
    }
}
