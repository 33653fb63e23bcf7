/*
 * Sets which part of a shared sign texture each sign renderer shows; the light-state methods are
 * empty, so signs ignore power changes and breaking.
 */
using UnityEngine;

public class CaveSign : MonoBehaviour, IBreakableLight {

    public Renderer[] Signs;
    public enum signType{Train, Generator};



    public void SetSign(int signIndex, signType type, bool forward)
    {
        var textureXScale = 0.5f;
        var textureXOffset = 0f;
        float textureYScale = 0.5f;
        float textureYOffset = 0f;
        // A backward sign gets a negative first scale, which mirrors it, plus a 0.445 offset; each
        // Vector2 below takes the Y-named value as its x.
        if (!forward)
        {
            textureYScale = -0.5f;
            textureYOffset = 0.445f;

        }
        if (type == signType.Train)
        {
            textureXOffset = 0.5f;
        }
        else
        {
            textureXOffset = 0.25f;//if the sign is generators, 
        }
        // A Train sign facing forward gets _MainTex offset (0, 0.5) and scale (0.5, 0.5), and the
        // same for _Illum, since neither Generator case below applies.
        Signs[signIndex].material.SetTextureOffset("_MainTex", new Vector2(textureYOffset, textureXOffset));
        Signs[signIndex].material.SetTextureScale("_MainTex", new Vector2(textureYScale, textureXScale));

        // Generator signs override only the _Illum values, so their emission reads a region
        // different from their main texture: offset (0.945, 0.5) backward, (-0.5, 0.5) forward.
        if(type == signType.Generator && !forward)
        {

            textureYOffset = 0.945f;//if the sign is generators, 
            textureXOffset = 0.5f;//if the sign is generators, 
            textureYScale = -0.5f;
            textureXScale = 0.5f;
        }
        if(type == signType.Generator && forward)
        {
            textureYOffset = -0.5f;
            textureXOffset = 0.5f;
            textureYScale = 0.5f;
            textureXScale = 0.5f;
        }
        Signs[signIndex].material.SetTextureOffset("_Illum", new Vector2(textureYOffset, textureXOffset));
        Signs[signIndex].material.SetTextureScale("_Illum", new Vector2(textureYScale, textureXScale));

    }

    public void SetOff()
    {
    }

    public void SetOn() {
    }

    public void SetFlicker() {
    }

    public void Break() {
    }
}
