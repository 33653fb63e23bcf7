/*
 * Renders the camera image through a material into a small point-filtered temporary texture, then
 * copies that texture to the destination, giving a pixelated low-resolution picture. When no
 * material is assigned, the Material getter logs an error and the frame is passed through
 * unchanged. On platforms without image effect support, the component disables itself in Start.
 */
using UnityEngine;

namespace RenlaDex
{
    [AddComponentMenu("Image Effects/RenlaDex/GBCamera")]
    [RequireComponent(typeof (Camera))]
    [ExecuteInEditMode]
    public class GBCamera : MonoBehaviour
    {

        public Material material;
		public int horizontalResolution = 160;
		public int verticalResolution = 144;

        private Material Material
        {
            get
            {
                if (material == null)
                {
                    Debug.LogError("Material missing from GBCamera component");
                }
                return material;
            }
        }

		void Start()
		{	
			if (!SystemInfo.supportsImageEffects)
			{			
				enabled = false;
				return;
			}
		}

        // Called by camera to apply image effect
        public void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
			// Clamping every frame keeps inspector edits between 1 and 2048 pixels, so
			// GetTemporary never receives a zero or negative size.
			horizontalResolution = Mathf.Clamp (horizontalResolution, 1, 2048);
			verticalResolution = Mathf.Clamp (verticalResolution, 1, 2048);

			if (Material)
			{
				RenderTexture renderTexture = RenderTexture.GetTemporary(horizontalResolution, verticalResolution);
				// Point filtering keeps each low-resolution texel a hard-edged block when the
				// second blit stretches it to the destination size.
				renderTexture.filterMode = FilterMode.Point;

				Graphics.Blit(src, renderTexture, Material);
				Graphics.Blit(renderTexture, dest);

				RenderTexture.ReleaseTemporary(renderTexture);
			}
			else
			{
				Graphics.Blit (src, dest);
			}
        }
    }
}
