/*
 * Tints the parent's mesh material and each light under the parent from their starting colors
 * toward the final colors, one step per particle hit, so larger footprints need more hits.
 */
using UnityEngine;

public class LiquidColorChanger : RecieveParticleCollisions {

	public Color FinalColor;
	public Color FinalLightColor;
	MeshRenderer Renderer;
	float LerpTime;
	Color OriginalColor;
	public Light[] Lights;
	Color OriginalLightColor;

	protected Material m_material;

	public float SingleXZMeterTickRate = 1f;
	protected float RateByVolume = -1f;

	void Start ()
	{
		Renderer = transform.parent.GetComponent<MeshRenderer>();
		// The color is read from sharedMaterial before Renderer.material creates the per-renderer
		// copy that ParticleHit tints.
		OriginalColor = Renderer.sharedMaterial.color;
		m_material = Renderer.material;
		Lights = transform.parent.GetComponentsInChildren<Light> ();
		if (Lights.Length > 0) 
		{
			OriginalLightColor = Lights [0].color;
		}
		Vector3 size = Renderer.bounds.size;
		// The step is the tick rate divided by the horizontal bounds area. A 2 by 3 footprint with
		// rate 1 gives 1/6, so six hits reach FinalColor, and Color.Lerp clamps any further hits.
		RateByVolume = SingleXZMeterTickRate / (size.x * size.z);
	}
	public override void ParticleHit()
	{
		LerpTime += RateByVolume;
		m_material.color = Color.Lerp(OriginalColor, FinalColor, LerpTime);
		foreach (Light light in Lights) 
		{
			light.color = Color.Lerp (OriginalLightColor, FinalLightColor, LerpTime);
		}
	}
}
