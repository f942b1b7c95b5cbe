/*
 * Adapts the Appodeal SDK, reached through the AppodealAd singleton, to the AbstractAdsProvider
 * contract. A config string of the form position-key sets the banner position, and its key becomes
 * both the banner and fullscreen id. StartSession must run before the show and preload calls. It
 * makes sure the agent object exists, initializes the SDK with FullscreenId and wires SDK events.
 * Shown and closed events are forwarded to the base notifications; load results are only logged.
 * Banner show, preload and hide all use the stored position.
 */
using System;
using UnityEngine;

public class AppodealAdapter : AbstractAdsProvider
{
  /// <summary>
  /// Used for every show, preload and hide call. It starts at Top, and any unknown position word
  /// falls back to Top.
  /// </summary>
  private AppodealAd.BannerPosition _bannerPosition;

  public AppodealAdapter()
  {
    BannerId            = "YOUR_APPODEAL_APP_KEY";
    FullscreenId        = "YOUR_APPODEAL_APP_KEY";
    _bannerPosition = AppodealAd.BannerPosition.Top;
  }

  public override string BannerAdId
  {
    set
    {
      // Example: "bottom-KEY" gives Bottom and ids "KEY". A value with no '-' or with more than
      // one '-' does not give two parts and throws.
      var pair = value.Split('-');
      if (pair.Length != 2)
        throw new ArgumentException("Incorrect Init parameter in SL ad config for Appodeal network");

      switch (pair[0])
      {
        case "top":    _bannerPosition = AppodealAd.BannerPosition.Top; break;
        case "center": _bannerPosition = AppodealAd.BannerPosition.Center; break;
        case "bottom": _bannerPosition = AppodealAd.BannerPosition.Bottom; break;
        default:       _bannerPosition = AppodealAd.BannerPosition.Top; break;
      }

      BannerId            = pair[1];
      FullscreenId        = pair[1];
    }
  }

  public override string FullscreenAdId
  {
    set
    {
      // Takes the whole value without parsing and overwrites both ids. Whichever of the two
      // setters runs last wins.
      BannerId            = value;
      FullscreenId        = value;
    }
  }

  public override bool IsFullscreenAdsReady
  {
    get { return AppodealAd.Instance().IsFullscreenReady; }
  }

  public override bool IsRewardedAdsReady
  {
    get { return AppodealAd.Instance().IsRewardedAdsReady; }
  }

  public override void StartSession(bool isTestMode)
  {
    // Banner readiness is set at session start, not from a load callback.
    IsBannerAdsReady = true;

    // Looks the agent up by name, so a second StartSession does not create another instance.
    if (GameObject.Find("AppodealAdAgent") == null)
      UnityEngine.Object.Instantiate(Resources.Load("AppodealAdAgent"));

    // FullscreenId is the shared key set by the id setters. The third argument comes from
    // AdsManager's interstitial flag.
    AppodealAd.Instance().Initialize(FullscreenId, isTestMode, AdsManager.IsAppodealInterstitialsEnabled);

    AppodealAd.Instance().FullscreenLoaded       += OnFullscreenLoaded;
    AppodealAd.Instance().FullscreenFailedToLoad += OnFullscreenFailedToLoad;
    AppodealAd.Instance().FullscreenShown        += OnFullscreenShown;
    AppodealAd.Instance().FullscreenClosed       += OnFullscreenClosed;
    AppodealAd.Instance().RewardedShown += OnRewardedShown;
    AppodealAd.Instance().RewardedClosed += OnRewardedClosed;
    
    // Of the banner events, only BannerShown reaches the base class; load success and failure are
    // only logged.
    AppodealAd.Instance().BannerShown += OnBannerShown;
    AppodealAd.Instance().BannerLoaded += OnBannerLoaded;
    AppodealAd.Instance().BannerFailedToLoad += OnBannerFailedToLoad;
  }

  private void OnRewardedClosed()
  {
    OnRewardedAdsDismissed();
  }

  private void OnRewardedShown()
  {
    OnRewardedAdsShown();
  }

  private void OnBannerFailedToLoad()
  {
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - failed to load banner. ");
  }

  private void OnBannerLoaded()
  {
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - Received banner ad");
  }

  private void OnBannerShown()
  {
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - OnBannerShown");
    OnBannerAdDisplayed();
  }

  private void OnFullscreenClosed()
  {
    OnFullscreenAdDismissed();
  }

  private void OnFullscreenShown()
  {
    OnFullscreenAdDisplayed();
  }

  private void OnFullscreenFailedToLoad()
  {  
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - Failed To Receive Ad Interstitial");
  }

  private void OnFullscreenLoaded()
  {
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - Received Ad Interstitial");
  }

  public override void ShowBannerAd(AdBannerType type, AdPivot adPivot, int horizontalOffset, int verticalOffset, int refreshFrequency)
  {
    AppodealAd.Instance().ShowBannderAd(_bannerPosition);
    // The SDK call goes first, then the base bookkeeping for the banner request.
    base.ShowBannerAd(type, adPivot, horizontalOffset, verticalOffset, refreshFrequency);
  }

  public override void RefreshBannerAds()
  {
    // Refresh means preloading a banner at the stored position, not showing one.
    AppodealAd.Instance().PreloadBannerAd(_bannerPosition);
  }

  public override void PreloadFullscreenAds()
  {
    Logger.Log(Logger.LogComponents.Appodeal, "AppodealAd - Preloading FullscreenAds");
    AppodealAd.Instance().PreloadFullscreenAd();
  }

  public override void DisplayFullscreenAds()
  {
    AppodealAd.Instance().ShowFullscreenAd();
  }

  public override void DisplayRewardedAds()
  {
    AppodealAd.Instance().ShowRewardedAd();
  }

  public override void HideBannerAds(bool destroy = false)
  {
    // Hides at the stored position, then lets the base handle the destroy flag.
    AppodealAd.Instance().HideBanner(_bannerPosition);
    base.HideBannerAds(destroy);
  }

  public override void EndSession()
  {
    
  }
}
