// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effect components that keep their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
	}

	public class ColorCorrectionCurves : PostEffectsBase
	{
		// The project's copy shares one brightness offset between all instances, applied by UpdateParameters.
		public static float brightness;

		public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		public float saturation = 1f;

		// The colour ramps the effect would upload: each channel's curve sampled at 256 points, plus the brightness offset.
		public float[] rgbRamp { get; private set; }

		public void UpdateParameters()
		{
			if (rgbRamp == null) rgbRamp = new float[256 * 3];
			for (int i = 0; i < 256; i++)
			{
				float t = i / 255f;
				rgbRamp[i] = Mathf.Clamp01(redChannel.Evaluate(t) + brightness);
				rgbRamp[256 + i] = Mathf.Clamp01(greenChannel.Evaluate(t) + brightness);
				rgbRamp[512 + i] = Mathf.Clamp01(blueChannel.Evaluate(t) + brightness);
			}
		}

		private void Start() { UpdateParameters(); }
	}

	public class Bloom : PostEffectsBase
	{
		public float bloomIntensity = 0.5f;
	}

	public class GlobalFog : PostEffectsBase
	{
		public bool distanceFog = true;
		public bool excludeFarPixels = true;
		public bool useRadialDistance;
		public bool heightFog = true;
		public float height = 1f;
		public float heightDensity = 2f;
		public float startDistance;
		public Shader fogShader;
	}

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
		public float chromaticAberration = 0.2f;
		public float blur;
		public float blurDistance = 2.5f;
	}

	public class ContrastEnhance : PostEffectsBase
	{
		public float intensity = 0.5f;
	}

	public class BlurOptimized : PostEffectsBase { }
}
