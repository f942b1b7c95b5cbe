/// <summary>
/// response of the server to a move of the player
/// </summary>
public class MoveResponseEvent : ClientGameEvent
{

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public MoveResponseEvent()
	{
        EventType = 31;
	}
}
