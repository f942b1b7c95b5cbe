/// <summary>
/// Advertising networks that can be named as the source of an ad.
/// </summary>
public enum AdProvider
{
	Millenial,
	Flurry,
	Appodeal,
	Unityads,
	Microsoftadvertising,
	PlayHaven,
}
