/// <summary>
/// Pairs a player id with an integer action code.
/// </summary>
public class PlayerAction
{
    public int playerId;
    public int action;
}
