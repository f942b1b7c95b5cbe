/// <summary>
/// event meaning returns a the client with an updated character
/// </summary>
public class UpdatePlayerInfoResponse : ClientGameEvent  {

    public PlayerInfo Player { get; private set; }
    
    public UpdatePlayerInfoResponse() {
		this.EventType = 57;
        Player = new PlayerInfo();
    }

    public override void Parse(BEBinaryParser dis) {
        ObjectCodec.decodeInfo(dis, Player);
    }

}
