/*
 * An image effect that copies the camera image into a smaller, point-filtered temporary texture
 * and back, which gives a blocky look. Instances without UseIndependant register as static Self
 * and start disabled until PauseAnimator enables them.
 */
using UnityEngine;

public class Pixelize : MonoBehaviour {
	
	public bool UseIndependant = false;
	public bool useSpecificSize = false;
	public static Pixelize Self;
	public Vector2 Resolution = Vector2.one * 100;

	[Range(1, 40)]
    public float resolution = 8;

	void Start()
	{
		if(!UseIndependant) {
			Self = this;
			enabled = false;
		}
	}

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
		// With no lowerRes override (x == -1) and a divisor of 1, the effect would change nothing,
		// so it switches itself off.
		if(!UseIndependant && StrafeMan_Controller.playerComponent.lowerRes.x == -1 && resolution == 1) {
			enabled = false;
			return;
		}
		// The divisor is clamped to 1..40 and truncated. A 1920x1080 source at resolution 8 gives
		// a 240x135 buffer.
		int KeyWidth = source.width / (int)Mathf.Clamp(resolution, 1, 40);
		int KeyHeight = source.height / (int)Mathf.Clamp(resolution, 1, 40);
		// At divisor 1, the player's lowerRes supplies the buffer size instead.
		if(!UseIndependant && StrafeMan_Controller.playerComponent.lowerRes.x != -1 && resolution == 1) {
			KeyWidth = (int) StrafeMan_Controller.playerComponent.lowerRes.x;
			KeyHeight = (int) StrafeMan_Controller.playerComponent.lowerRes.y;
		}
		if(UseIndependant && useSpecificSize) {
			KeyWidth = (int) Resolution.x;
			KeyHeight = (int) Resolution.y;
		}

        RenderTexture buffer = RenderTexture.GetTemporary(KeyWidth, KeyHeight);
        buffer.filterMode = FilterMode.Point;
        Graphics.Blit(source, buffer);
        Graphics.Blit(buffer, destination);
        RenderTexture.ReleaseTemporary(buffer);
    }
}
