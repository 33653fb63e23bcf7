// Stand-in for UnityEngine.Rendering (Unity engine): the enums and a CommandBuffer that records nothing.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum CameraEvent { BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer, BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects, AfterEverything }

    /// <summary>
    /// Every command is dropped and sizeInBytes stays 0, unlike Unity, where a buffer keeps its
    /// commands until cleared.
    /// </summary>
    public class CommandBuffer
    {
        public string name { get; set; } = "";
        public int sizeInBytes { get { return 0; } }
        public void Clear() { }
        public void Release() { }
        public void SetGlobalVector(int nameID, Vector4 value) { }
        public void SetGlobalVector(string name, Vector4 value) { }
        public void SetGlobalColor(int nameID, Color value) { }
        public void SetGlobalColor(string name, Color value) { }
        public void SetGlobalFloat(int nameID, float value) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1) { }
    }
}
