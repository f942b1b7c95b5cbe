/// <summary>
/// Holds a player's id, name, skin id and camera.
/// </summary>
public class PlayerInfo 
{
	public int Id;
	public string Name;
	public int SkinId;

    public MultiplayerCamera Camera;
}
