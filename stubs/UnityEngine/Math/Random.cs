// Stand-in for UnityEngine.Random (Unity engine): seedable xorshift128 generator; same seed, same sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        struct State { public uint s0, s1, s2, s3; }

        static State st;
        static int lastSeed;

        public const int DefaultSeed = 0;

        /// <summary>
        /// The generator starts from the fixed seed 0 and returns to it on each Engine.ResetHooks
        /// call, so every run produces the same sequence unless InitState is called. Unity instead
        /// seeds the generator with a varying value at startup, so results differ between runs.
        /// </summary>
        static Random() { InitState(DefaultSeed); Engine.ResetHooks += () => InitState(DefaultSeed); }

        public static void InitState(int seed)
        {
            lastSeed = seed;
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed { get { return lastSeed; } set { InitState(value); } }

        static uint NextUInt()
        {
            uint t = st.s0 ^ (st.s0 << 11);
            st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
            st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
            return st.s3;
        }

        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            uint r = NextUInt();
            if (minInclusive < maxExclusive) return (int)(minInclusive + r % (uint)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - r % (uint)((long)minInclusive - maxExclusive));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(a), r * (float)Math.Sin(a));
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3)));
            }
        }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
