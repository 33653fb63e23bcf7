// Stand-in for UnityEngine.Screen, Cursor and Resolution (Unity engine): a fixed 1920x1080 window that keeps its settings.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static Resolution s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get { return s_Current.width; } }
        public static int height { get { return s_Current.height; } }
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get { return s_Current; } }
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three modes, unlike Unity, which lists the display's supported
                // resolutions.
                return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            }
        }
        public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full, 0); }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate)
        {
            s_Current = new Resolution { width = w, height = h, refreshRate = preferredRefreshRate == 0 ? 60 : preferredRefreshRate };
            fullScreen = full;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
