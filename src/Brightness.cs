/*
 * Post-process effect that blits the camera image through shaderDerp with _Brightness set from
 * SettingsController each frame, and disables itself when image effects or the shader are
 * unsupported.
 */
using UnityEngine;

public class Brightness : MonoBehaviour {
	
	// Use this for initialization

    public Shader shaderDerp;
    Material m_Material;
	void Start () {
	
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
		if (!shaderDerp || !shaderDerp.isSupported)
			enabled = false;
	}

    Material material
    {
        get
        {
            // Created on first use, hidden and not saved; OnDisable destroys it, and the next
            // render makes a new one.
            if (m_Material == null)
            {
                m_Material = new Material(shaderDerp);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }
	
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
        material.SetFloat("_Brightness", SettingsController.brightness);
		Graphics.Blit (source, destination, material);
	}
}
