/*
 * Central constants for file layout, networking and UI: fixed path templates and file names,
 * server and web endpoints, stored preference key strings, input limits, links and scene names.
 * The save-path properties are rebuilt on every read from Globals.GameType, so they switch between
 * the Creative and Survival folders as soon as the game type changes. They return format templates
 * that still hold placeholders for the caller to fill. The web URLs are static readonly fields
 * composed once, at type initialization, from the host and port constants.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using System;
using System.Net.Sockets;

public class Constants
{
    public const string SaveDirName = "Saved";
    public const string RegionDirName = "region";
    public const string ScreenShotName = "screen.png";

    /// <summary>
    /// These are format templates whose placeholders callers fill with string.Format.
    /// StreamingAssetsPathMap ends in a slash so a level file name can be appended, while
    /// StreamingAssetsPathLevel takes that file name as {2}.
    /// </summary>
    public const string DownloadPathMap = "{0}/Downloaded/{1}";
    public const string UploadPathMap = "{0}/Upload/{1}";
	public const string StreamingAssetsPathMap = "{0}/Maps/{1}/";
    public const string StreamingAssetsPathLevel = "{0}/Maps/{1}/{2}";

    public const string DefaultWorldName = "World_{0}";
    public const string LevelDatName = "level.dat";
    public const string SavedChunksName = "saved.chk";
    /// <summary>
    /// The leading slash lets this be appended straight after a directory path that has no trailing
    /// separator. For example, 0 and -1 give "/r.0.-1.mcr".
    /// </summary>
    public const string McrName = "/r.{0}.{1}.mcr";

    public const string CreativeSaveDirName = "Creative";
    public const string SurvivalSaveDirName = "Survival";

    public const int BuildNumber = 28;

    public const string ProductionMultiplayerServerIp = "game-server.example";
    public const string MultiplayerServerIp = "game-server.example";
    public static readonly string GameServer = System.Environment.GetEnvironmentVariable("GAME_SERVER");
    public static readonly string GameServerPort = System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
    public static readonly string GameServerWebPort = System.Environment.GetEnvironmentVariable("GAME_SERVER_WEB_PORT");

    public const int MaxEventSize = 5000;
    public const int Port = 443;
    public static readonly string WorldWebURL = "http://" + (GameServer ?? MultiplayerServerIp) + ":" + (GameServerWebPort ?? WorldWebPort.ToString()) + "/worldcraft-web/";
    /// <summary>
    /// The upload and download URLs read WorldWebURL during static initialization, which runs in
    /// textual order. They must stay below it, or they would be built from null and become just
    /// "upload" and "rooms/".
    /// </summary>
    public static readonly string WorldUploadURL = WorldWebURL + "upload";
    public static readonly string WorldDownloadURL = WorldWebURL + "rooms/";
    public const int WorldWebPort = 80;
    public const int NetBufferSize = 512;

    public static readonly string CompressedWorldName = "game.tar.gz";
    public const string CompressedWorldTarName = "game.tar";

    public const int MaxVisibleChatMessagesCount = 128;

    public const int ReconnectTryCount = 3;

    /// <summary>
    /// Recomputed on each read, so Creative gives "Saved/Creative" and every other game type gives
    /// "Saved/Survival".
    /// </summary>
    public static string SaveSubDirName
    {
        get
        {
            return string.Format("{0}/{1}", SaveDirName, Globals.GameType == GameType.Creative ? CreativeSaveDirName : SurvivalSaveDirName);
        }
    }
    /// <summary>
    /// The doubled braces survive this format as literal placeholders, so the result is itself a
    /// template. In Creative it returns "{0}/Saved/Creative/{1}/", ready for a second string.Format
    /// call.
    /// </summary>
    public static string SavePathMap
    {
        get
        {
            return string.Format("{{0}}/{0}/{{1}}/", SaveSubDirName);
        }
    }
    /// <summary>
    /// This builds the same two-stage template with the region folder added. In Survival it yields
    /// "{0}/Saved/Survival/{1}/region/".
    /// </summary>
    public static string SavePathRegion
    {
        get
        {
            return string.Format("{{0}}/{0}/{{1}}/{1}/", SaveSubDirName, RegionDirName);
        }
    }
    public static string ScreenShotSavePathMap
    {
        get
        {
            // This gives a per-world path such as "{0}/Saved/Creative/{1}/screen.png", with {1}
            // still to be filled.
            return string.Format("{{0}}/{0}/{{1}}/{1}", SaveSubDirName, ScreenShotName);
        }
    }
    public static string ScreenShotSaveTempPathMap
    {
        get
        {
            // Only {0} remains here, for example "{0}/Saved/Survival/screen.png", so a single file
            // sits directly in the mode folder rather than under any world.
            return string.Format("{{0}}/{0}/{1}", SaveSubDirName, ScreenShotName);
        }
    }

    public static string PriceListFilePath
    {
        get
        {
            // Unlike the save properties, this returns a finished path, not a template.
            return string.Format("{0}/{1}", OptionsStorage.PersistentDataPath, "purchases.txt");
        }
    }

    public static string PriceListFileCryptoKey = "YOUR_16CHAR_KEY!";
    /// <summary>
    /// This is a substring test on a fixed literal, so with the identifier shown the result is
    /// always false.
    /// </summary>
    public static bool IsUndegroundBuild
    {
        get
        {
            return "com.example.wrld2".Contains("underground");
        }
    }

    public const float EpsilonFloat = 0.001f;
    public const bool IsMakingPhotoSupport = false;

    /// <summary>
    /// This limit and InputMaxLengths.Password are separate constants that both equal 16, so
    /// changing one leaves the other as it is.
    /// </summary>
    public const int ParentalControlMaxPasswordLength = 16;

    public class InputMaxLengths
    {
        public const int ChatMessage = 50;
        public const int Password = 16;
        public const int PlayerName = 16;
        public const int RoomName = 16;
    }

    /// <summary>
    /// Each value is the lookup string itself, so editing a value rather than a field name makes
    /// the code look for a different stored entry. Some values differ from their field names, for
    /// example ConfirmEmailCodePrefs holds "ConfirmEmailCodePref".
    /// </summary>
    public class Prefs
    {
        public const string BannerAdsCallsCount = "BannerAdsCallsCount";
        public const string FullscreenAdsCallsCount = "FullscreenAdsCallsCount";

        public const string AdsShowPref = "AdsShow";
        public const string ChunkLoadRadiusPref = "ChunkLoadRadius";
        public const string FPSPref = "FPS";
        public const string HotKeysPref = "HotKeys";
        public const string InvertYAxisPref = "InvertYAxis";
        public const string LeftHandedMode = "LeftHandedMode";
        public const string SplitControlsMode = "SplitControlsMode";
        public const string HideMovePad = "HideMovePad";
        public const string Autojump = "Autojump";
        public const string LockScreenOrientation = "LockScreenOrientation";
        public const string DarkAreaBrightness = "DarkAreaBrightness";
        public const string EnableSkies = "EnableSkies";
        public const string MusicValuePref = "MusicValue";
        public const string PlayerNamePref = "PlayerName";

        public const string Rated = "Rated";
        public const string ApplicationIsStarted = "ApplicationIsStarted";
        public const string RateUsPeriod = "RateUsPeriod";
        public const string GamesStarted = "GamesStarted";
        /// <summary>
        /// This is a key name only; the build number itself is the integer Constants.BuildNumber,
        /// currently 28.
        /// </summary>
        public const string BuildNumber = "BuildNumber";
        public const string EulaAccepted = "EulaAccepted";
        public const string TouchOrClassicalAccepted = "TouchOrClassicalAccepted";
        public const string TouchOrClassical = "TouchOrClassical";
        public const string CreativeGamesMoved = "CreativeGamesMoved";
        public const string SkinPref = "Skin";
        public const string SoundValuePref = "SoundValue";
        public const string CoinsPref = "Coins";
        public const string EncodedCoinsPref = "EncodedCoins";
        public const string ResurrectionsPref = "Resurrections";
        public const string MarketOperationversionPref = "MarketOperationversion";
        public const string PurchasesIdPref = "PurchasesId";
        public const string UnverifiedInAppPref = "UnverifiedInApp";
        public const string CompassIdPref = "CompassId";
        public const string ChatColorHexPref = "ChatColorHexPref";

        public const string TexturePackPref = "TexturePackPref";
        public const string ChatEnablePref = "ChatEnablePref";
        public const string ParentPasswordPref = "ParentPasswordPref";
        public const string ParentalControllEmailPref = "ParentalControllEmailPref";
        public const string ConfirmEmailCodePrefs = "ConfirmEmailCodePref";
        public const string IsEmailConfirmedPrefs = "IsEmailConfirmedPref";
        public const string IsFistEnterInParentalControlPref = "IsFistEnterInParentalControlPref";

        public const string SponsoredVideoCountPrefs = "SponsoredVideoCountPrefs";
        public const string SponsoredVideoLastTimeShowPrefs = "SponsoredVideoLastTimeShowPrefs";
        public const string CrossAdsPeriodPref = "CrossAdsPeriod";
    }
    public static class SpritesName
    {
        public const string DollarSpriteName = "dollar";
        public const string CoinsSpriteName = "coins_icon";
    }
    public static class Links
    {
        public const string Wiki = "http://wiki.game.example/wiki/Main_Page";
        public const string Forum = "http://community.example/forum";
        public const string Videos = "http://www.youtube.com/user/ExampleChannel/feed";
        public const string WebSite = "http://community.example/";
        public const string Updates = "http://community.example/content/updates";
        public const string Facebook = "https://www.facebook.com/examplegamepage";
        public const string Twitter = "https://twitter.com/ExampleGame";
    }

    public static class Scenes
    {
        public const string Menu = "Menu";
        public const string Game = "Game";
        public const string Empty = "Empty";
    }
}
