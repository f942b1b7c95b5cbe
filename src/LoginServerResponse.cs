/// <summary>
/// Error codes of the server's answer to a login (LoginResponseEvent).
/// </summary>
public enum LoginServerResponse
{
	IpBlacklisted = -3,
	DeviceIdBlacklisted = -4,
	BadWord = -5,
	NameTooLong = -6,
	NameForbidden = -7
}
