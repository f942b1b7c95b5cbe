// Stand-in for the game engine's Debug (UnityEngine): log lines go to standard error; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(string prefix, object message)
        {
            lock (Console.Error) Console.Error.WriteLine(prefix + (message ?? "Null"));
        }
    }
}
