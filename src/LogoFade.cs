/*
 * Starts a GUITexture fully transparent, and on each Trigger call fades it in, holds it at full
 * opacity, then fades it out.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUITexture))]
public class LogoFade : MonoBehaviour
{
    public float FadeTimeIn;
    public float PauseFull;
    public float FadeTimeOut;

    private GUITexture myGui;

    void Start()
    {
        myGui = GetComponent<GUITexture>();
        myGui.color = new Color(myGui.color.r, myGui.color.g, myGui.color.b, 0);
    }

    public void Trigger()
    {
        // Each call starts another coroutine, so overlapping calls all keep writing the alpha.
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        // Fade In
        for (float i = 0; i < FadeTimeIn; i += Time.deltaTime)
        {
            // Alpha rises with elapsed time: with a FadeTimeIn of 2, one second in gives 0.5.
            myGui.color = new Color(myGui.color.r, myGui.color.g, myGui.color.b, i / FadeTimeIn);
            
            yield return new WaitForEndOfFrame();
        }

        // Sit
        for (float i = 0; i < PauseFull; i += Time.deltaTime)
        {
            yield return new WaitForEndOfFrame();
        }

        // Fade Out
        for (float i = 0; i < FadeTimeOut; i += Time.deltaTime)
        {
            myGui.color = new Color(myGui.color.r, myGui.color.g, myGui.color.b, 1-i / FadeTimeOut);

            yield return new WaitForEndOfFrame();
        }

        // The loops stop short of their end values, so alpha is set to zero explicitly after the
        // fade-out.
        myGui.color = new Color(myGui.color.r, myGui.color.g, myGui.color.b, 0);
    }


    void Update()
    {
    }
}
