/*
 * Applies the chosen filter mode to the font's texture when the component starts, including in the
 * editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceFontTextureToFilterMode : MonoBehaviour {
    public Font Font;
    public FilterMode FilterMode;

    void Start () {
        if (Font != null) Font.material.mainTexture.filterMode = FilterMode;
    }
}
