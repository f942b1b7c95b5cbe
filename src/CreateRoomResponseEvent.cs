/// <summary>
/// response to a request for creating a room
/// </summary>
public class CreateRoomResponseEvent : ClientGameEvent {

    private string uploadToken;

    public CreateRoomResponseEvent()
    {
        this.EventType = 15;
    }

    public string getUploadToken()
    {
        return uploadToken;
    }

    public override void Parse(BEBinaryParser dis)
    {
        uploadToken = IOUtils.getString(dis, ByteArrayLength);
    }
}
