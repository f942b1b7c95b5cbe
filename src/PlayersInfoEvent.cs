using System.Collections.Generic;

/// <summary>
/// event meaning a fellows player event, from the world server
/// sends info about the other players in the world
/// </summary>
public class PlayersInfoEvent : ClientGameEvent
{

    public List<PlayerInfo> PlayersInfo { get; private set; }

    public PlayersInfoEvent()
    {
        EventType = 45;
        PlayersInfo = new List<PlayerInfo>();
    }

    public PlayersInfoEvent(List<PlayerInfo> playerInfos)
    {
        EventType = 45;
        PlayersInfo = playerInfos;
    }

    public override void Parse(BEBinaryParser dis)
    {
        if (ByteArrayLength > 0)
        {
            PlayersInfo = ObjectCodec.DecodePlayers(dis.ReadBytes(ByteArrayLength));
        }
    }
}
