// Stand-in for Mono.Simd (Mono's SIMD vector types): Vector4f, Vector4i, Vector16b with lane-wise maths.
using System;

namespace Mono.Simd
{
    /// <summary>
    /// Every operator here is plain C# run one lane at a time on fields, unlike Mono.Simd, whose
    /// types the Mono runtime can map onto SIMD registers and instructions, so nothing here is
    /// accelerated.
    /// </summary>
    public struct Vector4f
    {
        public float X, Y, Z, W;
        public Vector4f(float f) { X = Y = Z = W = f; }
        public Vector4f(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4f operator +(Vector4f a, Vector4f b) { return new Vector4f(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4f operator -(Vector4f a, Vector4f b) { return new Vector4f(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4f operator *(Vector4f a, Vector4f b) { return new Vector4f(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
        public static Vector4f operator /(Vector4f a, Vector4f b) { return new Vector4f(a.X / b.X, a.Y / b.Y, a.Z / b.Z, a.W / b.W); }
        static float Or(float a, float b) { return BitConverter.Int32BitsToSingle(BitConverter.SingleToInt32Bits(a) | BitConverter.SingleToInt32Bits(b)); }
        static float And(float a, float b) { return BitConverter.Int32BitsToSingle(BitConverter.SingleToInt32Bits(a) & BitConverter.SingleToInt32Bits(b)); }
        public static Vector4f operator |(Vector4f a, Vector4f b) { return new Vector4f(Or(a.X, b.X), Or(a.Y, b.Y), Or(a.Z, b.Z), Or(a.W, b.W)); }
        public static Vector4f operator &(Vector4f a, Vector4f b) { return new Vector4f(And(a.X, b.X), And(a.Y, b.Y), And(a.Z, b.Z), And(a.W, b.W)); }
        public static explicit operator Vector16b(Vector4f v)
        {
            var r = new Vector16b();
            r.Set(0, BitConverter.SingleToInt32Bits(v.X)); r.Set(4, BitConverter.SingleToInt32Bits(v.Y));
            r.Set(8, BitConverter.SingleToInt32Bits(v.Z)); r.Set(12, BitConverter.SingleToInt32Bits(v.W));
            return r;
        }
        public override string ToString() { return "<" + X + ", " + Y + ", " + Z + ", " + W + ">"; }
    }

    public struct Vector4i
    {
        public int X, Y, Z, W;
        public Vector4i(int i) { X = Y = Z = W = i; }
        public Vector4i(int x, int y, int z, int w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4i operator +(Vector4i a, Vector4i b) { return new Vector4i(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4i operator -(Vector4i a, Vector4i b) { return new Vector4i(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4i operator *(Vector4i a, Vector4i b) { return new Vector4i(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
        public static Vector4i operator |(Vector4i a, Vector4i b) { return new Vector4i(a.X | b.X, a.Y | b.Y, a.Z | b.Z, a.W | b.W); }
        public static Vector4i operator &(Vector4i a, Vector4i b) { return new Vector4i(a.X & b.X, a.Y & b.Y, a.Z & b.Z, a.W & b.W); }
        public static explicit operator Vector16b(Vector4i v)
        {
            var r = new Vector16b();
            r.Set(0, v.X); r.Set(4, v.Y); r.Set(8, v.Z); r.Set(12, v.W);
            return r;
        }
        public override string ToString() { return "<" + X + ", " + Y + ", " + Z + ", " + W + ">"; }
    }

    // 16 bytes, lane 0 is the lowest byte of the first 32-bit lane (little-endian, as on x86).
    public struct Vector16b
    {
        ulong lo, hi;
        internal void Set(int offset, int bits)
        {
            ulong v = (uint)bits;
            if (offset < 8) lo |= v << (offset * 8); else hi |= v << ((offset - 8) * 8);
        }
        public byte this[int index]
        {
            get { return (byte)(index < 8 ? lo >> (index * 8) : hi >> ((index - 8) * 8)); }
        }
        public int ExtractByteMask()
        {
            int mask = 0;
            for (int i = 0; i < 16; i++) if ((this[i] & 0x80) != 0) mask |= 1 << i;
            return mask;
        }
    }
}
