/// <summary>
/// Data holder for a player's login: name, skin, and client and device details.
/// </summary>
public class Login
{
	public string playerName;
	public short skin;

	public string clientVersion;
	public string deviceId;
    public string deviceName;
    public string osVersion;
    public string androidApiLevel;
}
