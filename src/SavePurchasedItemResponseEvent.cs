/// <summary>
/// Event type 59, carrying only the common header fields.
/// </summary>
public class SavePurchasedItemResponseEvent : ClientGameEvent
{
    public SavePurchasedItemResponseEvent()
    {
        EventType = 59;
    }
}
