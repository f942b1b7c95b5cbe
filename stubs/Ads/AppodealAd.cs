// Stand-in for the Appodeal ad plug-in's AppodealAd: there is never an ad. Nothing is ready, load
// requests report failure, show requests show nothing and raise no shown/closed (no reward).
using System;

public class AppodealAd
{
	public enum BannerPosition
	{
		Top,
		Center,
		Bottom
	}

	private static AppodealAd _instance;

	public static AppodealAd Instance()
	{
		return _instance ?? (_instance = new AppodealAd());
	}

	public event Action FullscreenLoaded;
	public event Action FullscreenFailedToLoad;
	public event Action FullscreenShown;
	public event Action FullscreenClosed;
	public event Action RewardedShown;
	public event Action RewardedClosed;
	public event Action BannerShown;
	public event Action BannerLoaded;
	public event Action BannerFailedToLoad;

	public bool IsFullscreenReady
	{
		get { return false; }
	}

	public bool IsRewardedAdsReady
	{
		get { return false; }
	}

	public void Initialize(string appKey, bool isTestMode, bool isInterstitialsEnabled)
	{
	}

	public void ShowBannderAd(BannerPosition position)
	{
		if (BannerFailedToLoad != null) BannerFailedToLoad();
	}

	public void PreloadBannerAd(BannerPosition position)
	{
		if (BannerFailedToLoad != null) BannerFailedToLoad();
	}

	public void HideBanner(BannerPosition position)
	{
	}

	public void PreloadFullscreenAd()
	{
		if (FullscreenFailedToLoad != null) FullscreenFailedToLoad();
	}

	public void ShowFullscreenAd()
	{
	}

	public void ShowRewardedAd()
	{
	}
}
