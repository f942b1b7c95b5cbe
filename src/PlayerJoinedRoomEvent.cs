/// <summary>
/// Event to communicate the join of a fellow player.
/// It contains information about the player.
/// </summary>
public class PlayerJoinedRoomEvent : ClientGameEvent
{

    public PlayerInfo Player { get; private set; }

    /// <summary> 
    /// default constructor
    /// </summary>
    public PlayerJoinedRoomEvent()
	{
        EventType = 46;       
        Player = new PlayerInfo();
    }

    public override void Parse(BEBinaryParser dis)
    {
        ObjectCodec.decode(dis, Player);
    }

}
