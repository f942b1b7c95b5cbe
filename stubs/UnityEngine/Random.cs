// Stand-in for the game engine's Random (UnityEngine): a seedable xorshift128 generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint _s0, _s1, _s2, _s3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            _s0 = (uint)seed;
            _s1 = _s0 * 1812433253u + 1u;
            _s2 = _s1 * 1812433253u + 1u;
            _s3 = _s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = _s0 ^ (_s0 << 11);
            _s0 = _s1;
            _s1 = _s2;
            _s2 = _s3;
            _s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
            return _s3;
        }

        // 0..1, both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        // min..max, both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min..max-1 (max excluded); min when both are equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return min + (int)(Next() % (uint)(max - min));
            return min - (int)(Next() % (uint)(min - max));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                } while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
