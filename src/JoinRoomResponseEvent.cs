/// <summary>
/// meaning a response to a JoinRoomEvent from the server
/// </summary>
public class JoinRoomResponseEvent : ClientGameEvent
{

    public bool IsOwner { get; set; }
    public bool IsReadOnly { get; set; }
    public string Message { get; set; } 

    public JoinRoomResponseEvent()
    {
        EventType = 19;
    }

    public override void Parse(BEBinaryParser dis)
    {
        // On success the payload is two flag bytes, each true only if it equals 1; on error the
        // whole payload is taken as message text.
        if (GetError() == 0)
        {
            IsOwner = dis.ReadByte() == 1;
            IsReadOnly = dis.ReadByte() == 1;
        } else {
            Message = IOUtils.getString(dis, ByteArrayLength);
        }
    }
}
