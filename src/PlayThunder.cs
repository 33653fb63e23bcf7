/*
 * While enabled, listens to LevelGroans.effectFromSound. If the clip is in thunderClips and
 * generation is idle, it saves the ambient colours and starts a flash coroutine. The delay and
 * brightness scale with clip volume. The coroutine blacks out ground and equator light, flickers
 * sky and directional light over six steps, then restores the saved colours and zeroes the light.
 */
using UnityEngine;
using System.Collections;

public class PlayThunder : MonoBehaviour
{
    public float setFlashIntensity = 0f;
    private float flashIntensity = 0f;

    private float realEffectDelay = 0f;

    public AudioClip[] thunderClips;

    private Color SkyColor;
    private Color EquatorColor;
    private Color GroundColor;

    public float effectDelay = 1f;
    public float smallDelay;

    public Light Directional;
    public float DirectionalIntensityMultiplier = 8;

    void OnEnable()
    {
        // Unsubscribing in OnDisable stops a disabled or destroyed object from receiving the
        // static event.
        LevelGroans.effectFromSound += LevelGroans_effectFromSound;
    }

    void OnDisable()
    {
        LevelGroans.effectFromSound -= LevelGroans_effectFromSound;
    }

    private void LevelGroans_effectFromSound(AudioSource clip)
    {
        var thunder = false;

        if (LevelGenManager.TheLevelGenManager.isGenerating)
            return;

        if(Directional == null)
        {
            GameObject G = new GameObject();
            G.transform.rotation = Quaternion.LookRotation(Vector3.down);
            Directional = G.AddComponent<Light>();
            Directional.type = LightType.Directional;
            Directional.color = Color.white;
            Directional.intensity = 0;
            Directional.shadows = LightShadows.Hard;
        }

        for (int i = 0; i < thunderClips.Length; i++)
        {
            if (clip.clip == thunderClips[i])
                thunder = true;
        }
        if (thunder)
        {
            // Volume 0.5 with effectDelay 1 and setFlashIntensity 2 waits 0.5 seconds and caps sky
            // brightness at 1. The coroutine reads these fields after its delay.
            realEffectDelay = clip.volume * effectDelay;
            flashIntensity = clip.volume * setFlashIntensity;
            EquatorColor = RenderSettings.ambientEquatorColor;
            SkyColor = RenderSettings.ambientSkyColor;
            GroundColor = RenderSettings.ambientGroundColor;
            // Started by name, so the method must stay named LightningFlashing.
            StartCoroutine("LightningFlashing");
        }
    }

    IEnumerator LightningFlashing()
    {
        // WaitForSeconds uses scaled time, so Time.timeScale stretches every pause in the flash.
        yield return new WaitForSeconds(realEffectDelay);

        RenderSettings.ambientGroundColor = Color.black;
        RenderSettings.ambientEquatorColor = Color.black;
        // Sky is white times a random fraction of flashIntensity. Equator copies it so both
        // flicker together, and ground stays black until the restore.
        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        // Intensity is 70–100% of DirectionalIntensityMultiplier, which is 5.6 to 8 with the
        // default of 8.
        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        // Each gap is smallDelay jittered by ±5%.
        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        RenderSettings.ambientSkyColor = Color.white * (Random.value * flashIntensity);
        RenderSettings.ambientEquatorColor = RenderSettings.ambientSkyColor;

        Directional.intensity = DirectionalIntensityMultiplier * Random.Range(.7f, 1f);

        yield return new WaitForSeconds(smallDelay * Random.Range(.95f, 1.05f));

        // Restores the colours captured when the event arrived, and zeroes the light.
        RenderSettings.ambientGroundColor = GroundColor;
        RenderSettings.ambientEquatorColor = EquatorColor;
        RenderSettings.ambientSkyColor = SkyColor;
        Directional.intensity = 0;
    }
}
