/// <summary>
/// Carries two room flags, IsOwner and IsReadOnly, set through the second constructor or the
/// setters.
/// </summary>
public class RoomResponse
{
    public RoomResponse()
    {

    }

    public RoomResponse(bool isOwner, bool isReadOnly) : this() {
        IsOwner = isOwner;
        IsReadOnly = isReadOnly;
    }

    public bool IsOwner {get; set; }
    public bool IsReadOnly {get; set;}
}
