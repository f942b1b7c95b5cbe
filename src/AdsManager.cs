/*
 * A static ad mediation layer. It downloads an XML ad configuration, builds per-ad-type lists of
 * network configs with weights and screen locations, and registers one adapter per network.
 * StartSession runs the download in a coroutine on Immortal.Instance, then starts each adapter's
 * session and preloads fullscreen ads. The Show methods need that state; without it they call
 * StartSession and return. Banners are chosen by location and readiness, while fullscreen and
 * rewarded ads first try a weighted random network and then fall back to the heaviest ready one.
 * Adapter callbacks are relayed to the static events, and ShowBannerAd and OnBannerAdDisplayed
 * share the banner placement state (_lastType, the offsets, LastAdPivot).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

using Assets.Scripts.Tools;

public static class AdsManager
{
    /// <summary>
    /// Pivot of the most recent banner request; OnBannerAdDisplayed reads it to compute the
    /// reported banner coordinates.
    /// </summary>
    public static AdPivot LastAdPivot { get; private set; }

    /// <summary>
    /// Network configs per ad type, each list ordered by descending Weight when
    /// ParseAdsConfiguration stores it; a type has no key until a configuration containing it has
    /// been parsed.
    /// </summary>
    private static readonly Dictionary<AdsTypes, List<AdConfig>> AdConfigs = new Dictionary<AdsTypes, List<AdConfig>>();
    /// <summary>
    /// One adapter per network, added the first time a parsed service of that network yields a
    /// non-null adapter; entries are never removed here, so each network's handlers are subscribed
    /// once.
    /// </summary>
    private static readonly Dictionary<AdProvider, AbstractAdsProvider> AdsProviders = new Dictionary<AdProvider, AbstractAdsProvider>();
    /// <summary>
    /// Number of show calls to skip per type before ads appear, filled from bannerStartFrom and
    /// fullscreenStartFrom; the Rewarded entry is not updated by the parser.
    /// </summary>
    private static readonly Dictionary<AdsTypes, int> AdStartFrom = new Dictionary<AdsTypes, int>
    {
		{AdsTypes.Banner, 0},
		{AdsTypes.Fullscreen, 0},
		{AdsTypes.Rewarded, 0},
    };

    /// <summary>
    /// Network of the last banner request; the pre-show hide checks for PlayHaven and
    /// Microsoftadvertising read it.
    /// </summary>
    public static AdProvider ActiveAdProvider { get; private set; }
    /// <summary>
    /// Becomes true only after the configuration parsed and the adapters started; EndSession clears
    /// it.
    /// </summary>
    private static bool _isSessionStarted;
    /// <summary>
    /// Together with the next field, holds a single pending request from
    /// ShowFullscreenAdWhenCached; OnReceivedInterstitialAd consumes it, and any ShowFullscreenAd
    /// call clears the flag.
    /// </summary>
    private static bool _doShowFullscreenAdWhenCached;
    private static LocationType _locationAwaitingWhenCached;

    /// <summary>
    /// Starts from OptionsStorage.ShowAds; only RemoveAds writes it, turning it off, which stops
    /// banner and fullscreen shows but is not checked by ShowRewardedAd.
    /// </summary>
    public static bool ShowAds { get; private set; } = OptionsStorage.ShowAds;
    /// <summary>
    /// Default used until a MainMenu location with a numeric ReloadOnFail attribute overrides it.
    /// </summary>
    private static int _reloadOnFailTimeout = 60;

    /// <summary>
    /// Minimum seconds between fullscreen shows, compared against Time.time; a missing or
    /// non-numeric attribute leaves 0, which turns the cooldown off.
    /// </summary>
    private static int _fullscreenCooldown;
    /// <summary>
    /// Last banner type and pixel offsets, defaulting to a 320x50 banner with no offset;
    /// GetBannerSizeInPx falls back to _lastType, and OnBannerAdDisplayed adds the offsets.
    /// </summary>
    private static AdBannerType _lastType = AdBannerType.UniversalBanner320X50;
    private static int _lastHorizontalOffset;
    private static int _lastVerticalOffset;

    /// <summary>
    /// Set true only after a parse finishes without exceptions and with at least one service
    /// element; parse failures and an unopened request set it false.
    /// </summary>
    public static bool IsConfigAvailable { get; private set; }
    /// <summary>
    /// Keeps StartSessionCoroutine from starting a second download while one is running; the
    /// failure paths reset it.
    /// </summary>
    private static bool _isConfigurationDownloading;

    public static bool IsConfigValid
    {
        get
        {
            // Counts ad types with a stored list, so it can stay true from an earlier parse even
            // after a later parse fails.
            return AdConfigs.Count > 0;
        }
    }

    public static bool IsBanneCoverShoven
    {
        get;
        set;
    }

    public static int ReloadOnFailTimeout
    {
        get { return _reloadOnFailTimeout; }
        private set { _reloadOnFailTimeout = value; }
    }

    /// <summary>
    /// True between an adapter's displayed and dismissed callbacks, for both fullscreen and
    /// rewarded ads.
    /// </summary>
    public static bool IsDisplayingFullscreenAds { get; private set; }
    /// <summary>
    /// Time.time of the last fullscreen display; 0 means none yet, which bypasses the cooldown
    /// check.
    /// </summary>
    private static float _prevFullscreenShowTime;
    /// <summary>
    /// The Appodeal adapter is created only when SystemInfo.systemMemorySize is at least this
    /// value; it is parsed from the root before any service.
    /// </summary>
    private static int _minMemorySizeForAppodeal;
    public static bool IsAppodealInterstitialsEnabled=true;


    public static event Action FullscreenAdDismissed;
    public static event Action FullscreenAdDisplayed;

    public static event Action RewardedAdDismissed;
    public static event Action RewardedAdDisplayed;

    public static event Action<Vector2> BannerAdDisplayed;
    public static event Action<bool> BannerAdHide;
    public static event Action FailedToLoadBanner;
    public static event Action<AdProvider, AdPivot, int> ShowBannerCover;

    /// <summary>
    /// Running weight total per type: ParseAdsConfiguration resets it and adds weight plus one for
    /// each accepted service, and GetActiveNetwork draws from it.
    /// </summary>
    public static Dictionary<AdsTypes,int> AdTotalWeights { get; set; }=new Dictionary<AdsTypes, int>
                                                        {
                                                            {AdsTypes.Banner,0 }, 
                                                            {AdsTypes.Fullscreen,0 }, 
                                                            {AdsTypes.Rewarded,0 } 
                                                        };

    /// <summary>
    /// Does nothing if a session is running or the device reports no network. Otherwise it starts
    /// the download-and-start coroutine, so callers return before the session is ready.
    /// </summary>
    public static void StartSession(bool isTestMode)
    {
        if (_isSessionStarted)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        Immortal.Instance.StartCoroutine(StartSessionCoroutine());
    }

    private static IEnumerator StartSessionCoroutine()
    {
        // A download already in progress owns startup, so this call ends without waiting for it.
        if (_isConfigurationDownloading)
        {
            yield break;
        }

        _isConfigurationDownloading = true;
        // Conversion tracking runs alongside and is not awaited; only the configuration download
        // must finish before the adapters start.
        Immortal.Instance.StartCoroutine(TrackConversion());
        yield return Immortal.Instance.StartCoroutine(DownloadAdsConfiguration());

        // The download or parse failed, so the session stays unstarted and the next Show call
        // tries StartSession again.
        if (!IsConfigAvailable)
        {
            yield break;
        }

        // Each registered adapter gets Debug.isDebugBuild as its session flag.
        foreach (var key in AdsProviders.Keys)
        {
            if (AdsProviders[key] != null) {
                AdsProviders[key].StartSession(Debug.isDebugBuild);
            }
        }

        // Must be set before PreloadFullscreenAd, which would otherwise see no session and call
        // StartSession again.
        _isSessionStarted = true;

        PreloadFullscreenAd();
    }

    /// <summary>
    /// Stops every adapter's session and marks the session ended; configs and adapters stay
    /// registered for a later StartSession.
    /// </summary>
    public static void EndSession()
    {
        foreach (var key in AdsProviders.Keys)
        {
            if (AdsProviders[key] != null)
            {
                AdsProviders[key].EndSession();
            }
        }

        _isSessionStarted = false;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each byte as two uppercase hex digits, so MD5's 16 bytes
    /// give 32 characters.
    /// </summary>
    private static string GenerateMD5(string text)
    {
        MD5 md5 = MD5.Create();
        byte[] inputBytes = UTF8Encoding.UTF8.GetBytes(text);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Same encoding as GenerateMD5 but with SHA-1, giving 40 characters from 20 bytes.
    /// </summary>
    private static string GenerateSHA1(string text)
    {
        SHA1 md5 = SHA1.Create();
        byte[] inputBytes = UTF8Encoding.UTF8.GetBytes(text);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Builds an id of the form mmh_ + MD5 + _ + SHA-1 of the Android secure ID and sends it with
    /// the goal id and the local IP as query parameters. It then waits up to five seconds and logs
    /// the response headers.
    /// </summary>
    private static IEnumerator TrackConversion()
    {
        var mmdid = new StringBuilder("mmh_");
        string url;

        // The request and wait loop sit outside this try because C# forbids yield return in a try
        // block that has a catch clause; any Java bridge failure only logs and ends tracking.
        try
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string androidId = secure.CallStatic<string>("getString", contentResolver, "android_id");

            
            mmdid.Append(GenerateMD5(androidId));
            mmdid.Append("_");
            mmdid.Append(GenerateSHA1(androidId));

            var goalid = "YOUR_CONVERSION_GOAL_ID";
            url = string.Format("https://cvt.mydas.mobi/handleConversion?goalid={0}&mmdid={1}&uip={2}", goalid, mmdid, Network.player.ipAddress);
            Logger.Log(Logger.LogComponents.Network, "Request: " + url);
        }
        catch (Exception ex)
        {
            Logger.LogError(Logger.LogComponents.Network, "Error: " + ex);
            yield break;
        }

        var response = OpenURL(url);
        if (response == null)
        {
            Logger.LogError(Logger.LogComponents.Network, "Error: request not created");
            yield break;
        }
        // Milliseconds, reduced by unscaled frame time so a zero timeScale cannot stall it; at 60
        // frames per second about 300 frames pass before it gives up.
        var timeout = 5000;

        while (!response.isDone)
        {
            timeout -= (int)(Time.unscaledDeltaTime * 1000);
            if (timeout <= 0)
            {
                yield break;
            }
            yield return null;
        }

        Logger.Log(Logger.LogComponents.Network, "Response: ");
        foreach (var pair in response.responseHeaders)
        {
            Logger.Log(Logger.LogComponents.Network, pair.Key + " : " + pair.Value);
        }
        yield return null;
    }

    /// <summary>
    /// Returns the heaviest config of the given type whose network is registered, whose first entry
    /// for the location is enabled, and whose adapter reports IsBannerAdsReady. Returns null when
    /// none qualifies or the config or session is missing.
    /// </summary>
    public static AdConfig GetConfigByLocation(LocationType locationType, AdsTypes adsType = AdsTypes.Banner)
    {
        AdConfig config = null;
        List<AdConfig> configs;
        if (IsConfigAvailable && _isSessionStarted && AdConfigs.TryGetValue(adsType, out configs))
        {
            // Sorts the shared stored list in place, descending by weight; equal weights keep no
            // fixed order.
            configs.Sort(new AdConfigComparer<AdConfig>());
            foreach (var adsConfig in configs)
            {
                if (!AdsProviders.ContainsKey(adsConfig.AdNetworkName))
                {
                    continue;
                }

                var enabled = true;
                // Only the first matching location entry decides: if it is disabled, the config is
                // skipped even when a later entry for the same location is enabled.
                var locs = from l in adsConfig.Locations where l.LocationType == locationType select l;

                bool ifnd = false;
                foreach (var loc in locs)
                {
                    ifnd = true;
                    if (!loc.Enabled)
                    {
                        enabled = false;

                    }
                    break;
                }


                if (!enabled)
                {
                    continue;
                }

                // A config with no entry for this location is never used for it.
                if (!ifnd)
                {
                    continue;
                }

                Debug.Log("AdsProviders[adsConfig.AdNetworkName].IsBannerAdsReady " + AdsProviders[adsConfig.AdNetworkName].IsBannerAdsReady);
                // Readiness is tested with IsBannerAdsReady whatever adsType was passed.
                if (AdsProviders[adsConfig.AdNetworkName].IsBannerAdsReady)
                {
                    config = adsConfig;
                    break;
                }
            }
        }
        return config;
    }

    /// <summary>
    /// Turns ads off and hides banners together with their cover.
    /// </summary>
    public static void RemoveAds()
    {
        ShowAds = false;

        HideAllBannerAds(true);
    }
    /// <summary>
    /// Does nothing before the config and session exist; otherwise hides banners on every adapter
    /// and raises BannerAdHide with hideCover.
    /// </summary>
    public static void HideAllBannerAds(bool hideCover = false)
    {
        if (!IsConfigAvailable)
        {
            return;
        }
        if (!_isSessionStarted)
        {
            return;
        }
        Debug.Log("AdsManager - HideAllBannerAds " + hideCover);
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - HideAllBannerAds");

        foreach (var key in AdsProviders.Keys)
        {
            if (AdsProviders[key] != null)
            {
                AdsProviders[key].HideBannerAds();
            }
        }

        OnBannerAdHide(hideCover);
    }

    /// <summary>
    /// Returns true once an adapter was asked to show a banner for the location. A missing config
    /// or session triggers StartSession and returns false.
    /// </summary>
    public static bool ShowBannerAd(LocationType locationType)
    {
        if (!ShowAds)
        {
            return false;
        }

        if (!IsConfigAvailable || !_isSessionStarted)
        {
            StartSession(Debug.isDebugBuild);
            return false;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Banner))
        {
            return false;
        }

        // Counted before the skip check, so with bannerStartFrom 3 and a counter starting at 0,
        // the first two calls are skipped and the third shows; a value of 0 or 1 never skips.
        OptionsStorage.BannerAdsCallsCount++;

        Debug.Log("Ad Stasrt from " + AdStartFrom[AdsTypes.Banner]);

        if (OptionsStorage.BannerAdsCallsCount < AdStartFrom[AdsTypes.Banner])
        {
            Logger.Log(Logger.LogComponents.Advertisement, "Skipping displaying Banner _optionsService.Options.BannerAdsCallsCount: "
                            + OptionsStorage.BannerAdsCallsCount + "; AdStartFrom[AdsTypes.Banner]" +
                                AdStartFrom[AdsTypes.Banner]);
            return false;
        }


        AdConfig adConfig = GetConfigByLocation(locationType);
        if (adConfig == null)
        {
            return false;
        }

        // Recorded before the show so the hide check below and the ShowBannerCover event see this
        // network.
        ActiveAdProvider = adConfig.AdNetworkName;

        LastAdPivot = AdPivot.TopCentered;
        _lastType = AdBannerType.UniversalBanner320X50;
        _lastHorizontalOffset = 0;
        _lastVerticalOffset = 0;
        int refreshFrequency = 120;

        // The defaults above apply when no enabled entry exists. X and Y are percentages of the
        // screen, so X=10 on a 1080-pixel-wide screen gives a 108-pixel offset.
        var loc = adConfig.Locations.FirstOrDefault(l => l.LocationType == locationType && l.Enabled);
        if (loc != null && loc.Enabled)
        {
            _lastHorizontalOffset = Mathf.FloorToInt(Screen.width * loc.X / 100f);
            _lastVerticalOffset = Mathf.FloorToInt(Screen.height * loc.Y / 100f);
            _lastType = loc.BannerType;
            LastAdPivot = loc.AdPivot;
            refreshFrequency = loc.RefreshFrequency;
        }

		// For these two networks all banners are hidden first, which also raises
		// BannerAdHide(false).
		if(ActiveAdProvider == AdProvider.PlayHaven || ActiveAdProvider==AdProvider.Microsoftadvertising) {
			HideAllBannerAds();
		}
        AdsProviders[adConfig.AdNetworkName].ShowBannerAd(_lastType, LastAdPivot, _lastHorizontalOffset, _lastVerticalOffset, refreshFrequency);
        if (ShowBannerCover != null)
        {

            // The cover height is GetBannerSizeInPx().Z, the pixel height for _lastType.
            ShowBannerCover(ActiveAdProvider, LastAdPivot, GetBannerSizeInPx().Z);
        }
        return true;
    }

    /// <summary>
    /// Shows a caller-chosen config and placement with the same ShowAds, session and skip-count
    /// checks, but without a readiness test. The config's network must be registered, or the
    /// AdsProviders indexer throws KeyNotFoundException; only PlayHaven hides banners first here.
    /// </summary>
    public static void ShowBannerAd(AdConfig adConfig, AdPivot adPivot, AdBannerType type, int horizontalOffset, int verticalOffset, int refreshFrequency)
    {
        if (!ShowAds)
        {
            return;
        }
        if (!IsConfigAvailable || !_isSessionStarted)
        {
            StartSession(Debug.isDebugBuild);
            return;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Banner))
        {
            return;
        }

        OptionsStorage.BannerAdsCallsCount++;
        if (OptionsStorage.BannerAdsCallsCount < AdStartFrom[AdsTypes.Banner])
        {
            Logger.Log(Logger.LogComponents.Advertisement, "Skipping displaying Banner _optionsService.Options.BannerAdsCallsCount: "
                             + OptionsStorage.BannerAdsCallsCount + "; AdStartFrom[AdsTypes.Banner]" +
                                 AdStartFrom[AdsTypes.Banner]);
            return;
        }

        ActiveAdProvider = adConfig.AdNetworkName;
        _lastType = type;
        LastAdPivot = adPivot;
        _lastHorizontalOffset = horizontalOffset;
        _lastVerticalOffset = verticalOffset;
		if(ActiveAdProvider == AdProvider.PlayHaven) {
			HideAllBannerAds();
		}

        AdsProviders[adConfig.AdNetworkName].ShowBannerAd(_lastType, LastAdPivot, _lastHorizontalOffset, _lastVerticalOffset, refreshFrequency);
        if(ShowBannerCover != null)
        {
            ShowBannerCover(ActiveAdProvider, LastAdPivot, GetBannerSizeInPx().Z);
        }
    }

    /// <summary>
    /// True when both pixel dimensions from GetBannerSizeInPx fit inside maxSize, with X as width
    /// and Z as height.
    /// </summary>
    public static bool CanFit (AdBannerType type, Vector2i maxSize)
    {
        var size = GetBannerSizeInPx(type);
        return maxSize.X >= size.X && maxSize.Z >= size.Z;
    }

    /// <summary>
    /// A None type is first replaced by _lastType, but the size comes from screen height in dp
    /// alone: below 720 dp it is 320x50 dp, otherwise 730x90 dp, each converted back to pixels.
    /// </summary>
    public static Vector2i GetBannerSizeInPx(AdBannerType type = AdBannerType.None)
    {
        if (type == AdBannerType.None)
        {
            type = _lastType;
        }

        var displayHeight = Assets.Scripts.Tools.DisplayMetricsUtil.PixelToDp(Screen.height);

        if (displayHeight < 720)
        {
            var size = new Vector2i(320, 50);
            return DisplayMetricsUtil.DpToPixelRound(size);
        }
        else
        {
            var size = new Vector2i(730,90);
            return DisplayMetricsUtil.DpToPixelRound(size);
        }
    }

    /// <summary>
    /// Multiplies both dimensions by GetBannerScale and truncates them to int.
    /// </summary>
    private static Vector2i GetBannerSixeInPx(Vector2i bannerSize)
    {
        return new Vector2i((int)(bannerSize.X * GetBannerScale()),
            (int)(bannerSize.Z * GetBannerScale()));
    }

    /// <summary>
    /// Adjusts the rounded display scale by half a step per whole quarter of difference. If
    /// RoundToInt turns 2.6 into 3, the difference -0.4 gives (int)(-1.6) = -1 quarter, so the
    /// result is 3 - 0.5 = 2.5.
    /// </summary>
    private static float GetBannerScale()
    {
        var currentScale = DisplayMetricsUtil.GetScale();

        var floorScale = MathUtils.RoundToInt(currentScale);

        var difference = currentScale - floorScale;

        var quarters = (int)(difference / 0.25f) * 1.0f;

        var halfs = floorScale + quarters * 0.5f;
        return halfs;
    }

    public static int GetBannerWidthInPx(AdBannerType type = AdBannerType.None)
    {
        return GetBannerSizeInPx(type).X;
    }

    public static int GetBannerHeightInPx(AdBannerType type = AdBannerType.None)
    {
        return GetBannerSizeInPx(type).Z;
    }

    /// <summary>
    /// True if any registered adapter has a fullscreen ad ready, whatever its location or config
    /// type.
    /// </summary>
    private static bool IsAnyFullscreenAdCached()
    {
        return AdsProviders.Keys.Any(adsProvider => AdsProviders[adsProvider].IsFullscreenAdsReady);
    }

    /// <summary>
    /// With None, any ready adapter counts. Otherwise the ready adapter's network also needs a
    /// fullscreen config with an enabled entry for the location. Configs with no locations, which
    /// ShowFullscreenAd accepts, do not count here.
    /// </summary>
    public static bool IsFullscreenAdCachedForLocation(LocationType location = LocationType.None)
    {
        if(!AdConfigs.ContainsKey(AdsTypes.Fullscreen))
        {
            return false;
        }

        if (location == LocationType.None)
        {
            return IsAnyFullscreenAdCached();
        }

        var isCached = AdsProviders.Keys.Any(key => AdsProviders[key].IsFullscreenAdsReady && AdConfigs[AdsTypes.Fullscreen].Any(adConfig => 
            adConfig.Locations.Any(l => l.LocationType == location && l.Enabled) && adConfig.AdNetworkName == key));
        
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - FullscreenAdCached For '" + location + "' Location: " + isCached);
        return isCached;
    }

    public static void ShowFullscreenAd(LocationType location)
    {
        // Any call, even one that returns early, cancels a pending ShowFullscreenAdWhenCached
        // request.
        _doShowFullscreenAdWhenCached = false;
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - FullscreenAdCached ShowAds: "+ShowAds + " _isSessionStarted: "+
            _isSessionStarted + " _isSessionStarted: "+
            IsConfigAvailable + " AdConfigs.ContainsKey(AdsTypes.Full): "+           AdConfigs.ContainsKey(AdsTypes.Fullscreen));

		if (!ShowAds) {
			return;
		}

        if (!IsConfigAvailable || !_isSessionStarted)
        {
            StartSession(Debug.isDebugBuild);
            return;
        }

        if (!AdConfigs.ContainsKey(AdsTypes.Fullscreen)) {
		    return;
        }

        // With fullscreenCooldown 60 and the last display at 100 s, a call at 130 s is dropped;
        // the > 0 test lets the first show through.
        if (Time.time - _prevFullscreenShowTime < _fullscreenCooldown && _prevFullscreenShowTime > 0)
        {
            return;
        }

        // Counted before the check, as for banners, so fullscreenStartFrom sets how many calls are
        // skipped.
        OptionsStorage.FullscreenAdsCallsCount++;
        if (OptionsStorage.FullscreenAdsCallsCount < AdStartFrom[AdsTypes.Fullscreen])
        {
            Logger.Log(Logger.LogComponents.Advertisement, "Skipping displaying Fullscreen _optionsService.Options.FullscreenAdsCallsCount: "
                            + OptionsStorage.FullscreenAdsCallsCount + "; AdStartFrom[AdsTypes.Full]" +
                                AdStartFrom[AdsTypes.Fullscreen]);
            return;
        }

        // Keeps configs enabled for the location plus configs with no locations at all, heaviest
        // first.
        var configs = AdConfigs[AdsTypes.Fullscreen].Where(a => 
            a.Locations.Any(l => l.LocationType == location && l.Enabled) || a.Locations.Count==0).OrderBy(ad => ad.Weight).Reverse().ToList();

        configs.Sort(new AdConfigComparer<AdConfig>());

        // The weighted draw picks from all fullscreen configs, not only the filtered ones; when it
        // shows nothing, the loop below falls back in weight order.
        if (configs.Count > 0 && DisplayWeightedRandomFullscreenAd()) {
            return;
        }

        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - Showing Fullscreen Ad");

        // Shows the first ready adapter; each adapter passed over as not ready is asked to
        // preload.
        foreach (var adsConfig in configs)
        {
            if (!AdsProviders.ContainsKey(adsConfig.AdNetworkName))
            {
                continue;
            }

            if (AdsProviders[adsConfig.AdNetworkName].IsFullscreenAdsReady)
            {
                AdsProviders[adsConfig.AdNetworkName].DisplayFullscreenAds();
                break;
            }
            else
            {
                AdsProviders[adsConfig.AdNetworkName].PreloadFullscreenAds();
            }
        }
    }

    /// <summary>
    /// If Start and End hold the bounds set at parse time, weights 3 then 5 give 0..3 and 4..9 with
    /// a total of 10. Next(1, 10) returns 1 to 9: 1-3 pick the first, 5-9 the second, and 4 matches
    /// neither, so null is returned. Null also comes back when the total is 0.
    /// </summary>
    private static AdProvider? GetActiveNetwork(AdsTypes type)
    {
        if (AdTotalWeights[type] <= 0)
        {
            return null;
        }
        var random = new System.Random();
        var randomVal = random.Next(1, AdTotalWeights[type]);
        foreach (var config in AdConfigs[type])
        {
            if (randomVal > config.Start && randomVal <= config.End)
            {
                return config.AdNetworkName;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true only when the drawn network is registered and has the requested kind ready.
    /// Rewarded shows a rewarded ad; any other type shows a fullscreen ad and preloads the next one
    /// right away.
    /// </summary>
    private static bool DisplayWeightedRandomFullscreenAd(AdsTypes type = AdsTypes.Fullscreen)
    {
        var network = GetActiveNetwork(type);
        if (!network.HasValue)
        {
            Logger.Log(Logger.LogComponents.Advertisement, "GetActiveNetwork(AdsTypes.Full) returned null ");
            return false;
        }
        var networkName = network.Value;
        Logger.Log(Logger.LogComponents.Advertisement, "DisplayWeightedRandomFullscreenAd networkName: " + networkName);
        if (!AdsProviders.ContainsKey(networkName))
        {
            Logger.Log(Logger.LogComponents.Advertisement, "AdsProviders.ContainsKey(networkName): " + AdsProviders.ContainsKey(networkName));
            return false;
        }

        if (type == AdsTypes.Rewarded)
        {
            if (AdsProviders[networkName].IsRewardedAdsReady)
            {
                AdsProviders[networkName].DisplayRewardedAds();
                return true;
            }
        }
        else
        {
            if (AdsProviders[networkName].IsFullscreenAdsReady)
            {
                AdsProviders[networkName].DisplayFullscreenAds();
                AdsProviders[networkName].PreloadFullscreenAds();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows now if an ad is cached for the location; otherwise it preloads and records one pending
    /// request, and a later call replaces the pending location.
    /// </summary>
    public static void ShowFullscreenAdWhenCached(LocationType location)
    {
        if (!ShowAds) {
            return;
        }
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - ShowFullscreenAdWhenCached");
        if (IsFullscreenAdCachedForLocation(location)) {
            ShowFullscreenAd(location);
        } else {
            Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - ShowFullscreenAdWhenCached: not cached yet... waiting");
            PreloadFullscreenAd();
            _doShowFullscreenAdWhenCached = true;
            _locationAwaitingWhenCached = location;
        }
    }

    /// <summary>
    /// Without a config or session it starts a session instead, whose coroutine preloads on
    /// success. A network listed in several fullscreen configs is asked to preload once per config.
    /// </summary>
    private static void PreloadFullscreenAd()
    {
        if (!IsConfigAvailable || !_isSessionStarted)
        {
            StartSession(Debug.isDebugBuild);
            return;
        }

        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - Preload Fullscreen Ads");

        if (!AdConfigs.ContainsKey(AdsTypes.Fullscreen)) {
            return;
        }
        foreach (var adsConfig in AdConfigs[AdsTypes.Fullscreen])
        {
            if (!AdsProviders.ContainsKey(adsConfig.AdNetworkName))
            {
                continue;
            }

            if (AdsProviders[adsConfig.AdNetworkName] != null) {
                AdsProviders[adsConfig.AdNetworkName].PreloadFullscreenAds();
            }
        }
    }

    /// <summary>
    /// True when some adapter has a rewarded ad ready and its network appears in a rewarded config.
    /// </summary>
    public static bool IsRewardedAdCached()
    {
        if (!AdConfigs.ContainsKey(AdsTypes.Rewarded))
        {
            return false;
        }

        var isStored = AdsProviders.Keys.Any(key => AdsProviders[key].IsRewardedAdsReady && AdConfigs[AdsTypes.Rewarded].Any(adConfig => adConfig.AdNetworkName == key));
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - RewardedAdCached: " + isStored);
        return isStored;
    }

    /// <summary>
    /// ShowAds is not checked here. It tries the weighted draw first, then the heaviest ready
    /// network; unlike ShowFullscreenAd, adapters that are not ready are not asked to preload.
    /// </summary>
    public static void ShowRewardedAd()
    {
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - ShowRewardedAd _isSessionStarted: "+_isSessionStarted +
                    " _isSessionStarted: "+IsConfigAvailable+ " AdConfigs.ContainsKey(AdsTypes.Rewarded): " + AdConfigs.ContainsKey(AdsTypes.Rewarded));
        if (!IsConfigAvailable || !_isSessionStarted)
        {
            StartSession(Debug.isDebugBuild);
            return;
        }

        if(!AdConfigs.ContainsKey(AdsTypes.Rewarded))
        {
            return;
        }

        if (DisplayWeightedRandomFullscreenAd(AdsTypes.Rewarded))
        {
            return;
        }

        var configs = AdConfigs[AdsTypes.Rewarded].OrderBy(ad => ad.Weight).Reverse().ToList();

        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - Showing Rewarded Ad");

        foreach (var adsConfig in configs)
        {
            if (!AdsProviders.ContainsKey(adsConfig.AdNetworkName))
            {
                continue;
            }

            if (AdsProviders[adsConfig.AdNetworkName].IsRewardedAdsReady)
            {
                AdsProviders[adsConfig.AdNetworkName].DisplayRewardedAds();
                break;
            }
        }
    }



    /// <summary>
    /// Subscribed to each adapter's ReceivedInterstitialAd. Once an ad is cached for the awaited
    /// location, it completes the pending request, clearing the flag first so it fires once.
    /// </summary>
    private static void OnReceivedInterstitialAd() {
        Logger.Log(Logger.LogComponents.Advertisement, "Ads Manager - OnReceivedInterstitialAd");
        if (_doShowFullscreenAdWhenCached && IsFullscreenAdCachedForLocation(_locationAwaitingWhenCached)) {
            Logger.Log(Logger.LogComponents.Advertisement, "Ads Manager - OnReceivedInterstitialAd: received for location: " + _locationAwaitingWhenCached);
            _doShowFullscreenAdWhenCached = false;
            ShowFullscreenAd(_locationAwaitingWhenCached);
        }
    }

    /// <summary>
    /// Waits up to 50 s of unscaled time, and a timeout leaves IsConfigAvailable unchanged. An
    /// error while offline aborts. An error while online parses an empty string, which LoadXml
    /// rejects, so the parse marks the config unavailable.
    /// </summary>
    private static IEnumerator DownloadAdsConfiguration()
    {
		Logger.Log(Logger.LogComponents.Advertisement, "Downloading Ads configuration");

        WWW result = OpenURL(string.Format("https://ad.config-host.example/ad/wrld/{0}.php", "com.example.wrld2(googleplay-v2.6)"));
        // A null request means the WWW constructor threw; see OpenURL.
        if (result == null)
        {
            IsConfigAvailable = false;
            _isConfigurationDownloading = false;
            yield break;
        }
        var timeout = 50000;
        
        while (!result.isDone)
        {
            timeout -= (int)(Time.unscaledDeltaTime * 1000);
            if (timeout <= 0)
            {
                Logger.Log(Logger.LogComponents.Advertisement, "Timeout !!! Downloading Ads configuration");

                _isConfigurationDownloading = false;
                yield break;
            }
            yield return null;
        }

        var configurationText = string.Empty;

        if (String.IsNullOrEmpty(result.error))
        {
            configurationText = result.text;
            Logger.Log(Logger.LogComponents.Advertisement, configurationText);
        }
        else
        {
            Logger.LogError(Logger.LogComponents.Advertisement, "ERROR: " + result.error);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _isConfigurationDownloading = false;
                yield break;
            }
            else
            {
                configurationText = string.Empty;
            }
        }


        ParseAdsConfiguration(configurationText);
    }

    /// <summary>
    /// Resets the weight totals, reads the root attributes, then turns each service element into an
    /// AdConfig in a temporary dictionary. That dictionary replaces the stored list per type only
    /// after every service parsed. Any exception marks the config unavailable, and types absent
    /// from the new document keep their old lists.
    /// </summary>
    private static void ParseAdsConfiguration(string pageText)
    {
        var tempAdConfigs = new Dictionary<AdsTypes, List<AdConfig>>();
        foreach (var key in AdTotalWeights.Keys.ToList())
        {
            AdTotalWeights[key] = 0;
        }
        Logger.Log(Logger.LogComponents.Advertisement, "ParseAdsConfiguration - Start");

        try
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, the document cannot pull in external DTDs or entities while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(pageText);
            var root = xmlDoc.DocumentElement;
            if (root == null)
            {
                IsConfigAvailable = false;
                _isConfigurationDownloading = false;
                return;
            }

            // Missing or non-numeric attributes become 0 through TryParse, so the cooldown and
            // start-from counts default to none.
            int.TryParse(root.GetAttribute("fullscreenCooldown"), out _fullscreenCooldown);


            int startFrom;
            int.TryParse(root.GetAttribute("bannerStartFrom"), out startFrom);
            AdStartFrom[AdsTypes.Banner] = startFrom;
            int.TryParse(root.GetAttribute("fullscreenStartFrom"), out startFrom);
            AdStartFrom[AdsTypes.Fullscreen] = startFrom;

            var attr = "isAppodealInterstitialEnabled";


            if (root.HasAttribute(attr))
            {
                // Present but unparsable text sets the field to false; a missing attribute keeps
                // its current value.
                bool.TryParse(root.GetAttribute(attr), out IsAppodealInterstitialsEnabled);
            }
            Logger.LogWarning(Logger.LogComponents.Advertisement, "isAppodealInterstitialEnabled: " + IsAppodealInterstitialsEnabled);
            // Parsed before the service loop because GetAdsProdiver reads it for each Appodeal
            // service.
            int.TryParse(root.GetAttribute("minMemorySizeForAppodeal"), out _minMemorySizeForAppodeal);
            Logger.LogWarning(Logger.LogComponents.Advertisement, "MinMemorySizeForAppodeal: " + _minMemorySizeForAppodeal);

            var services = xmlDoc.GetElementsByTagName("service");
            // A document with no service elements counts as unavailable even though it loaded.
            if (services.Count == 0)
            {
                IsConfigAvailable = false;
                _isConfigurationDownloading = false;
                return;
            }

            foreach (XmlElement service in services)
            {
                // A missing name, weight or id element, or a non-integer weight, throws and fails
                // the whole parse through the outer catch.
                var adsNameStr = service.GetElementsByTagName("name")[0].InnerText;
                var adName = EnumTryParse<AdProvider>(adsNameStr);
                var locationNodes = service.GetElementsByTagName("loc");

                var weight = int.Parse(service.GetElementsByTagName("weight")[0].InnerText);

                var adId = service.GetElementsByTagName("id")[0].InnerText;

                var adType = EnumTryParse<AdsTypes>(service.GetAttribute("type"));

                // A null adapter, from an unsupported network or too little memory for Appodeal,
                // drops the service entirely: no config and no weight.
                var adProvider = GetAdsProdiver(adName);
                if (adProvider != null) { 
                    var locations = new List<Location>();
                    if (locationNodes != null)
                    {
                        foreach (XmlElement locationNode in locationNodes)
                        {
                            // Each location is parsed in its own try, so an unknown location name,
                            // which makes Enum.Parse throw, skips only that entry.
                            try
                            {
                                var locType = (LocationType)Enum.Parse(typeof(LocationType), locationNode.GetAttribute("name"));

                                // A MainMenu entry of any service type may override
                                // ReloadOnFailTimeout.
                                if (locType == LocationType.MainMenu)
                                {
                                    int reload;
                                    var str = locationNode.GetAttribute("ReloadOnFail");
                                    if (!string.IsNullOrEmpty(str) && int.TryParse(str, out reload))
                                    {
                                        ReloadOnFailTimeout = reload;
                                    }
                                }

                                var enabled = true;
                                var child = locationNode.GetAttribute("enabled");
                                if (!string.IsNullOrEmpty(child))
                                {
                                    // Only "1" enables; any other non-empty value disables, and a
                                    // missing attribute leaves the entry enabled.
                                    enabled = child == "1";
                                }

                                // Banner entries carry placement. A non-numeric x, y or freq
                                // becomes 0 because TryParse writes 0 on failure, so a bad freq
                                // gives 0, not 120. Unknown enum names become default values
                                // through EnumTryParse.
                                if (adType == AdsTypes.Banner)
                                {
                                    var hOffset = 0;
                                    var vOffset = 0;
                                    var parent = Parent.None;
                                    var parent2 = Parent.Hotbar;

                                    AdBannerType size = AdBannerType.UniversalBanner320X50;

                                    AdPivot pivot = AdPivot.TopCentered;

                                    var refreshFrequency = 120;
                                    var attrValue = locationNode.GetAttribute("x");
                                    if (!string.IsNullOrEmpty(attrValue)) { 
                                        int.TryParse(attrValue, out hOffset);
                                    }

                                    attrValue = locationNode.GetAttribute("y");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        int.TryParse(attrValue, out vOffset);
                                    }

                                    attrValue = locationNode.GetAttribute("parent");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        parent = EnumTryParse<Parent>(attrValue);
                                    }

                                    attrValue = locationNode.GetAttribute("parent2");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        parent2 = EnumTryParse<Parent>(attrValue);
                                    }

                                    attrValue = locationNode.GetAttribute("size");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        size = EnumTryParse<AdBannerType>(attrValue);
                                    }

                                    attrValue = locationNode.GetAttribute("pivot");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        pivot = EnumTryParse<AdPivot>(attrValue);
                                    }

                                    attrValue = locationNode.GetAttribute("freq");
                                    if (!string.IsNullOrEmpty(attrValue))
                                    {
                                        int.TryParse(attrValue, out refreshFrequency);
                                    }

                                    locations.Add(new Location(locType, enabled, hOffset, vOffset, parent, size, pivot, refreshFrequency, parent2));
                                }
                                else
                                { 
                                    locations.Add(new Location(locType, enabled));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (!tempAdConfigs.ContainsKey(adType))
                    {
                        tempAdConfigs[adType] = new List<AdConfig>();
                    }
                    // The bounds are the running total before and after this weight, and the total
                    // then grows by weight + 1: weights 3 then 5 give 0..3 and 4..9, with a total
                    // of 10.
                    tempAdConfigs[adType].Add(new AdConfig(adName, weight, locations, AdTotalWeights[adType], AdTotalWeights[adType]+weight));

                    AdTotalWeights[adType] += weight+1;

                    // Only the first adapter for a network is kept and subscribed; adapters
                    // created for that network's later services are dropped.
                    if (!AdsProviders.ContainsKey(adName))
                    {
                        AdsProviders[adName] = adProvider;
                        AdsProviders[adName].FullscreenAdDismissed += OnFullscreenAdDismissed;
                        AdsProviders[adName].FullscreenAdDisplayed += OnFullscreenAdDisplayed;
                        AdsProviders[adName].RewardedAdsDisplayed += OnRewardedAdDisplayed;
                        AdsProviders[adName].RewardedAdsDissmised += OnRewardedAdDismissed;
                        AdsProviders[adName].BannerAdDisplayed += OnBannerAdDisplayed;
                        AdsProviders[adName].FailedToLoadBanner += OnFailedToLoadBanner;
                        AdsProviders[adName].ReceivedInterstitialAd += OnReceivedInterstitialAd;
                        Logger.Log(Logger.LogComponents.Advertisement, "Added " + adName);
                    }
                    // Fullscreen and rewarded share FullscreenAdId, so whichever of the two
                    // services for a network comes later sets it. A type outside these three
                    // throws and fails the whole parse.
                    switch (adType)
                    {
                        case AdsTypes.Banner:
                            AdsProviders[adName].BannerAdId = adId; 
                            break;
                        case AdsTypes.Fullscreen:
                        case AdsTypes.Rewarded:
                            AdsProviders[adName].FullscreenAdId = adId; 
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            // Each list is stored heaviest first, and the whole list per key is replaced at once,
            // so readers never see a half-built list.
            foreach (var config in tempAdConfigs)
            {
                List<AdConfig> sorted = config.Value.OrderBy(ac => ac.Weight).Reverse().ToList();
                Debug.Log("Add config " + config.Key);
                AdConfigs[config.Key] = sorted;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            Logger.Log(Logger.LogComponents.Advertisement, ex.ToString());
            IsConfigAvailable = false;
            _isConfigurationDownloading = false;
            return;
        }
        IsConfigAvailable = true;
        Logger.Log(Logger.LogComponents.Advertisement, "ParseAdsConfiguration - Finish (IsConfigAvailable = true)");
    }

    /// <summary>
    /// Passes the name through FirstLetterToUpper, then requires an exact member name, since
    /// Enum.IsDefined is case-sensitive. Otherwise it logs and returns default(T).
    /// </summary>
    private static T EnumTryParse<T>(string value)
    {
        value = value.FirstLetterToUpper();
        if (Enum.IsDefined(typeof(T), value)) {
            return (T)Enum.Parse(typeof(T), value);
        }
        else {
            Logger.LogWarning(Logger.LogComponents.Advertisement, string.Format("{0} is not found in {1}", value, typeof(T)));
            return default(T);
        }
    }

    /// <summary>
    /// Checks that the numeric value is a defined member before parsing the original string;
    /// otherwise it logs and returns default(T).
    /// </summary>
    private static T EnumTryParseInt<T>(string value)
    {
        int val = 0;
        int.TryParse(value, out val);
        if (Enum.IsDefined(typeof(T), val))
        {
            return (T)Enum.Parse(typeof(T), value);
        }
        else
        {
            Logger.LogWarning(Logger.LogComponents.Advertisement, string.Format("{0} is not found in {1}", value, typeof(T)));
            return default(T);
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the WWW constructor fails; callers treat null as a
    /// failed request.
    /// </summary>
    public static WWW OpenURL(string url)
    {
        WWW request = null;
        try {
            request = new WWW(url);
        } catch (Exception ex) {
            Debug.LogError(ex.Message);
        }

        return request;
    }

    /// <summary>
    /// Adapter factory; a null result means the network is not used.
    /// </summary>
    private static AbstractAdsProvider GetAdsProdiver(AdProvider adName)
    {
        switch (adName)
        {
            case AdProvider.Millenial:
                return new MmediaAdapter();
            case AdProvider.Appodeal:
                return SystemInfo.systemMemorySize < _minMemorySizeForAppodeal ? null : new AppodealAdapter();
            case AdProvider.Unityads:
                return null;
            case AdProvider.Microsoftadvertising:
                return new MicrosoftAdvertisingAdapter();
            default:
                return null;
        }
    }

    /// <summary>
    /// Clears IsDisplayingFullscreenAds before forwarding, so subscribers see the updated state.
    /// </summary>
    private static void OnFullscreenAdDismissed()
    {
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - IsDisplayingFullscreenAds = false;");
        IsDisplayingFullscreenAds = false;
        if (FullscreenAdDismissed != null)
        {
            FullscreenAdDismissed();
        }
    }

    private static void OnFullscreenAdDisplayed()
    {
        // This time drives the cooldown in ShowFullscreenAd.
        _prevFullscreenShowTime = Time.time;
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - IsDisplayingFullscreenAds = true;");
        IsDisplayingFullscreenAds = true;
        if (FullscreenAdDisplayed != null)
        {
            FullscreenAdDisplayed();
        }
    }

    private static void OnRewardedAdDismissed()
    {
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - IsDisplayingFullscreenAds = false;");
        IsDisplayingFullscreenAds = false;
        if (RewardedAdDismissed != null)
        {
            // Queued to ThreadProcessor with MainThread priority, while the other handlers here
            // invoke their subscribers directly.
            ThreadProcessor.AddTask(RewardedAdDismissed, ThreadProcessor.Priority.MainThread);
        }
    }

    private static void OnRewardedAdDisplayed()
    {
        Logger.Log(Logger.LogComponents.Advertisement, "AdsManager - IsDisplayingFullscreenAds = true;");
        // Rewarded ads share IsDisplayingFullscreenAds with fullscreen ads.
        IsDisplayingFullscreenAds = true;
        if (RewardedAdDisplayed != null)
        {
            RewardedAdDisplayed();
        }
    }

    /// <summary>
    /// Derives a screen point from LastAdPivot, the banner pixel size and the last offsets; the
    /// middle pivots leave (0,0). Top pivots use Screen.height minus the offset, bottom pivots the
    /// banner height plus the offset. TopCentered on a 1080x1920 screen with an 840-pixel-wide
    /// banner and no offsets gives (960, 1920).
    /// </summary>
    private static void OnBannerAdDisplayed()
    {
        Vector2 coords = new Vector2();
        Vector2i size = GetBannerSizeInPx();

        switch (LastAdPivot)
        {
            case AdPivot.MiddleCentered:
                break;
            case AdPivot.MiddleLeft:
                break;
            case AdPivot.MiddleRight:
                break;
            case AdPivot.TopCentered:
                coords = new Vector2((Screen.width + size.X) * 0.5f + _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.TopLeft:
                coords = new Vector2(size.X + _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.TopRight:
                coords = new Vector2(Screen.width - size.X - _lastHorizontalOffset, Screen.height - _lastVerticalOffset);
                break;
            case AdPivot.BottomCentered:
                coords = new Vector2((Screen.width + size.X) * 0.5f + _lastHorizontalOffset, size.Z + _lastVerticalOffset);
                break;
            case AdPivot.BottomLeft:
                coords = new Vector2(size.X + _lastHorizontalOffset, size.Z + _lastVerticalOffset);
                break;
            case AdPivot.BottomRight:
                coords = new Vector2(Screen.width - size.X - _lastHorizontalOffset, size.Z + _lastVerticalOffset);
                break;
        }

        if (BannerAdDisplayed != null)
        {
            BannerAdDisplayed(coords);
        }
    }

    /// <summary>
    /// Raises the cover event for Appodeal with the fixed value 80 instead of a measured height; no
    /// adapter is called.
    /// </summary>
    public static void InputOnShowBanner(AdPivot pivot)
    {
        if (ShowBannerCover != null)
        {
            ShowBannerCover(AdProvider.Appodeal, pivot, 80);
        }
    }

    /// <summary>
    /// Public relay of BannerAdHide for outside callers, with no adapter calls.
    /// </summary>
    public static void InputOnBannerHide(bool hideCover)
    {
        if(BannerAdHide != null)
        {
            BannerAdHide(hideCover);
        }
    }

    private static void OnBannerAdHide(bool hideCover = false)
    {
        if (BannerAdHide != null)
        {
            BannerAdHide(hideCover);
        }
    }

    private static void OnFailedToLoadBanner()
    {
        if (FailedToLoadBanner != null)
        {
            FailedToLoadBanner();
        }
    }

    /// <summary>
    /// Orders by Weight descending. List.Sort is not stable, so equal weights end up in no
    /// guaranteed order.
    /// </summary>
    private class AdConfigComparer<T> : IComparer<T>
        where T : AdConfig
    {
        public int Compare(T x, T y)
        {
            if (x.Weight < y.Weight)
            {
                return 1;
            }
            else if (x.Weight > y.Weight)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
