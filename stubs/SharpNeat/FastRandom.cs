// Stand-in for SharpNeat.Utility.FastRandom (SharpNeat): a seeded xorshift generator; the copy constructor is the game's addition.
using System;

namespace SharpNeat.Utility
{
    public class FastRandom
    {
        const double IntToUnit = 1.0 / (int.MaxValue + 1.0);
        const double UIntToUnit = 1.0 / (uint.MaxValue + 1.0);
        const uint Y0 = 842502087, Z0 = 3579807591, W0 = 273326509;
        uint x, y, z, w;
        uint bitBuffer, bitMask;

        public FastRandom() : this(Environment.TickCount) { }
        public FastRandom(int seed) { Reinitialise(seed); }
        public FastRandom(FastRandom other)
        {
            x = other.x; y = other.y; z = other.z; w = other.w;
            bitBuffer = other.bitBuffer; bitMask = other.bitMask;
        }

        public void Reinitialise(int seed)
        {
            x = (uint)seed; y = Y0; z = Z0; w = W0;
            bitBuffer = 0; bitMask = 0;
        }

        uint Step()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = w ^ (w >> 19) ^ (t ^ (t >> 8));
        }

        // [0, int.MaxValue)
        public int Next()
        {
            uint r = Step() & 0x7FFFFFFF;
            return r == 0x7FFFFFFF ? Next() : (int)r;
        }

        public int Next(int upperBound)
        {
            if (upperBound < 0) throw new ArgumentOutOfRangeException("upperBound");
            return (int)(IntToUnit * (int)(Step() & 0x7FFFFFFF) * upperBound);
        }

        public int Next(int lowerBound, int upperBound)
        {
            if (lowerBound > upperBound) throw new ArgumentOutOfRangeException("upperBound");
            int range = upperBound - lowerBound;
            if (range < 0) return lowerBound + (int)(UIntToUnit * Step() * ((double)upperBound - lowerBound));
            return lowerBound + (int)(IntToUnit * (int)(Step() & 0x7FFFFFFF) * range);
        }

        public double NextDouble() { return IntToUnit * (int)(Step() & 0x7FFFFFFF); }

        public void NextBytes(byte[] buffer)
        {
            int i = 0;
            while (i < buffer.Length)
            {
                uint r = Step();
                for (int b = 0; b < 4 && i < buffer.Length; b++, i++) buffer[i] = (byte)(r >> (b * 8));
            }
        }

        public uint NextUInt() { return Step(); }

        // [0, int.MaxValue]
        public int NextInt() { return (int)(Step() & 0x7FFFFFFF); }

        public bool NextBool()
        {
            if (bitMask == 0)
            {
                bitBuffer = Step();
                bitMask = 0x80000000;
            }
            bool r = (bitBuffer & bitMask) != 0;
            bitMask >>= 1;
            return r;
        }
    }
}
