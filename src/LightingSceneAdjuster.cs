/*
 * Switches global lighting between named presets and keeps a low-performance look enforced.
 * StartSwitch runs SwitchToSettings, which blends ambient intensity, ambient colors and fog from
 * the current RenderSettings to a preset over a given time. It then swaps the skybox, optionally
 * spawns the preset's directional light, and hands it to every SECTR_Sector as shadow caster.
 * lastSceneRenderSettings records the preset being or last applied, so ResetToNormalSettings can
 * reapply it instantly. When LevelGenManager.lowPerf is set, both the blend and Update force
 * linear fog at 40–50 units and lift ambient colors toward grayscale 0.5.
 */
using UnityEngine;
using System.Collections;

public class LightingSceneAdjuster : MonoBehaviour
{
    /// <summary>
    /// Serializable, so each preset is edited in the inspector. FogFades true blends fog every
    /// frame; false leaves fog untouched until the blend ends, where it jumps to the target.
    /// </summary>
    [System.Serializable]
    public class SceneRenderSettings
    {
        public float AmbientIntensity;
        public Color AmbientSkyColor;
        public Color AmbientEquatorColor;
        public Color AmbientGroundColor;
        public Material Skybox;
        public bool Fog;
        public FogMode FogMode;
        public Color FogColor;
        public float FogDensity;
        public float FogStartDistance;
        public float FogEndDistance;
        public GameObject DirectionalLight;

        public UnityEngine.Rendering.AmbientMode AmbientSource = UnityEngine.Rendering.AmbientMode.Trilight;
        public bool FogFades = true;
    }

    public static LightingSceneAdjuster TheLightingSceneAdjuster;

    public Light CurrentDirectional;

    public SceneRenderSettings IcarusRenderSettings;
    public SceneRenderSettings CanyonRenderSettings;
    public SceneRenderSettings CanyonCaveRenderSettings;
    public SceneRenderSettings CanyonRainingRenderSettings;
    public SceneRenderSettings CaveRenderSettings;
    public SceneRenderSettings ComplexRenderSettings;
    public SceneRenderSettings SavingPeteRenderSettings;
    public SceneRenderSettings ComplexFireSettings;
    public SceneRenderSettings BossFightSettings;
    public SceneRenderSettings Hub;

    protected SceneRenderSettings lastSceneRenderSettings;
    protected SceneRenderSettings LastSettings;
    public void Start()
    {
        // The static reference is only set here, so it is null for callers that run before this
        // Start.
        TheLightingSceneAdjuster = this;
    }

    /// <summary>
    /// Nothing here stops an earlier switch still running; both coroutines then write
    /// RenderSettings each frame.
    /// </summary>
    public void StartSwitch(SceneRenderSettings settings, float length)
    {
        StartCoroutine(SwitchToSettings(settings, length));
    }

    protected float minLumTimer;
    void Update()
    {
        // Runs every frame while lowPerf is set, reapplying values that a switch may have changed.
        if (LevelGenManager.lowPerf)
        {
            if (RenderSettings.fogMode != FogMode.Linear)
            {
                RenderSettings.fogMode = FogMode.Linear;
            }
            // Fog is turned off only while ThePizzaMan exists; otherwise its on/off state is left
            // alone.
            if (PizzaManController.ThePizzaMan != null)
            {
                RenderSettings.fog = false;
            }
            if(RenderSettings.haloStrength != 0)
            {
                RenderSettings.haloStrength = 0F;
            }
            // Each call takes one 0.01 step per channel per frame. A black color reaches grayscale
            // 0.5 after 50 frames, under a second at 60 fps.
            RenderSettings.ambientSkyColor = ReachMinLuminanceStepped(RenderSettings.ambientSkyColor, .5F);
            RenderSettings.ambientEquatorColor = ReachMinLuminanceStepped(RenderSettings.ambientEquatorColor, .5F);
            RenderSettings.ambientGroundColor = ReachMinLuminanceStepped(RenderSettings.ambientGroundColor, .5F);
            if (RenderSettings.fogStartDistance != 40)
            {
                RenderSettings.fogStartDistance = 40;
            }
            if (RenderSettings.fogEndDistance != 50)
            {
                RenderSettings.fogEndDistance = 50;
            }

        }
    }

    public void ResetToNormalSettings()
    {
        if (lastSceneRenderSettings != null)
        {
            // The old light is destroyed first because the reapply below spawns a fresh copy from
            // the preset's light prefab.
            if (lastSceneRenderSettings.DirectionalLight != null)
            {
                RemoveCurrentDirectional();
            }
            // A length of 0 skips the blend loop, so the targets land after a single end-of-frame
            // wait.
            StartCoroutine(SwitchToSettings(lastSceneRenderSettings, 0));
        }
        else
        {
            // No preset has been applied yet, so only fog is reset.
            RenderSettings.fog = false;
        }
    }

    protected IEnumerator SwitchToSettings(SceneRenderSettings Settings, float time)
    {
        // This field-by-field copy records the target for the duration of the blend, and the last
        // line replaces it with the preset itself. It is taken before the lowPerf change below, so
        // it keeps the un-brightened colors.
        lastSceneRenderSettings = new SceneRenderSettings();
        lastSceneRenderSettings.AmbientEquatorColor = Settings.AmbientEquatorColor;
        lastSceneRenderSettings.AmbientGroundColor = Settings.AmbientGroundColor;
        lastSceneRenderSettings.AmbientIntensity = Settings.AmbientIntensity;
        lastSceneRenderSettings.AmbientSkyColor = Settings.AmbientSkyColor;
        lastSceneRenderSettings.AmbientSource = Settings.AmbientSource;
        lastSceneRenderSettings.DirectionalLight = Settings.DirectionalLight;
        lastSceneRenderSettings.Fog = Settings.Fog;
        lastSceneRenderSettings.FogColor = Settings.FogColor;
        lastSceneRenderSettings.FogDensity = Settings.FogDensity;
        lastSceneRenderSettings.FogEndDistance = Settings.FogEndDistance;
        lastSceneRenderSettings.FogFades = Settings.FogFades;
        lastSceneRenderSettings.FogMode = Settings.FogMode;
        lastSceneRenderSettings.FogStartDistance = Settings.FogStartDistance;
        lastSceneRenderSettings.Skybox = Settings.Skybox;


        if (LevelGenManager.lowPerf)
        {
            // Settings refers to the caller's preset object, so these raised colors are written
            // into it and persist for later switches to it. ReachMinLuminance reaches the target
            // within one call.
            Settings.AmbientEquatorColor = ReachMinLuminance(Settings.AmbientEquatorColor, .5F);
            Settings.AmbientGroundColor = ReachMinLuminance(Settings.AmbientGroundColor, .5F);
            Settings.AmbientSkyColor = ReachMinLuminance(Settings.AmbientSkyColor, .5F);
        }
        

        float timeSpent = 0;
        // Start values are sampled after this wait, so changes made earlier in the same frame are
        // included.
        yield return new WaitForEndOfFrame();

        float StartAmbientIntensity = RenderSettings.ambientIntensity;
        Color StartSkyColor = RenderSettings.ambientSkyColor;
        Color StartEquatorColor = RenderSettings.ambientEquatorColor;
        Color StartGroundColor = RenderSettings.ambientGroundColor;

        Color StartFogColor = RenderSettings.fogColor;
        float StartFogDensity = RenderSettings.fogDensity;
        float StartFogStartDistance = RenderSettings.fogStartDistance;
        float StartFogEndDistance = RenderSettings.fogEndDistance;

        // In low-performance mode fog is always on and linear, and a fogless preset gets black fog
        // instead. This block repeats after each blend step and at the end because the fog
        // assignments there overwrite it.
        if (LevelGenManager.lowPerf)
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            if (!Settings.Fog)
            {
                RenderSettings.fogColor = Color.black;
            }
            else
            {
                RenderSettings.fogStartDistance = 40;
                RenderSettings.fogEndDistance = 50;
            }
        }

        RenderSettings.ambientMode = Settings.AmbientSource;
        // Found among the player's children; when absent, the image-effect toggling is skipped.
        UnityStandardAssets.ImageEffects.GlobalFog globalFog = StrafeMan_Controller.playerComponent.GetComponentInChildren<UnityStandardAssets.ImageEffects.GlobalFog>();

        while (timeSpent < time)
        {
            timeSpent += Time.deltaTime;

            // For example, a 2 s switch after 0.5 s gives 0.25. The final step can exceed 1, which
            // Lerp clamps.
            float Progress = timeSpent / time;

            RenderSettings.ambientIntensity = Mathf.Lerp(StartAmbientIntensity, Settings.AmbientIntensity, Progress);
            RenderSettings.ambientSkyColor = Color.Lerp(StartSkyColor, Settings.AmbientSkyColor, Progress);
            RenderSettings.ambientEquatorColor = Color.Lerp(StartEquatorColor, Settings.AmbientEquatorColor, Progress);
            RenderSettings.ambientGroundColor = Color.Lerp(StartGroundColor, Settings.AmbientGroundColor, Progress);

            if (globalFog != null)
            {
                if (Settings.Fog)
                {
                    globalFog.enabled = true;
                }
                else
                {
                    globalFog.enabled = false;
                }
            }

            // lowPerf overrides the preset and keeps the image-effect fog enabled.
            if (LevelGenManager.lowPerf && globalFog != null)
            {
                globalFog.enabled = true;
            }

            if (Settings.FogFades)
            {
                RenderSettings.fog = Settings.Fog;
                RenderSettings.fogMode = Settings.FogMode;
                RenderSettings.fogColor = Color.Lerp(StartFogColor, Settings.FogColor, Progress);
                RenderSettings.fogDensity = Mathf.Lerp(StartFogDensity, Settings.FogDensity, Progress);
                RenderSettings.fogStartDistance = Mathf.Lerp(StartFogStartDistance, Settings.FogStartDistance, Progress);
                RenderSettings.fogEndDistance = Mathf.Lerp(StartFogEndDistance, Settings.FogEndDistance, Progress);
            }

            if (LevelGenManager.lowPerf)
            {
                RenderSettings.fog = true;
                RenderSettings.fogMode = FogMode.Linear;
                if (!Settings.Fog)
                {
                    RenderSettings.fogColor = Color.black;
                }
                else
                {
                    RenderSettings.fogStartDistance = 40;
                    RenderSettings.fogEndDistance = 50;
                }
            }
            yield return new WaitForEndOfFrame();
        }
        if (globalFog != null)
        {
            if (Settings.Fog)
            {
                globalFog.enabled = true;
            }
            else
            {
                globalFog.enabled = false;
            }
        }
        if (LevelGenManager.lowPerf && globalFog != null)
        {
            globalFog.enabled = true;
        }

            // A t of 1 yields the exact targets, so fog lands here even when FogFades is false or
            // time was 0.
            RenderSettings.fog = Settings.Fog;
        RenderSettings.fogMode = Settings.FogMode;
        RenderSettings.fogColor = Color.Lerp(StartFogColor, Settings.FogColor, 1);
        RenderSettings.fogDensity = Mathf.Lerp(StartFogDensity, Settings.FogDensity, 1);
        RenderSettings.fogStartDistance = Mathf.Lerp(StartFogStartDistance, Settings.FogStartDistance, 1);
        RenderSettings.fogEndDistance = Mathf.Lerp(StartFogEndDistance, Settings.FogEndDistance, 1);
        RenderSettings.ambientIntensity = Mathf.Lerp(StartAmbientIntensity, Settings.AmbientIntensity, 1);
        RenderSettings.ambientSkyColor = Color.Lerp(StartSkyColor, Settings.AmbientSkyColor, 1);
        RenderSettings.ambientEquatorColor = Color.Lerp(StartEquatorColor, Settings.AmbientEquatorColor, 1);
        RenderSettings.ambientGroundColor = Color.Lerp(StartGroundColor, Settings.AmbientGroundColor, 1);

        if (LevelGenManager.lowPerf)
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            if (!Settings.Fog)
            {
                RenderSettings.fogColor = Color.black;
            }
            else
            {
                RenderSettings.fogStartDistance = 40;
                RenderSettings.fogEndDistance = 50;
            }
        }

        // The skybox is not blended; it swaps once at the end.
        RenderSettings.skybox = Settings.Skybox;

        // Compared by reference against the copy made at the top, which is a different object
        // unless another switch has meanwhile stored this same preset. Any earlier light is
        // removed only through RemoveCurrentDirectional.
        if (Settings.DirectionalLight != null && Settings != lastSceneRenderSettings)
        {
            CurrentDirectional = (Instantiate(Settings.DirectionalLight) as GameObject).GetComponent<Light>();
        }

        // Runs even when no light was spawned, assigning any earlier light to every sector found.
        if (CurrentDirectional != null)
        {
            SECTR_Sector[] foundSectrs = FindObjectsOfType<SECTR_Sector>();

            for (int i = 0; i < foundSectrs.Length; i++)
            {
                foundSectrs[i].DirShadowCaster = CurrentDirectional;
            }
        }


        lastSceneRenderSettings = Settings;
    }


    public void RemoveCurrentDirectional()
    {
        if (CurrentDirectional != null)
        {
            // The field is not cleared, but Unity's null check reports a destroyed object as null
            // afterwards.
            Destroy(CurrentDirectional.gameObject);
        }
    }

    public Color ReachMinLuminance(Color In, float Luminance)
    {
        // The target is clamped to 0.02–0.98. Each pass adds 0.01 to red, green and blue, leaving
        // alpha, until grayscale reaches the target; for example, (0.2, 0.2, 0.2) toward 0.5 takes
        // about 30 passes.
        Luminance = Mathf.Clamp(Luminance, 0.02F, .98F);
        while (In.grayscale < Luminance)
        {
            for (int i = 0; i < 3; ++i)
            {
                In[i] += .01F;
            }
        }
        return In;
    }
    public Color ReachMinLuminanceStepped(Color In, float Luminance)
    {
        // Same rule as ReachMinLuminance but with at most one 0.01 step per call, so Update
        // approaches the target gradually across frames.
        Luminance = Mathf.Clamp(Luminance, 0.02F, .98F);
        if (In.grayscale < Luminance)
        {
            for (int i = 0; i < 3; ++i)
            {
                In[i] += .01F;
            }
        }
        return In;
    }
}
