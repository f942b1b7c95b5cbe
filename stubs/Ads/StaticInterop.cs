// Stand-in for the Microsoft Advertising (Windows Store) bridge StaticInterop: there is never an ad.
// Showing a banner or loading/showing an interstitial reports an error; nothing is ever ready.
using System;

public static class StaticInterop
{
	private const string NoAd = "no ad";

	public static event Action<bool, string> AdControlBannerError;
	public static event Action InterstitialAdReady;
	public static event Action<string> InterstitialAdError;
	public static event Action InterstitialAdCancelled;
	public static event Action InterstitialAdCompleted;

	public static void ShowAdControlBannerFromWindowsStore(bool isShown, int refreshFrequency)
	{
		if (isShown && AdControlBannerError != null) AdControlBannerError(false, NoAd);
	}

	public static void SetBannerPositionFromWindowsStore(double[] size, double[] margin)
	{
	}

	public static void PreLoadInterstitialAdFromWindowsStore()
	{
		if (InterstitialAdError != null) InterstitialAdError(NoAd);
	}

	public static void ShowInterstitialAdFromWindowsStore()
	{
		if (InterstitialAdError != null) InterstitialAdError(NoAd);
	}

	public static void UnInitializationMicrosoftAdvertisingFromWindowsStore()
	{
	}
}
