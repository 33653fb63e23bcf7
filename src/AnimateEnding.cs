/*
 * Cycles a light and a shared material through random hues, and the light through random
 * intensities, using two endless coroutines. Each tween lasts exactly as long as the wait before
 * the next one, so the tweens run back to back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AnimateEnding : MonoBehaviour {

    public Light myLight;
    public Renderer myRenderer;
    protected Material mat;
    public float maxRandomTime = 5;
    public float minRandomTime = 1;
    public float sat = 1;
    public float brightness = 1;

    public float minIntensity = 2;
    public float maxIntensity = 5;
    public float minIntTime = 0.1f;
    public float maxIntTime = 0.2f;

    void Start()
    {
        // sharedMaterial is the asset used by every renderer that references it, so the color
        // tween changes all of those renderers at once.
        mat = myRenderer.sharedMaterial;
        StartCoroutine(AdjustColors());
        StartCoroutine(LerpBrightness());
    }

    private IEnumerator LerpBrightness()
    {
        while (true)
        {
            float time = UnityEngine.Random.Range(minIntTime, maxIntTime);
            myLight.DOIntensity(UnityEngine.Random.Range(minIntensity, maxIntensity), time);
            yield return new WaitForSeconds(time);
        }
    }

    private IEnumerator AdjustColors()
    {
        while(true)
        {
            float randomTime = UnityEngine.Random.Range(minRandomTime, maxRandomTime);
            Color TargetColor = Color.HSVToRGB(UnityEngine.Random.value, sat, brightness);
            mat.DOColor(TargetColor, randomTime);
            myLight.DOColor(TargetColor, randomTime);
            yield return new WaitForSeconds(randomTime);
        }
    }
}
