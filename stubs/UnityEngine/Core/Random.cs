// Stand-in for the Unity engine (UnityEngine): Random, a seedable xorshift128 generator.
using System;

namespace UnityEngine
{
    /// <summary>Seedable random numbers (fixed seed 0 after Engine.Reset).</summary>
    public static class Random
    {
        private static uint s0;
        private static uint s1;
        private static uint s2;
        private static uint s3;

        static Random()
        {
            // This stub always starts from seed 0, so every run gives the same sequence until
            // InitState is called, while Unity seeds the generator differently at each start.
            InitState(0);
        }

        /// <summary>The generator's state, to save and restore sequences.</summary>
        [Serializable]
        public struct State
        {
            [SerializeField] private int s0;
            [SerializeField] private int s1;
            [SerializeField] private int s2;
            [SerializeField] private int s3;

            internal State(uint a, uint b, uint c, uint d)
            {
                s0 = (int)a;
                s1 = (int)b;
                s2 = (int)c;
                s3 = (int)d;
            }

            internal uint this[int i] => (uint)(i == 0 ? s0 : i == 1 ? s1 : i == 2 ? s2 : s3);
        }

        public static State state
        {
            get => new State(s0, s1, s2, s3);
            set
            {
                s0 = value[0];
                s1 = value[1];
                s2 = value[2];
                s3 = value[3];
            }
        }

        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                return dir * (float)Math.Pow(value, 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value;
                float u2 = value * 2f * Mathf.PI;
                float u3 = value * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1);
                float b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }
    }
}
