// Stand-in for the game engine's Time (UnityEngine): the clock of the host loop (Host.cs).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch _real = Stopwatch.StartNew();
        static float _time, _unscaledTime, _deltaTime, _unscaledDeltaTime;
        static int _frameCount;
        static float _timeScale = 1f;

        /// <summary>
        /// This is frame time in every callback. Inside FixedUpdate, Unity instead gives the
        /// fixed-step time here and fixedDeltaTime for deltaTime.
        /// </summary>
        public static float time => _time;

        public static float unscaledTime => _unscaledTime;

        public static float deltaTime => _deltaTime;

        public static float unscaledDeltaTime => _unscaledDeltaTime;

        public static int frameCount => _frameCount;

        public static float realtimeSinceStartup => (float)_real.Elapsed.TotalSeconds;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float dt)
        {
            _frameCount++;
            _unscaledDeltaTime = dt;
            _unscaledTime += dt;
            _deltaTime = dt * _timeScale;
            _time += _deltaTime;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = _deltaTime = _unscaledDeltaTime = 0f;
            _frameCount = 0;
            _timeScale = 1f;
        }
    }
}
