/// <summary>
/// Event meaning a player performed an action. 
/// </summary>
public class PlayerActionEvent : ClientGameEvent
{

	private readonly PlayerAction playerAction;

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public PlayerActionEvent()
    {
        EventType = 36;
        playerAction = new PlayerAction();
    }

	public PlayerAction getPlayerAction()
	{
		return playerAction;
	}

    public override void Parse(BEBinaryParser dis)
    {
            playerAction.playerId = dis.ReadInt32();
            playerAction.action = dis.ReadByte();
    }

}
