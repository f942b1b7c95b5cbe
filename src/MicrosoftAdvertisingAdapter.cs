/*
 * Bridges AbstractAdsProvider to the Windows Store ad control through StaticInterop calls and
 * events. Ids arrive as two-part strings split on '_'. ShowBannerAd compares each request with the
 * previous one. An identical request shows the banner unless it is already showing. A change of
 * pivot or offsets with the same type repositions the control. A change of type hides it with
 * destroy. Fullscreen state is tracked by flags that the interop events update, and a preload
 * asked for while an interstitial is on screen is deferred until it closes. StartSession
 * subscribes the handlers and EndSession uninitializes and unsubscribes them.
 */
using System;
using UnityEngine;

public class MicrosoftAdvertisingAdapter : AbstractAdsProvider
{
  protected string BannerApplicationId;
  protected string FullApplicationId;

  /// <summary>
  /// The last banner request. ShowBannerAd compares against these and updates them only when
  /// something changed.
  /// </summary>
  private AdPivot _prevAdPivot;
  private int     _prevHorizontalOffset;
  private int     _prevVerticalOffset;

  private bool _isFullscreenReady;
  private bool _isFullscreenDisplaying;
  /// <summary>
  /// Set when a preload is requested during display, so the completed or cancelled handler repeats
  /// it.
  /// </summary>
  private bool _isDelayPreLoad;

  private AdBannerType _prevType = AdBannerType.None;

  public bool IsFullscreenDisplaying
  {
    get { return _isFullscreenDisplaying; }
  }

  public override string BannerAdId
  {
    set
    {
      // Example: "unitA_appB" gives BannerId "unitA" and BannerApplicationId "appB". Any id that
      // itself contains '_' throws.
      var pair = value.Split('_');
      if (pair.Length != 2)
        throw new ArgumentException("Incorrect Init parameter in SL ad config for MicrosoftAdvertising network");

      BannerId            = pair[0];
      BannerApplicationId = pair[1];
    }
  }

  public override string FullscreenAdId
  {
    set
    {
      var pair = value.Split('_');
      if (pair.Length != 2)
        throw new ArgumentException("Incorrect Init parameter in SL ad config for MicrosoftAdvertising network");

      FullscreenId      = pair[0];
      FullApplicationId = pair[1];
    }
  }

  public override void ShowBannerAd(AdBannerType type, AdPivot adPivot, int horizontalOffset, int verticalOffset, int refreshFrequency)
  {
    try
    {
      // All four values must match for the plain show path.
      if (_prevAdPivot == adPivot && _prevType == type &&
        _prevHorizontalOffset == horizontalOffset && _prevVerticalOffset == verticalOffset)
      {
        // Returns before base.ShowBannerAd, so the base is not told about a repeated request.
        if (BannerIsShowing) return;
        StaticInterop.ShowAdControlBannerFromWindowsStore(true, refreshFrequency);

        Logger.Log(Logger.LogComponents.MmediaAds, string.Format("Show Mmedia banner ads {0} {1}-{2}",
          adPivot, horizontalOffset, verticalOffset));
      }
      else
      {
        if (_prevType == type)
        {
          double[] margin;
          double[] size;
          SetBannerPosition(type, adPivot, out size, out margin);
          StaticInterop.SetBannerPositionFromWindowsStore(size, margin);
          // A reposition passes 0 as the refresh frequency. Only type and pivot affect size and
          // margin; the offsets are only logged.
          StaticInterop.ShowAdControlBannerFromWindowsStore(true, 0);

          Logger.Log(Logger.LogComponents.MmediaAds, string.Format("Reposition Mmedia banner ads {0} {1}-{2}",
            adPivot, horizontalOffset, verticalOffset));
        }
        else
        {
          // A new type is not loaded here. The control is hidden, and HideBannerAds(true) hides it
          // again and passes destroy to the base. The saved fields below then hold the new type,
          // so an identical next request takes the show path.
          StaticInterop.ShowAdControlBannerFromWindowsStore(false, refreshFrequency);
          HideBannerAds(true);

          Logger.Log(Logger.LogComponents.MmediaAds, string.Format("Load Mmedia banner ads {0} {1}-{2}",
            adPivot, horizontalOffset, verticalOffset));
        }

        _prevAdPivot          = adPivot;
        _prevType             = type;
        _prevHorizontalOffset = horizontalOffset;
        _prevVerticalOffset   = verticalOffset;
      }

      base.ShowBannerAd(type, adPivot, horizontalOffset, verticalOffset, refreshFrequency);
    }
    catch (Exception e)
    {
      // Any exception is logged and swallowed. If it is thrown before the base call, the base
      // bookkeeping is skipped.
      Debug.LogError(e);
    }

  }

  /// <summary>
  /// Size is {width, height} and stays {0,0} for other banner types. Margin is all zeros except for
  /// TopCentered, which gets {0, height - 2, 0, 0}. Example: 320x50 at TopCentered gives margin {0,
  /// 48, 0, 0}.
  /// </summary>
  protected void SetBannerPosition(AdBannerType type, AdPivot adPivot, out double[] size, out double[] margin)
  {
    size = new double[2];
    switch (type)
    {
      case AdBannerType.TabletsIABLeaderBoard728x90:
        size = new double[] {728d, 90d};
        break;
      case AdBannerType.UniversalBanner320X50:
        size = new double[] {320d, 50d};
        break;
    }

    margin = new double[4];
    switch (adPivot)
    {
      case AdPivot.TopCentered:
        margin = new double[] { 0d, size[1] - 2d, 0d, 0d };
        break;
    }
  }

  public override void HideBannerAds(bool destroy = false)
  {
    StaticInterop.ShowAdControlBannerFromWindowsStore(false, 0);
    base.HideBannerAds(destroy);
  }

  public override bool IsFullscreenAdsReady
  {
    get { return _isFullscreenReady; }
  }

  public override void DisplayFullscreenAds()
  {
    Logger.Log(Logger.LogComponents.MmediaAds, "AbstractAdsProvider - Rewarded Ad Displayed");
    // The displaying flag is set and the base is notified before the interop call, so a preload in
    // between is deferred.
    _isFullscreenDisplaying = true;
    OnFullscreenAdDisplayed();
    StaticInterop.ShowInterstitialAdFromWindowsStore();
  }

  public override void PreloadFullscreenAds()
  {
    // Readiness is cleared at once. Only InterstitialAdReady sets it back.
    _isFullscreenReady = false;
    if (!_isFullscreenDisplaying)
    {
      _isDelayPreLoad = false;
      StaticInterop.PreLoadInterstitialAdFromWindowsStore();  
    }
    else
    {
      _isDelayPreLoad = true;
    }
  }


  public override void EndSession()
  {
    StaticInterop.UnInitializationMicrosoftAdvertisingFromWindowsStore();
    StaticInterop.AdControlBannerError   -= AdControlBannerError;
    StaticInterop.InterstitialAdReady    -= InterstitialAdReady;
    StaticInterop.InterstitialAdError    -= InterstitialAdError;
    StaticInterop.InterstitialAdCancelled -= InterstitialAdCancelled;
    StaticInterop.InterstitialAdCompleted -= InterstitialAdCompleted;
  }

  public override void StartSession(bool isTestMode)
  {
    IsBannerAdsReady     = true;
    IsFullscreenAdsReady = false;
    // Presets the type, so a first 728x90 request whose pivot and offsets equal the field defaults
    // takes the show path. Any other type goes down the hide-and-destroy path.
    _prevType = AdBannerType.TabletsIABLeaderBoard728x90;
    double[] margin;
    double[] size;
    SetBannerPosition(_prevType, _prevAdPivot, out size, out margin);

    StaticInterop.AdControlBannerError      += AdControlBannerError;

    StaticInterop.InterstitialAdReady       += InterstitialAdReady;
    StaticInterop.InterstitialAdError       += InterstitialAdError;
    StaticInterop.InterstitialAdCancelled   += InterstitialAdCancelled;
    StaticInterop.InterstitialAdCompleted   += InterstitialAdCompleted;
  }

  private void AdControlBannerError(bool isShown, string error)
  {
    Logger.LogError(string.Format("MicrosoftAdvertisingAdapter AdControlBannerError : {0}", error));
    // Calls the base directly, without the interop hide, and passes isShown as the destroy flag.
    base.HideBannerAds(isShown);
  }

  private void InterstitialAdReady()
  {
    _isFullscreenReady = true;
  }

  private void InterstitialAdError(string error)
  {
    Logger.LogError(string.Format("MicrosoftAdvertisingAdapter InterstitialAdError : {0}", error));
    // An error clears both flags but does not run a deferred preload.
    _isFullscreenReady       = false;
    _isFullscreenDisplaying = false;
  }

  private void InterstitialAdCompleted()
  {
    Logger.Log(Logger.LogComponents.MmediaAds, "AbstractAdsProvider - Fullscreen Ad Dismissed");
    _isFullscreenDisplaying = false;
    OnFullscreenAdDismissed();
    // The rerun preload clears _isDelayPreLoad, because the displaying flag is now false, so it
    // repeats only once.
    if (_isDelayPreLoad)
    {
      PreloadFullscreenAds();
    }
  }

  private void InterstitialAdCancelled()
  {
    Logger.Log(Logger.LogComponents.MmediaAds, "AbstractAdsProvider - Fullscreen Ad Dismissed");
     _isFullscreenDisplaying = false;
    OnFullscreenAdDismissed();
    if (_isDelayPreLoad)
    {
      PreloadFullscreenAds();
    }
  }

  /// <summary>
  /// Does nothing; no refresh request is sent to the control.
  /// </summary>
  public override void RefreshBannerAds()
  {
  }
}
