// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Cubemap, MovieTexture, Sprite and texture enums (Unity engine): sizes and pixels kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RFloat = 14, RHalf = 15, R8 = 16, DefaultHDR = 9 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        byte[] raw;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width; base.height = height; format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color[])pixels.Clone();
            if (raw != null) t.raw = (byte[])raw.Clone();
            return t;
        }

        int Index(int x, int y)
        {
            if (width <= 0 || height <= 0) return -1;
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            else { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
            return y * width + x;
        }

        public Color GetPixel(int x, int y) { int i = Index(x, y); return i < 0 ? Color.clear : pixels[i]; }
        public void SetPixel(int x, int y, Color color) { int i = Index(x, y); if (i >= 0) pixels[i] = color; }
        /// <summary>
        /// Picks the single pixel at the truncated coordinate with no blending, unlike Unity, which
        /// interpolates the four nearest pixels. For example, u = 0.9 on a 4-pixel-wide texture
        /// reads column 3.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height)
        {
            base.width = width; base.height = height;
            pixels = new Color[Math.Max(0, width * height)];
            return true;
        }
        /// <summary>
        /// Raw bytes are kept apart from the Color pixels, so GetPixel and GetPixels do not see
        /// them, unlike Unity, where loaded raw data become the texture's pixels.
        /// </summary>
        public void LoadRawTextureData(IntPtr data, int size) { raw = new byte[size]; System.Runtime.InteropServices.Marshal.Copy(data, raw, 0, size); }
        public void LoadRawTextureData(byte[] data) { raw = (byte[])data.Clone(); }
        public byte[] GetRawTextureData() { return raw != null ? (byte[])raw.Clone() : new byte[0]; }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        bool created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width; base.height = height; this.depth = depth; this.format = format;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public bool IsCreated() { return created; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            lock (pool)
                for (int i = 0; i < pool.Count; i++)
                {
                    var p = pool[i];
                    if (p != null && p.width == width && p.height == height && p.depth == depthBuffer && p.format == format) { pool.RemoveAt(i); return p; }
                }
            var rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) lock (pool) if (!pool.Contains(temp)) pool.Add(temp); }
    }

    public sealed class Cubemap : Texture { }

    public sealed class MovieTexture : Texture
    {
        bool m_Playing;
        float m_Start, m_Played;
        public AudioClip audioClip { get; set; }   // set on import in Unity; the host sets the sound track of a movie it builds
        public float duration { get { return audioClip != null ? audioClip.length : 0f; } }
        public bool loop { get; set; }
        // Plays for its duration (from its sound track), or on and on when it loops.
        public bool isPlaying { get { return m_Playing && (loop || m_Played + Time.time - m_Start < duration); } }
        public void Play() { if (!isPlaying) { if (!m_Playing && m_Played >= duration) m_Played = 0f; m_Start = Time.time; m_Playing = true; } }
        public void Pause() { if (m_Playing) m_Played += Time.time - m_Start; m_Playing = false; }
        public void Stop() { m_Playing = false; m_Played = 0f; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // pivot is given normalized; Sprite.pivot is in pixels, as Unity's.
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }
}
