// Stand-in for the game engine's Screen, Cursor, SystemInfo, RenderSettings, Gizmos, Profiler and Network
// (UnityEngine): a fixed 1280x720 screen; facts of this machine; drawing helpers that draw nothing.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;

        public static int height => 720;

        /// <summary>
        /// Fixed at 96. Unity reports the display's real DPI, or 0 when it cannot tell.
        /// </summary>
        public static float dpi => 96f;

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        /// <summary>
        /// Only the one fixed resolution is listed. Unity lists every full-screen resolution the
        /// monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static string deviceModel => "PC";

        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;

        // A hash of this machine's id (or its name), the same on every run.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(id));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    // The memory figures come from the .NET runtime of this process.
    public static class Profiler
    {
        public static uint GetMonoHeapSize() => (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);

        public static uint GetMonoUsedSize() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));

        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));

        public static uint GetTotalReservedMemory() => (uint)Math.Min(uint.MaxValue, Environment.WorkingSet);

        public static uint GetTotalUnusedReservedMemory() => (uint)Math.Max(0, Math.Min(uint.MaxValue, Environment.WorkingSet - GC.GetTotalMemory(false)));

        /// <summary>
        /// Always 0 here, whereas Unity reports the memory the object uses.
        /// </summary>
        public static int GetRuntimeMemorySize(Object o) => 0;
    }

    public static class Network
    {
        // The player's address: this machine's loopback (no address outside it is asked).
        public static NetworkPlayer player => new NetworkPlayer(IPAddress.Loopback.ToString());
    }

    public struct NetworkPlayer
    {
        readonly string _ip;

        public NetworkPlayer(string ip) { _ip = ip; }

        public string ipAddress => _ip ?? "0.0.0.0";
    }
}
