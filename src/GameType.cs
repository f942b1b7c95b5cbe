/// <summary>
/// The two game modes, survival and creative.
/// </summary>
public enum GameType
{
	Survival,
	Creative,
}
