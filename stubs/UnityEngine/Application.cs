// Stand-in for the game engine's Application (UnityEngine): levels (the scenes registered with Host),
// the data folders, the platform, quitting, opening links and screenshots.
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

        public static void LoadLevelAdditive(string name)
        {
            if (!Host.HasScene(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Host.QueueLoad(name, true, null);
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

        public static string temporaryCachePath
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "game-cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit() => _quitRequested = true;

        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);

        /// <summary>
        /// Writes what the screen shows as a PNG file; nothing is drawn here, so the picture is a
        /// black one of the screen's size.
        /// </summary>
        public static void CaptureScreenshot(string fileName)
        {
            int width = Screen.width, height = Screen.height;
            var raw = new byte[(width * 3 + 1) * height];
            byte[] pixels;
            using (var packed = new MemoryStream())
            {
                using (var zlib = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Fastest))
                    zlib.Write(raw, 0, raw.Length);
                pixels = packed.ToArray();
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            using (var file = File.Create(fileName))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WritePngChunk(file, "IHDR", header);
                WritePngChunk(file, "IDAT", pixels);
                WritePngChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WritePngChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBigEndian(chunk, data.Length + 8, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
