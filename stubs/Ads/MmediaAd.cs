// Stand-in for the Millennial Media ad plug-in's MmediaAd: there is never an ad. Load requests report
// "no ad" through MmediaAdAgent's failure events; show, hide and refresh do nothing.
public class MmediaAd
{
	private const string NoAd = "no ad";

	private static MmediaAd _instance;

	public static MmediaAd Instance()
	{
		return _instance ?? (_instance = new MmediaAd());
	}

	// The ad type and pivot are the game's own AdBannerType/AdPivot enums, which this library can't name.
	public void LoadBannerAd(object bannerType, object pivot, int horizontalOffset, int verticalOffset, bool isTestMode)
	{
		MmediaAdAgent.RaiseFailedToReceiveAd(NoAd);
	}

	public void ShowBannerAd()
	{
	}

	public void HideBannerAd()
	{
	}

	public void DestroyBannerAd()
	{
	}

	public void RefreshBannerAd()
	{
		MmediaAdAgent.RaiseFailedToReceiveAd(NoAd);
	}

	public void LoadInterstitialAd(bool isTestMode)
	{
		MmediaAdAgent.RaiseFailedToReceiveAdInterstitial(NoAd);
	}

	public void ShowInterstitialAd()
	{
	}
}
