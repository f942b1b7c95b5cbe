/// <summary>
/// Event meaning a player moved on the world map. 
/// </summary>
public class PlayerMoveEvent : ClientGameEvent
{

	private readonly MultiplayerCamera camera;

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public PlayerMoveEvent()
    {
        EventType = 32;
        camera = new MultiplayerCamera();
    }

	public MultiplayerCamera getCamera()
	{
		return camera;
	}

    public override void Parse(BEBinaryParser dis)
    {
        ObjectCodec.decode(dis, camera);
    }
}
