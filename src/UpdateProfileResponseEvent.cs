/// <summary>
/// Event type 56, carrying only the common header fields.
/// </summary>
public class UpdateProfileResponseEvent : ClientGameEvent
{
    public UpdateProfileResponseEvent()
    {
        EventType = 56;
    }
}
