/*
 * Holds the game's persisted settings, counters and purchase bookkeeping as static fields mirrored
 * in Unity PlayerPrefs. The static constructor runs Init once, which reads every key with its
 * default, applies screen orientation, decodes coins and the deferred purchase list, and migrates
 * data from older stored builds. Reset and DeletePref clear prefs and run Init again. Each
 * property setter updates its field and writes the matching key; some also raise ProfileChanged or
 * TexturePackChanged, or update fog and far clip. Chunk radius, fog distance and camera far clip
 * are linked, with FogDistance always computed as radius times 16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class OptionsStorage {
  /// <summary>
  /// Первый раз ли показывалось Главное Меню
  /// </summary>
  public static bool IsMainMenuFirstTimeShown = true;

  /// <summary>
  /// Maps an item id to a second string for purchases not yet verified. It is filled from the
  /// UnverifiedInApp pref in Init and written back as "id,value;" entries by SaveDeferredPurchases.
  /// </summary>
  public static Dictionary<string, string> DeferredPurchases = new Dictionary<string, string>();
  public static bool ShouldValidatePurchases = false;

  private static float _musicVolume;
  private static float _soundVolume;
  private static string _playerName;
  private static short _skin;
  private static bool _invertYAxis;
  private static int _chunkletLookRadius;
  private static bool _rated;
  private static int _rateUsPeriod;
  private static int _gamesStarted;
  private static bool _isApplicationIsStarted;
  private static int _buildNumber;
  private static bool _isEulaAccepted;
  private static bool _isTouchOrClassicalAccepted;
  private static bool _isTouchOrClassical;
  private static bool _isAdsRemoved;
  private static string _chatColorHex;
  private static int _texturePack;
  private static int _sponsoredVideoShowCount;
  private static int _crossAdsPeriod;
  private static int _mainCameraFarClip;
  private static bool _creativeGamesMoved;
  private static bool _isLeftHandedMode;
  private static bool _isSplitControlMode;
  private static bool _hideMovePad;
  private static bool _autojump;
  private static bool _lockScreenOrientation;
  private static float _darkAreaBrightness;
  private static bool _enableClouds;
  private static bool _showAds;
  private static int _coins;
  private static int _resurrections;
  private static bool _showCompass;
  private static int _marketOperationVersion;
  private static string _purchases;
  private static string _unverifiedInApp;
  private static bool _enableChat;
  private static string _parentalControlPassword;
  private static string _parentalControlEmail;
  private static string _confirmEmailCode;
  private static bool _isEmailConfirmed;
  private static bool _isFirstEntereInParentalControl;

  /// <summary>
  /// Cache for PersistentDataPath. A null or empty value makes the getter fetch the path again.
  /// </summary>
  public static string _persistentDataPath;

  private static int _fullscreenAdsCallsCount;
  private static int _bannerAdsCallsCount;

  /// <summary>
  /// Runs once, before the first use of any static member, so every property already holds stored
  /// values when first read.
  /// </summary>
  static OptionsStorage() {
    Init();
  }

  public static event Action ProfileChanged;
  /// <summary>
  /// Raised from OnApplicationPause with true when the application resumes and false when it
  /// pauses.
  /// </summary>
  public static event Action<bool> ApplicationStateChanged;
  public static event Action TexturePackChanged;

  /// <summary>
  /// Loads every field from PlayerPrefs, using the default given in each call when the key is
  /// absent. Booleans are stored as 1 or 0, and any other stored int reads as false, so keys
  /// defaulting to 1 start true.
  /// </summary>
  private static void Init() {
    _musicVolume = PlayerPrefs.GetFloat("MusicValue", 0.8f);
    // On load the sound volume is held between 0 and 0.3, so a stored 0.8 reads as 0.3; the
    // SoundVolume setter itself accepts up to 1.
    _soundVolume = Mathf.Clamp(PlayerPrefs.GetFloat("SoundValue", 0.3f), 0f, 0.3f);
    LoadPlayerName();
    _skin = (short) PlayerPrefs.GetInt("Skin");
    _invertYAxis = PlayerPrefs.GetInt("InvertYAxis") == 1;
    _isLeftHandedMode = PlayerPrefs.GetInt("LeftHandedMode") == 1;
    _isSplitControlMode = PlayerPrefs.GetInt("SplitControlsMode") == 1;
    _rated = PlayerPrefs.GetInt("Rated") == 1;
    _creativeGamesMoved = PlayerPrefs.GetInt("CreativeGamesMoved") == 1;
    _isApplicationIsStarted = PlayerPrefs.GetInt("ApplicationIsStarted", 0) == 1;
    _rateUsPeriod = PlayerPrefs.GetInt("RateUsPeriod", 10);
    _crossAdsPeriod = PlayerPrefs.GetInt("CrossAdsPeriod");
    _gamesStarted = PlayerPrefs.GetInt("GamesStarted", 0);
    _buildNumber = PlayerPrefs.GetInt("BuildNumber", 0);
    _isEulaAccepted = PlayerPrefs.GetInt("EulaAccepted", 0) == 1;
    _isTouchOrClassicalAccepted = PlayerPrefs.GetInt("TouchOrClassicalAccepted", 0) == 1;
    _isTouchOrClassical = PlayerPrefs.GetInt("TouchOrClassical", 0) == 1;
    _showAds = PlayerPrefs.GetInt("AdsShow", 1) == 1;
    _hideMovePad = PlayerPrefs.GetInt("HideMovePad") == 1;
    _autojump = PlayerPrefs.GetInt("Autojump", 1) == 1;
    _lockScreenOrientation = PlayerPrefs.GetInt("LockScreenOrientation") == 1;
    // Must follow the read of _lockScreenOrientation, since the orientation is chosen from that
    // field.
    SetScreenOrientation();
    // With no stored value, clouds start on only for devices DeviceInfo reports as powerful.
    _enableClouds = PlayerPrefs.GetInt("EnableSkies", DeviceInfo.IsPowerfulDevice ? 1 : 0) == 1;
    _darkAreaBrightness = PlayerPrefs.GetFloat("DarkAreaBrightness", 0.835f);
    LoadCoins();
    _resurrections = PlayerPrefs.GetInt("Resurrections", 0);
    _marketOperationVersion = PlayerPrefs.GetInt("MarketOperationversion", 0);
    _purchases = PlayerPrefs.GetString("PurchasesId", string.Empty);
    _showCompass = PlayerPrefs.GetInt("CompassId", 0) == 1;
    _chatColorHex = PlayerPrefs.GetString("ChatColorHexPref", string.Empty);
    _texturePack = PlayerPrefs.GetInt("TexturePackPref", 1);
    _enableChat = PlayerPrefs.GetInt("ChatEnablePref", 1) == 1;
    _parentalControlPassword = PlayerPrefs.GetString("ParentPasswordPref", string.Empty);
    _parentalControlEmail = PlayerPrefs.GetString("ParentalControllEmailPref", string.Empty);
    _isEmailConfirmed = PlayerPrefs.GetInt("IsEmailConfirmedPref", 0) == 1;
    _confirmEmailCode = PlayerPrefs.GetString("ConfirmEmailCodePref", string.Empty);
    _isFirstEntereInParentalControl = PlayerPrefs.GetInt("IsFistEnterInParentalControlPref", 1) == 1;
    _unverifiedInApp = PlayerPrefs.GetString("UnverifiedInApp", string.Empty);
    // Parses entries of the form "id,value" separated by ';', so "a,1;b,2;" gives a→1 and b→2. An
    // entry without exactly one comma is skipped. A key already in the dictionary makes Add throw;
    // the catch logs it, and the remaining entries are not read.
    try {
      var itemIdsBoughtButNotVerified = _unverifiedInApp.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
      foreach (var key in itemIdsBoughtButNotVerified) {
        var pair = key.Split(new[] { ',' });
        if (pair.Length == 2) {
          DeferredPurchases.Add(pair[0], pair[1]);
        }
      }
    } catch (Exception e) {
      Logger.LogException(e);
    }
    // Goes through the private setter of the auto-property and is empty when never stored.
    SponsoredVideoLastTimeShow = PlayerPrefs.GetString("SponsoredVideoLastTimeShowPrefs", string.Empty);
    _sponsoredVideoShowCount = PlayerPrefs.GetInt("SponsoredVideoCountPrefs", 0);
    _fullscreenAdsCallsCount = PlayerPrefs.GetInt("FullscreenAdsCallsCount", 0);
    _bannerAdsCallsCount = PlayerPrefs.GetInt("BannerAdsCallsCount", 0);

    // systemMemorySize is in megabytes, so devices with 256 MB or less default to radius 2 instead
    // of 4.
    int defChunkLoadRadius = 4;
    if (SystemInfo.systemMemorySize <= 256) {
      defChunkLoadRadius = 2;
    }

    // Stored builds below 28, including a fresh install where the key reads 0, get rating state
    // and chunk radius reset. Build 28 is then written and saved so this runs once. The radius
    // goes through its setter, which clamps it and sets fog distance; the else branch reads the
    // stored radius without clamping.
    if (_buildNumber < 28) {
      IsRated = false;
      RateUsPeriod = 10;
      GamesStarted = 0;
      ChunkletLookRadius = defChunkLoadRadius;
      _buildNumber = 28;
      PlayerPrefs.SetInt("BuildNumber", _buildNumber);
      PlayerPrefs.Save();
    } else {
      _chunkletLookRadius = PlayerPrefs.GetInt("ChunkLoadRadius", defChunkLoadRadius);
    }

    // Far clip follows the radius: radius 4 gives 64.
    _mainCameraFarClip = FogDistance;

    // Low-memory devices are forced to radius 2 and far clip 32 in memory only; the stored
    // ChunkLoadRadius is left unchanged.
    if (SystemInfo.systemMemorySize <= 256) {
      _chunkletLookRadius = 2;
      _mainCameraFarClip = FogDistance;
    }
  }

  /// <summary>
  /// Locked means fixed LandscapeLeft; unlocked lets the device rotate.
  /// </summary>
  private static void SetScreenOrientation() {
    Screen.orientation = _lockScreenOrientation ? ScreenOrientation.LandscapeLeft : ScreenOrientation.AutoRotation;
  }

  /// <summary>
  /// Загружает сохранённый ранее ник игрока.
  /// </summary>
  public static void LoadPlayerName() {
    _playerName = PlayerPrefs.GetString("PlayerName");
  }

  /// <summary>
  /// Migrates a plain integer "Coins" key: a positive value is deleted and rewritten through the
  /// Coins setter into EncodedCoins. Otherwise coins come from EncodedCoins via
  /// CryptoUtils.DecryptString. If that text is not an integer, TryParse leaves _coins at 0.
  /// </summary>
  public static void LoadCoins() {
    _coins = PlayerPrefs.GetInt("Coins", 0);
    if (_coins > 0) {
      PlayerPrefs.DeleteKey("Coins");
      Coins = _coins;
    } else {
      string encodedCoins = PlayerPrefs.GetString("EncodedCoins", string.Empty);
      int.TryParse(CryptoUtils.DecryptString(encodedCoins), out _coins);
    }
  }

  /// <summary>
  /// Wipes every PlayerPrefs key, then Init reloads defaults, and with BuildNumber gone the build
  /// migration branch runs again. Static fields Init does not assign, such as
  /// IsMainMenuFirstTimeShown, keep their values.
  /// </summary>
  public static void Reset() {
    PlayerPrefs.DeleteAll();
    Init();
  }

  /// <summary>
  /// Removes one key and reruns the whole of Init, so every field is reloaded, not only the one for
  /// that key.
  /// </summary>
  public static void DeletePref(string key) {
    PlayerPrefs.DeleteKey(key);
    Init();
  }

  public static int MinChunkRadius {
    get { return 2; }
  }
  /// <summary>
  /// On low-memory devices this equals MinChunkRadius, so ChunkletLookRadius clamps every value to
  /// 2.
  /// </summary>
  public static int MaxChunkRadius {
    get {
      if (SystemInfo.systemMemorySize <= 256) {
        return 2;
      }
      return 6;
    }
  }
  public static int FPS {
    get {
      if (DeviceInfo.IsTablet) {
        return 60;
      }
      return 48;
    }
  }

  public static bool IsMusicEnabled {
    get { return MusicVolume > 0f; }
  }

  public static bool IsSoundEnabled {
    get { return SoundVolume > 0f; }
  }

  public static float MusicVolume {
    get { return _musicVolume; }
    // Clamped to 0..1, so 1.5 is stored as 1. IsMusicEnabled is true for any value above 0.
    set {
      _musicVolume = Mathf.Clamp01(value);
      PlayerPrefs.SetFloat("MusicValue", _musicVolume);
    }
  }

  /// <summary>
  /// Like the other setters, this writes to PlayerPrefs without calling Save; only the build
  /// migration in Init saves explicitly.
  /// </summary>
  public static bool EulaAccepted {
    get { return _isEulaAccepted; }
    set {
      _isEulaAccepted = value;
      PlayerPrefs.SetInt("EulaAccepted", _isEulaAccepted ? 1 : 0);
    }
  }
  public static bool TouchOrClassicalAccepted {
    get { return _isTouchOrClassicalAccepted; }
    set {
      _isTouchOrClassicalAccepted = value;
      PlayerPrefs.SetInt("TouchOrClassicalAccepted", _isTouchOrClassicalAccepted ? 1 : 0);
    }
  }

  public static bool TouchOrClassical {
    get { return _isTouchOrClassical; }
    set {
      _isTouchOrClassical = value;
      PlayerPrefs.SetInt("TouchOrClassical", _isTouchOrClassical ? 1 : 0);
    }
  }

  public static float SoundVolume {
    get { return _soundVolume; }
    set {
      _soundVolume = Mathf.Clamp01(value);
      PlayerPrefs.SetFloat("SoundValue", _soundVolume);
    }
  }

  /// <summary>
  /// Writes the pref before updating the field, then notifies ProfileChanged subscribers.
  /// </summary>
  public static string PlayerName {
    get { return _playerName; }
    set {
      PlayerPrefs.SetString("PlayerName", value);
      _playerName = value;
      if (ProfileChanged != null) {
        ProfileChanged();
      }
    }
  }

  public static string ChatColorHex {
    get { return _chatColorHex; }
    set {
      PlayerPrefs.SetString("ChatColorHexPref", value);
      _chatColorHex = value;
    }
  }

  /// <summary>
  /// Sets the in-memory name only, with no pref write and no ProfileChanged, so a later
  /// LoadPlayerName or Reset restores the stored name.
  /// </summary>
  public static void SetPlayerName(string name) {
    _playerName = name;
  }

  /// <summary>
  /// Packed value read by SkinHelper: the low byte is the skin index and the next byte the skin
  /// pack index. Setting it persists the value and raises ProfileChanged.
  /// </summary>
  public static short Skin {
    get { return _skin; }
    set {
      _skin = value;
      PlayerPrefs.SetInt("Skin", _skin);
      if (ProfileChanged != null) {
        ProfileChanged();
      }
    }
  }

  public static bool InvertYAxis {
    get { return _invertYAxis; }
    set {
      _invertYAxis = value;
      PlayerPrefs.SetInt("InvertYAxis", _invertYAxis ? 1 : 0);
    }
  }

  public static bool IsRated {
    get { return _rated; }
    set {
      _rated = value;
      PlayerPrefs.SetInt("Rated", _rated ? 1 : 0);
    }
  }

  public static bool IsApplicationStarted {
    get {
      return _isApplicationIsStarted;
    }
    set {
      _isApplicationIsStarted = value;
      PlayerPrefs.SetInt("ApplicationIsStarted", _isApplicationIsStarted ? 1 : 0);
    }
  }

  /// <summary>
  /// Inverts the pause flag so ApplicationStateChanged handlers get true for active and false for
  /// paused.
  /// </summary>
  public static void OnApplicationPause(bool paused) {
    if (ApplicationStateChanged != null) {
      ApplicationStateChanged(!paused);
    }
  }

  /// <summary>
  /// Кол-во запусков приложения.
  /// </summary>
  public static int GamesStarted {
    get { return _gamesStarted; }
    set {
      _gamesStarted = value;
      PlayerPrefs.SetInt("GamesStarted", _gamesStarted);
    }
  }

  /// <summary>
  /// Период, голосование за каждое N количество запусков.
  /// </summary>
  public static int RateUsPeriod {
    get { return _rateUsPeriod; }
    set {
      _rateUsPeriod = value;
      PlayerPrefs.SetInt("RateUsPeriod", _rateUsPeriod);
    }
  }

  public static int CrossAdsPeriod {
    get { return _crossAdsPeriod; }
    set {
      // Negative values are ignored, leaving the previous period in memory and in prefs.
      if (value < 0) {
        return;
      }
      _crossAdsPeriod = value;
      PlayerPrefs.SetInt("CrossAdsPeriod", _crossAdsPeriod);
    }
  }

  /// <summary>
  /// Derived on each read as radius times 16; for example, radius 6 gives 96.
  /// </summary>
  public static int FogDistance { get { return _chunkletLookRadius * 16; } }

  public static int ChunkletLookRadius {
    get { return _chunkletLookRadius; }
    set {
      // Clamps to MinChunkRadius..MaxChunkRadius, so 10 becomes 6, or 2 on low memory. The
      // resulting fog distance is then applied to RenderSettings and the far clip at once.
      _chunkletLookRadius = Mathf.Clamp(value, MinChunkRadius, MaxChunkRadius);
      PlayerPrefs.SetInt("ChunkLoadRadius", _chunkletLookRadius);
      RenderSettings.fogEndDistance = FogDistance;
      _mainCameraFarClip = FogDistance;
    }
  }

  /// <summary>
  /// Changed only by Init and the ChunkletLookRadius setter.
  /// </summary>
  public static int MainCameraFarClip { get { return _mainCameraFarClip; } }

  public static bool CreativeGamesMoved {
    get { return _creativeGamesMoved; }
    set {
      _creativeGamesMoved = value;
      PlayerPrefs.SetInt("CreativeGamesMoved", _creativeGamesMoved ? 1 : 0);
    }
  }

  public static bool IsLeftHandedMode {
    get { return _isLeftHandedMode; }
    set {
      _isLeftHandedMode = value;
      PlayerPrefs.SetInt("LeftHandedMode", _isLeftHandedMode ? 1 : 0);
    }
  }
  public static bool IsSplitControlMode {
    get { return _isSplitControlMode; }
    set {
      _isSplitControlMode = value;
      PlayerPrefs.SetInt("SplitControlsMode", _isSplitControlMode ? 1 : 0);
    }
  }

  public static bool HideMovePad {
    get { return _hideMovePad; }
    set {
      _hideMovePad = value;
      PlayerPrefs.SetInt("HideMovePad", _hideMovePad ? 1 : 0);
    }
  }
  public static bool Autojump {
    get { return _autojump; }
    set {
      _autojump = value;
      PlayerPrefs.SetInt("Autojump", _autojump ? 1 : 0);
    }
  }

  public static bool LockScreenOrientation {
    get { return _lockScreenOrientation; }
    set {
      _lockScreenOrientation = value;
      // Applies the orientation right away, before persisting.
      SetScreenOrientation();
      PlayerPrefs.SetInt("LockScreenOrientation", _lockScreenOrientation ? 1 : 0);
    }
  }

  public static float DarkAreaBrightness {
    get { return _darkAreaBrightness; }
    set {
      _darkAreaBrightness = value;
      PlayerPrefs.SetFloat("DarkAreaBrightness", _darkAreaBrightness);
    }
  }

  public static bool EnableClouds {
    get { return _enableClouds; }
    set {
      _enableClouds = value;
      PlayerPrefs.SetInt("EnableSkies", _enableClouds ? 1 : 0);
    }
  }

  public static bool ShowAds {
    get { return _showAds; }
    set {
      _showAds = value;
      PlayerPrefs.SetInt("AdsShow", _showAds ? 1 : 0);
    }
  }

  public static int Coins {
    get {
      return _coins;
    }
    set {
      _coins = value;
      // Only the encrypted string under EncodedCoins is written, so after the LoadCoins migration
      // the plain key stays absent and later loads read the encoded value.
      string encodedCoins = CryptoUtils.EncryptString(_coins.ToString());
      PlayerPrefs.SetString("EncodedCoins", encodedCoins);
    }
  }

  public static int Resurrections {
    get {
      return _resurrections;
    }
    set {
      _resurrections = value;
      PlayerPrefs.SetInt("Resurrections", _resurrections);
    }
  }

  public static bool ShowCompass {
    get { return _showCompass; }
    set {
      _showCompass = value;
      PlayerPrefs.SetInt("CompassId", value ? 1 : 0);
    }
  }

  public static int MarketOperationVersion {
    get { return _marketOperationVersion; }
    set {
      _marketOperationVersion = value;
      PlayerPrefs.SetInt("MarketOperationversion", _marketOperationVersion);
    }
  }

  public static string Purchases {
    get { return _purchases; }
    set {
      _purchases = value;
      PlayerPrefs.SetString("PurchasesId", _purchases);
    }
  }

  public static string UnverifiedInApp {
    get { return _unverifiedInApp; }
    set {
      _unverifiedInApp = value;
      PlayerPrefs.SetString("UnverifiedInApp", _unverifiedInApp);
    }
  }

  /// <summary>
  /// A key already present is ignored without replacing its value, and prefs are saved only when
  /// something was added.
  /// </summary>
  public static void AddDeferredPurchase(string key, string value) {
    if (!DeferredPurchases.ContainsKey(key)) {
      DeferredPurchases.Add(key, value);
      SaveDeferredPurchases();
    }
  }

  /// <summary>
  /// Saves even when the key was absent.
  /// </summary>
  public static void RemoveDeferredPurchase(string key) {
    DeferredPurchases.Remove(key);
    SaveDeferredPurchases();
  }

  /// <summary>
  /// Writes the same "id,value;" format Init parses. Ids or values containing ',' or ';' would not
  /// read back as the same entries.
  /// </summary>
  private static void SaveDeferredPurchases() {
    StringBuilder result = new StringBuilder();
    foreach (var keyValue in DeferredPurchases) {
      result.Append(keyValue.Key);
      result.Append(",");
      result.Append(keyValue.Value);
      result.Append(";");
    }
    PlayerPrefs.SetString("UnverifiedInApp", result.ToString());
  }

  public static int TexturePack {
    get {
      return _texturePack;
    }
    set {
      // TexturePackChanged is raised on every set, even when the value is unchanged.
      _texturePack = value;
      PlayerPrefs.SetInt("TexturePackPref", _texturePack);

      if (TexturePackChanged != null) {
        TexturePackChanged();
      }
    }
  }

  public static bool EnableChat {
    get { return _enableChat; }
    set {
      _enableChat = value;
      PlayerPrefs.SetInt("ChatEnablePref", _enableChat ? 1 : 0);
    }
  }

  //Parental control password
  public static string ParentalControlPassword {
    get {
      return _parentalControlPassword;
    }
    set {
      _parentalControlPassword = value;
      PlayerPrefs.SetString("ParentPasswordPref", value);
    }
  }

  //Parental control email
  public static string ParentalControlEmail {
    get {
      return _parentalControlEmail;
    }
    set {
      _parentalControlEmail = value;
      PlayerPrefs.SetString("ParentalControllEmailPref", value);
    }
  }

  //Email confirmation code
  public static string ConfirmEmailCode {
    get {
      return _confirmEmailCode;
    }
    set {
      _confirmEmailCode = value;
      PlayerPrefs.SetString("ConfirmEmailCodePref", value);
    }
  }

  //Is Email confirmed
  public static bool IsEmailConfirmed {
    get {
      return _isEmailConfirmed;
    }
    set {
      _isEmailConfirmed = value;
      PlayerPrefs.SetInt("IsEmailConfirmedPref", _isEmailConfirmed ? 1 : 0);
    }
  }

  //IsFirstEnter
  public static bool IsFirstEnterInParentalControl {
    get {
      return _isFirstEntereInParentalControl;
    }
    set {
      _isFirstEntereInParentalControl = value;
      PlayerPrefs.SetInt("IsFistEnterInParentalControlPref", _isFirstEntereInParentalControl ? 1 : 0);
    }
  }

  /// <summary>
  /// Время последнего запуска ролика
  /// </summary>
  public static string SponsoredVideoLastTimeShow { get; private set; }

  /// <summary>
  /// Caches Application.persistentDataPath on first read. Because the field is public, it can be
  /// set beforehand.
  /// </summary>
  public static string PersistentDataPath {
    get {
      if (string.IsNullOrEmpty(_persistentDataPath)) {
        _persistentDataPath = Application.persistentDataPath;
      }
      return _persistentDataPath;
    }
  }

  public static int SponsoredVideoShowCount {
    get { return _sponsoredVideoShowCount; }
    set {
      _sponsoredVideoShowCount = value;
      PlayerPrefs.SetInt("SponsoredVideoCountPrefs", _sponsoredVideoShowCount);
      // Each set also stamps the current local time, formatted for the current culture by
      // DateTime.ToString, into SponsoredVideoLastTimeShow and its pref.
      SponsoredVideoLastTimeShow = DateTime.Now.ToString();
      PlayerPrefs.SetString("SponsoredVideoLastTimeShowPrefs", SponsoredVideoLastTimeShow);
    }
  }

  /// <summary>
  /// Recomputed on each read: appends a fixed suffix to Unity's device identifier and returns the
  /// decimal text of its string hash, which may be negative.
  /// </summary>
  public static string DeviceId {
    get {
      var deviceId = SystemInfo.deviceUniqueIdentifier;
      deviceId += "com.example.world2";
      var hash = deviceId.GetHashCode();
      deviceId = hash.ToString();

      return deviceId;
    }
  }

  public static int FullscreenAdsCallsCount {
    get { return _fullscreenAdsCallsCount; }
    set {
      _fullscreenAdsCallsCount = value;
      PlayerPrefs.SetInt("FullscreenAdsCallsCount", _fullscreenAdsCallsCount);
    }
  }

  public static int BannerAdsCallsCount {
    get { return _bannerAdsCallsCount; }
    set {
      _bannerAdsCallsCount = value;
      PlayerPrefs.SetInt("BannerAdsCallsCount", _bannerAdsCallsCount);
    }
  }
}
