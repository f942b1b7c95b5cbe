// Stand-in for the game engine's Application (UnityEngine): levels (the scenes registered with Host),
// the data folders, the platform, quitting and opening links.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool _quitRequested;
        internal static string _loadedLevelName = "";

        public static string loadedLevelName => _loadedLevelName;

        public static void LoadLevel(string name)
        {
            if (!Host.HasScene(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Host.QueueLoad(name, false, null);
        }

        public static AsyncOperation LoadLevelAsync(string name) => LoadAsync(name, false);

        public static AsyncOperation LoadLevelAdditiveAsync(string name) => LoadAsync(name, true);

        static AsyncOperation LoadAsync(string name, bool additive)
        {
            if (!Host.HasScene(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Host.QueueLoad(name, additive, op);
            return op;
        }

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Reports any available network as a local area network, unlike Unity, which can also
        /// report a carrier data network.
        /// </summary>
        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Only sets a flag, while Unity's Quit closes the player itself.
        /// </summary>
        public static void Quit() => _quitRequested = true;

        // The renderer draws nothing here: the picture saved is an empty file, its folder made if missing.
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            File.WriteAllBytes(filename, new byte[0]);
        }

        /// <summary>
        /// Prints the link to the console, while Unity opens it in the default browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }
}
