/*
 * Runs every rendered camera frame through a material loaded in Start, passing it unscaled time
 * times speedMultiplier so the effect keeps moving at zero timeScale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CRTDistortion : MonoBehaviour
{
    private Material crtDistortionMaterial;
    public float speedMultiplier = 1f;

    void Start()
    {
        crtDistortionMaterial = Resources.Load<Material>("UI/CRTDistortion");
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        crtDistortionMaterial.SetFloat("_UnscaledTime", Time.unscaledTime * speedMultiplier);

        Graphics.Blit(source, destination, crtDistortionMaterial);
    }
}
