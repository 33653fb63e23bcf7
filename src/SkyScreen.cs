/*
 * On the first Update with UpdatedSky false, adds a point light tinted ScreenEmit to this object
 * and sets "_CubeTex" on the third material of the object tagged "Skybox".
 */
using UnityEngine;

public class SkyScreen : MonoBehaviour {
	public Cubemap newCubemap;
	public Color ScreenEmit;

	public bool UpdatedSky;

	void Update () {
		if (UpdatedSky)
			return;

		// Set first so the work runs once; clearing it again would add another Light.
		UpdatedSky = true;

		Light[] ls = FindObjectsOfType<Light>();

		foreach(Light l in ls)
		{
			if (l.type == LightType.Directional)
				l.enabled = false;
		}

		Light myLight = gameObject.AddComponent<Light>();
		myLight.type = LightType.Point;
		myLight.range = 2f;
		myLight.intensity = 1.4f;
		myLight.color = ScreenEmit;


		foreach(Light l in ls)
		{
			if (l.type == LightType.Directional)
				l.enabled = true;
		}

		MeshRenderer skyBoxRender = GameObject.FindGameObjectWithTag("Skybox").GetComponent<MeshRenderer>();
		// Needs at least three materials; Renderer.materials returns per-renderer instances.
		Material skyBox = skyBoxRender.materials[2];
		skyBox.SetTexture("_CubeTex", newCubemap);


	}
}
