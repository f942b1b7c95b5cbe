/// <summary>
/// Ad formats: a banner, a fullscreen ad, or a rewarded ad.
/// </summary>
public enum AdsTypes
{
	Banner,
	Fullscreen,
	Rewarded,
}
