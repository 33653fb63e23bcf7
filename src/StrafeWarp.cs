using UnityEngine;

/// <summary>
/// Draws through a fixed low-resolution point-filtered texture (192x108 by default) so the warp
/// shows large pixels.
/// </summary>
public class StrafeWarp : MonoBehaviour
{
    public Material EffectMaterial, TransMat; public int width = 192, height = 108;

    //Called by camera to apply image effect
    public void OnRenderImage(RenderTexture source, RenderTexture dest)
    {
        //create a temporary texture
        RenderTexture tmp = RenderTexture.GetTemporary(width, height);
        tmp.filterMode = FilterMode.Point;

        Graphics.Blit(tmp, tmp, EffectMaterial);

        TransMat.mainTexture = tmp;

        Graphics.Blit(tmp, dest, TransMat);
        RenderTexture.ReleaseTemporary(tmp);
    }
}
