/// <summary>
/// Event type 28, carrying only the common header fields.
/// </summary>
public class BlockTypeResponseEvent : ClientGameEvent
{
    public BlockTypeResponseEvent()
    {
        EventType = 28;
    }
}
