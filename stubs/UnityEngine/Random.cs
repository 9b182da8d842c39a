// Stand-in for Unity's UnityEngine.Random: a seeded generator of its own (xorshift128, as Unity's is), so that
// runs repeat: InitState, Range (int: max exclusive; float: max inclusive), value, and the State to save/restore.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal int s0;
            [SerializeField] internal int s1;
            [SerializeField] internal int s2;
            [SerializeField] internal int s3;
        }

        // The seed a run starts from (Unity seeds from the clock; a fixed seed keeps runs repeatable).
        internal const int DefaultSeed = 0;

        static uint x, y, z, w;

        static Random() => InitState(DefaultSeed);

        public static void InitState(int seed)
        {
            unchecked
            {
                x = (uint)seed;
                y = x * 1812433253u + 1u;
                z = y * 1812433253u + 1u;
                w = z * 1812433253u + 1u;
            }
        }

        public static State state
        {
            get => new State { s0 = (int)x, s1 = (int)y, s2 = (int)z, s3 = (int)w };
            set { x = (uint)value.s0; y = (uint)value.s1; z = (uint)value.s2; w = (uint)value.s3; }
        }

        static uint Next()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        // In [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive) return maxExclusive + 1 + (int)(Next() % (uint)(minInclusive - maxExclusive));
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }

        internal static void ResetState() => InitState(DefaultSeed);
    }
}
