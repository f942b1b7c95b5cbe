/*
 * Base class for ad network wrappers. It stores the banner and fullscreen ids through write-only
 * setters and keeps banner visibility and readiness flags that only subclasses can change. Session
 * start and end must be written by each subclass, while the base show, hide, refresh, preload and
 * display methods either only flip BannerIsShowing or do nothing. The public On… raisers let a
 * subclass, or any other caller, pass ad network callbacks on to the subscribers of the matching
 * events.
 */
using System;

public abstract class AbstractAdsProvider
{
  #region Events

  public event Action BannerAdDisplayed;
  public event Action FailedToLoadBanner;
  public event Action FullscreenAdDismissed;
  public event Action FullscreenAdDisplayed;
  public event Action ReceivedInterstitialAd;
  public event Action RewardedAdsDisplayed;
  public event Action RewardedAdsDissmised;

  #endregion

  #region Properties

  public string BannerId { get; protected set; }

  public string FullscreenId { get; protected set; }

  /// <summary>
  /// Write-only: a value set here is read back through BannerId. A subclass can override it to also
  /// pass the id on when it is set.
  /// </summary>
  public virtual string BannerAdId
  {
    set { BannerId = value; }
  }

  public virtual string FullscreenAdId
  {
    set { FullscreenId = value; }
  }

  public bool BannerIsShowing { get; protected set; }

  public bool IsBannerAdsReady { get; protected set; }

  /// <summary>
  /// Virtual with a protected setter, so a subclass can either set the flag or compute readiness in
  /// an override.
  /// </summary>
  public virtual bool IsFullscreenAdsReady { get; protected set; }

  /// <summary>
  /// Reports false until a subclass overrides it, so a provider without rewarded ads never shows up
  /// as ready.
  /// </summary>
  public virtual bool IsRewardedAdsReady
  {
    get { return false; }
  }

  #endregion

  #region Session

  public abstract void StartSession(bool isTestMode);

  public abstract void EndSession();

  #endregion

  #region Banner

  /// <summary>
  /// The base version ignores every argument and only marks the banner as showing. An override that
  /// skips base leaves BannerIsShowing unchanged.
  /// </summary>
  public virtual void ShowBannerAd(AdBannerType type, AdPivot adPivot, int horizontalOffset, int verticalOffset, int refreshFrequency)
  {
    BannerIsShowing = true;
  }

  /// <summary>
  /// The destroy argument is ignored here; only the visibility flag is cleared.
  /// </summary>
  public virtual void HideBannerAds(bool destroy = false)
  {
    BannerIsShowing = false;
  }

  public virtual void RefreshBannerAds()
  {
  }

  #endregion

  #region Fullscreen

  public virtual void PreloadFullscreenAds()
  {
  }

  public virtual void DisplayFullscreenAds()
  {
  }

  public virtual void DisplayRewardedAds()
  {
  }

  #endregion

  #region Event raisers

  /// <summary>
  /// The null check skips raising when nobody has subscribed.
  /// </summary>
  public void OnBannerAdDisplayed()
  {
    if (BannerAdDisplayed != null) BannerAdDisplayed();
  }

  public void OnFailedToLoadBanner()
  {
    if (FailedToLoadBanner != null) FailedToLoadBanner();
  }

  public void OnFullscreenAdDismissed()
  {
    if (FullscreenAdDismissed != null) FullscreenAdDismissed();
  }

  public void OnFullscreenAdDisplayed()
  {
    if (FullscreenAdDisplayed != null) FullscreenAdDisplayed();
  }

  public void OnReceivedInterstitialAd()
  {
    if (ReceivedInterstitialAd != null) ReceivedInterstitialAd();
  }

  /// <summary>
  /// Raises RewardedAdsDisplayed; the raiser's name and the event's name differ.
  /// </summary>
  public void OnRewardedAdsShown()
  {
    if (RewardedAdsDisplayed != null) RewardedAdsDisplayed();
  }

  public void OnRewardedAdsDismissed()
  {
    if (RewardedAdsDissmised != null) RewardedAdsDissmised();
  }

  #endregion
}
