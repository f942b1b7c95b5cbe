/// <summary>
/// communicates the disconnect of a fellow player in the same world as the local player
/// </summary>
public class PlayerDisconnectedEvent : ClientGameEvent
{

    private int enemyId;

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public PlayerDisconnectedEvent()
    {
        EventType = 33;
	}

    public int getEnemyId()
    {
        return enemyId;
    }


    public override void Parse(BEBinaryParser dis)
    {
        enemyId = dis.ReadInt32();
    }
}
