/// <summary>
/// event meaning roomlist event, from the world server
/// </summary>
public class RoomlistEvent : ClientGameEvent
{
    private RoomsPacket roomsPacket;

    public RoomlistEvent()
    {
        this.EventType = 25;
    }

    public RoomsPacket GetRoomsPacket()
    {
        return roomsPacket;
    }

    public override void Parse(BEBinaryParser dis)
    {
        roomsPacket = ObjectCodec.DecodeRoomsPacket(dis, ByteArrayLength);
    }
}
