/*
 * Adapts the MmediaAd and MmediaAdAgent types to AbstractAdsProvider for banner and interstitial
 * ads. StartSession must run first: it creates the MmediaAdAgent object from Resources if none
 * exists and subscribes to its static events. EndSession removes the object and those
 * subscriptions. A received banner is shown at once and starts a refresh coroutine. A failed
 * banner, while banners should be showing, starts a reload coroutine that waits and then reloads
 * with the stored previous configuration. Both coroutines run on Immortal.Instance, and their
 * flags make a second copy exit at once while one is waiting.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class MmediaAdapter : AbstractAdsProvider
{
    /// <summary>
    /// The _prev fields are passed to LoadBannerAd when a failed banner is reloaded.
    /// </summary>
    private AdBannerType _prevType = AdBannerType.None;
    private AdPivot _prevAdPivot;
    private int _prevHorizontalOffset;
    private int _prevVerticalOffset;
    /// <summary>
    /// Seconds between banner refreshes. RefreshBannerAdsCoroutine does nothing when this is below
    /// 5.
    /// </summary>
    private int _refreshFrequency;
    /// <summary>
    /// Set when a banner arrives, so a reload that is still waiting skips its load.
    /// </summary>
    private bool _receivedAd = false;

    private IEnumerator _refreshBannerAdsCoroutine;
    private IEnumerator _reloadBannerAdsCoroutine;

    private bool _isRefreshing = false;
    private bool _isReloading = false;

    public override string BannerAdId
    {
        set
        {
            // The id is kept for StartSession. If the agent object already exists, the id is also
            // pushed to it so later loads use it.
            BannerId = value;
            if (GameObject.Find("MmediaAdAgent") != null)
            {
                (GameObject.Find("MmediaAdAgent").GetComponent<MmediaAdAgent>()).bannerApIdAndroid = BannerId;
            }
        }
    }

    public override string FullscreenAdId
    {
        set
        {
            FullscreenId = value;
            if (GameObject.Find("MmediaAdAgent") != null)
            {
                (GameObject.Find("MmediaAdAgent").GetComponent<MmediaAdAgent>()).interstitialApIdAndroid = FullscreenId;
            }
        }
    }

    public MmediaAdapter()
    {
        // Default ids, used until the BannerAdId or FullscreenAdId setters replace them.
        BannerId = "99868";
        FullscreenId = "114753";
    }

    public override void HideBannerAds(bool destroy = false)
    {
        if (destroy)
        {
            MmediaAd.Instance().DestroyBannerAd();
        }
        else
        {
            MmediaAd.Instance().HideBannerAd();
        }

        // Stopped coroutines never reach their own flag resets, so both flags are cleared here to
        // let the next coroutines start.
        if (_reloadBannerAdsCoroutine != null)
        {
            Immortal.Instance.StopCoroutine(_reloadBannerAdsCoroutine);
        }

        if (_refreshBannerAdsCoroutine != null)
        {
            Immortal.Instance.StopCoroutine(_refreshBannerAdsCoroutine);
        }

        _isReloading = false;
        _isRefreshing = false;
        base.HideBannerAds(destroy);
    }

    public override void RefreshBannerAds()
    {
        if (!BannerIsShowing)
        {
            Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAds - banners isn't showing");
            return;
        }
        MmediaAd.Instance().RefreshBannerAd();
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAds by RefreshBannerAdsCoroutine");
    }

    public override void DisplayFullscreenAds()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "Showing Mmedia interstitial ads");
        MmediaAd.Instance().ShowInterstitialAd();
        // The next interstitial is requested right after one is shown, so IsFullscreenAdsReady
        // stays false until it arrives.
        PreloadFullscreenAds();
    }

    public override void PreloadFullscreenAds()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "MmediaAdAgent - PreloadFullscreenAds");
        IsFullscreenAdsReady = false;
        MmediaAd.Instance().LoadInterstitialAd(true);
    }

    public override void StartSession(bool isTestMode)
    {
        // Banners count as ready at once. Interstitials count as ready only after a receive event.
        IsBannerAdsReady = true;
        IsFullscreenAdsReady = false;
        // The agent is created once. An existing object keeps the ids the setters gave it.
        if (GameObject.Find("MmediaAdAgent") == null)
        {
            var mmediaAd = (GameObject)Object.Instantiate(Resources.Load("MmediaAdAgent"));
            (mmediaAd.GetComponent<MmediaAdAgent>()).bannerApIdAndroid = (string)BannerId;
            (mmediaAd.GetComponent<MmediaAdAgent>()).interstitialApIdAndroid = (string)FullscreenId;
        }

        // Each call adds the handlers again, so StartSession and EndSession must be paired or
        // callbacks fire more than once.
        MmediaAdAgent.OnReceiveAdInterstitial += MmediaAdAgentOnOnReceiveAdInterstitial;
        MmediaAdAgent.OnFailedToReceiveAdInterstitial += MmediaAdAgentOnOnFailedToReceiveAdInterstitial;
        MmediaAdAgent.OnPresentScreenInterstitial += MmediaAdAgentOnShowFullscreenAds;
        MmediaAdAgent.OnDismissScreenInterstitial += MmediaAdAgentOnHideFullscreenAds;
        MmediaAdAgent.OnAdShown += MmediaAdAgentOnOnAdShown;
        MmediaAdAgent.OnReceiveAd += MmediaAdAgentOnReceiveAd;
        MmediaAdAgent.OnFailedToReceiveAd += MmediaAdAgentOnFailedToReceiveAd;
        MmediaAdAgent.OnPresentScreen += MmediaAdAgentOnPresentScreen;
        MmediaAdAgent.OnDismissScreen += MmediaAdAgentOnDismissScreen;
    }

    public override void EndSession()
    {
        if (GameObject.Find("MmediaAdAgent") != null)
        {
            Object.Destroy(GameObject.Find("MmediaAdAgent"));
        }

        MmediaAdAgent.OnReceiveAdInterstitial -= MmediaAdAgentOnOnReceiveAdInterstitial;
        MmediaAdAgent.OnFailedToReceiveAdInterstitial -= MmediaAdAgentOnOnFailedToReceiveAdInterstitial;
        MmediaAdAgent.OnPresentScreenInterstitial -= MmediaAdAgentOnShowFullscreenAds;
        MmediaAdAgent.OnDismissScreenInterstitial -= MmediaAdAgentOnHideFullscreenAds;
        MmediaAdAgent.OnAdShown -= MmediaAdAgentOnOnAdShown;
        MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAd;
        MmediaAdAgent.OnFailedToReceiveAd -= MmediaAdAgentOnFailedToReceiveAd;
        MmediaAdAgent.OnPresentScreen -= MmediaAdAgentOnPresentScreen;
        MmediaAdAgent.OnDismissScreen -= MmediaAdAgentOnDismissScreen;
    }

    private new void MmediaAdAgentOnHideFullscreenAds()
    {
        // After an interstitial is dismissed, the next one is loaded right away.
        OnFullscreenAdDismissed();
        PreloadFullscreenAds();
    }

    private void MmediaAdAgentOnOnFailedToReceiveAdInterstitial(string err)
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "MmediaAdAgent - Failed To Receive Ad Interstitial: " + err);
        // Some load failures mean an interstitial is already waiting. If the error text contains
        // either phrase, the ad is treated as ready and the received event is raised. Any other
        // error leaves it not ready.
        IsFullscreenAdsReady = err.Contains("Previously fetched ad exists in the playback queue") ||
                               err.Contains("Interstitial ad already cached");
        if (IsFullscreenAdsReady)
        {
            OnReceivedInterstitialAd();
        }
    }

    private void MmediaAdAgentOnOnReceiveAdInterstitial()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "MmediaAdAgent - Received Ad Interstitial");
        IsFullscreenAdsReady = true;
        OnReceivedInterstitialAd();
    }

    private new void MmediaAdAgentOnShowFullscreenAds()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "MmediaAdAgent - Show Fullscreen Ads");
        OnFullscreenAdDisplayed();
    }

    private void MmediaAdAgentOnDismissScreen()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - Banner ad Dismissed");
    }

    private void MmediaAdAgentOnPresentScreen()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - Banner ad Displayed");
    }

    private void MmediaAdAgentOnFailedToReceiveAd(string err)
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - failed to load banner. Error: " + err);

        // Failures while banners are not meant to be showing are only logged.
        if (!BannerIsShowing)
        {
            return;
        }

        _receivedAd = false;
        // Only one reload is scheduled, so a failure during a reload's wait does not extend that
        // wait.
        if (!_isReloading)
        {
            _reloadBannerAdsCoroutine = ReloadBannerAdsCoroutine();
            Immortal.Instance.StartCoroutine(_reloadBannerAdsCoroutine);
        }
        // Drops the one-shot handler added by ShowPreviousConfiguration. A failed reload therefore
        // does not leave it subscribed before the next reload adds it again.
        MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAdAfterReload;
        OnFailedToLoadBanner();
    }

    private void MmediaAdAgentOnReceiveAd()
    {
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - Received banner ad");

        // Marks success, so a reload already waiting skips its LoadBannerAd.
        _receivedAd = true;

        MmediaAd.Instance().ShowBannerAd();
        StartRefreshCoroutine();
    }

    private void MmediaAdAgentOnOnAdShown()
    {
        OnBannerAdDisplayed();
    }

    private void StartRefreshCoroutine()
    {
        _refreshBannerAdsCoroutine = RefreshBannerAdsCoroutine();
        Immortal.Instance.StartCoroutine(_refreshBannerAdsCoroutine);
    }

    private IEnumerator RefreshBannerAdsCoroutine()
    {
        if (_isRefreshing)
        {
            yield break;
        }

        _isRefreshing = true;
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAdsCoroutine - start");

        // Below 5 seconds the coroutine exits without refreshing and without clearing
        // _isRefreshing. Later refresh starts then also exit until HideBannerAds clears the flag.
        if (_refreshFrequency < 5)
        {
            Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAdsCoroutine - _refreshFrequency < 5");

            yield break;
        }

        // WaitForSeconds counts scaled time, so multiplying by Time.timeScale keeps the real delay
        // near _refreshFrequency. At timeScale 0.5 and 30 seconds it waits 15 scaled seconds,
        // about 30 real ones.
        yield return new WaitForSeconds(_refreshFrequency * Time.timeScale);

        RefreshBannerAds();
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAdsCoroutine - end");

        _isRefreshing = false;
    }

    private IEnumerator ReloadBannerAdsCoroutine()
    {
        if (_isReloading)
        {
            yield break;
        }

        _isReloading = true;

        // Uses the same time-scale compensation as the refresh wait, with the shared
        // AdsManager.ReloadOnFailTimeout.
        yield return new WaitForSeconds(AdsManager.ReloadOnFailTimeout * Time.timeScale);

        // The flag is cleared before reloading, so a failure of this reload can schedule another.
        _isReloading = false;

        ShowPreviousConfiguration();
    }

    private void ShowPreviousConfiguration()
    {
        if (_receivedAd)
        {
            return;
        }

        // Reloads with the last stored type, pivot and offsets, then subscribes a one-shot handler
        // that shows the banner when it arrives.
        MmediaAd.Instance().LoadBannerAd(_prevType, _prevAdPivot, _prevHorizontalOffset, _prevVerticalOffset, true);
        MmediaAdAgent.OnReceiveAd += MmediaAdAgentOnReceiveAdAfterReload;
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - RefreshBannerAds by ReloadBannerAdsCoroutine");
    }

    private void MmediaAdAgentOnReceiveAdAfterReload()
    {
        // Unsubscribes itself first, so it runs once per reload.
        MmediaAdAgent.OnReceiveAd -= MmediaAdAgentOnReceiveAdAfterReload;
        MmediaAd.Instance().ShowBannerAd();
        Logger.Log(Logger.LogComponents.AdapterDebug, "Mmedia - MmediaAdAgentOnReceiveAdAfterReload - MmediaAd.Instance().ShowBannerAd()");
    }
}
