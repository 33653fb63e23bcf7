// Stand-in for UnityEngine.Light, RenderSettings, QualitySettings, SystemInfo and their enums (Unity engine): values kept, nothing lit.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public sealed class Light : Behaviour
    {
        public Light() { }
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public LightRenderMode renderMode { get; set; }
        public int cullingMask { get; set; } = -1;
        public Texture cookie { get; set; }
    }

    public static class RenderSettings
    {
        static RenderSettings() { Engine.ResetHooks += Defaults; Defaults(); }
        static void Defaults()
        {
            fog = false; fogColor = Color.gray; fogDensity = 0.01f; fogMode = FogMode.ExponentialSquared; fogStartDistance = 0f; fogEndDistance = 300f;
            ambientMode = AmbientMode.Skybox; ambientIntensity = 1f; haloStrength = 0.5f; skybox = null;
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f); ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f); ambientGroundColor = new Color(0.047f, 0.043f, 0.035f);
        }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }
        public static float haloStrength { get; set; }
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;
        /// <summary>
        /// Always these six names, whatever the project defines; Unity returns the quality levels
        /// set up in the project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        /// <summary>
        /// applyExpensiveChanges is ignored and only the index is kept, clamped to 0..5 by the six
        /// names; Unity applies the level's settings and makes expensive changes such as
        /// anti-aliasing only when that flag is true.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int pixelLightCount { get; set; } = 4;
        public static int particleRaycastBudget { get; set; } = 4096;
        public static float lodBias { get; set; } = 1f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always true in this stub; Unity reports whether the graphics hardware it runs on
        /// supports image effects.
        /// </summary>
        public static bool supportsImageEffects { get { return true; } }
    }
}

namespace UnityEngine
{
    // Stand-in for UnityEngine.StaticBatchingUtility (Unity engine): nothing is drawn, so combining does nothing.
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
