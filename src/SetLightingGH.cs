/*
 * Overrides the scene's global skybox, ambient colors and fog with Inspector-set values, and puts
 * the earlier ones back when disabled. Start launches a coroutine that reapplies the override once
 * per second for ten ticks, so lighting changed by other code in that window is overwritten again.
 * The first tick copies the current RenderSettings into the *Start fields and sets captured.
 * OnDisable restores only if that copy exists.
 */
using System.Collections;
using UnityEngine;

public class SetLightingGH : MonoBehaviour
{
	private void Start()
	{
		base.StartCoroutine(this.SetLighting(10));
	}

	private IEnumerator SetLighting(int seconds)
	{
		int i = 0;
		while (i < seconds)
		{
			// The wait comes before each apply, so nothing changes in the first second and the
			// last apply lands at about ten seconds.
			yield return new WaitForSeconds(1f);
			if (!this.captured)
			{
				this.GH_SkyboxStart = RenderSettings.skybox;
				this.SkyStart = RenderSettings.ambientSkyColor;
				this.EquatorStart = RenderSettings.ambientEquatorColor;
				this.GroundStart = RenderSettings.ambientGroundColor;
				this.FogStart = RenderSettings.fogColor;
				this.modeStart = RenderSettings.fogMode;
				this.DensityStart = RenderSettings.fogDensity;
				this.captured = true;
			}
			RenderSettings.skybox = this.GH_Skybox;
			RenderSettings.ambientSkyColor = this.Sky;
			RenderSettings.ambientEquatorColor = this.Equator;
			RenderSettings.ambientGroundColor = this.Ground;
			RenderSettings.fog = true;
			RenderSettings.fogColor = this.Fog;
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = this.Density;
			int ticksDone = i;
			i = ticksDone + 1;
		}
		yield break;
	}

	private void OnDisable()
	{
		if (!this.captured)
		{
			return;
		}
		RenderSettings.skybox = this.GH_SkyboxStart;
		RenderSettings.ambientSkyColor = this.SkyStart;
		RenderSettings.ambientEquatorColor = this.EquatorStart;
		RenderSettings.ambientGroundColor = this.GroundStart;
		// Fog is switched on here whatever its earlier state, since its on/off flag is not among
		// the captured values.
		RenderSettings.fog = true;
		RenderSettings.fogColor = this.FogStart;
		RenderSettings.fogMode = this.modeStart;
		RenderSettings.fogDensity = this.DensityStart;
	}

	public Material GH_Skybox;

	public Color Sky;

	public Color Equator;

	public Color Ground;

	public Color Fog;

	public float Density;

	protected Material GH_SkyboxStart;

	protected Color SkyStart;

	protected Color EquatorStart;

	protected Color GroundStart;

	protected Color FogStart;

	protected float DensityStart;

	protected FogMode modeStart;

	private bool captured;
}
