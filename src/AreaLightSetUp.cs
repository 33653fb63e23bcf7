/*
 * Editor-time tool: ticking Perform scans every Renderer in the scene and adds an AreaLightSwitch,
 * given the On and Off materials, for each material slot whose main texture is On's; the number of
 * matches is logged.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[ExecuteInEditMode]

public class AreaLightSetUp : MonoBehaviour {

	public Material On;
	public Material Off;
	public bool Perform;
	// Update is called once per frame
	void Update () {
		if (Perform)
		{
			Perform = false;
			int count = 0;
			var renderers = GameObject.FindObjectsOfType<Renderer>();
			foreach (var r in renderers)
			{
				for(int j =0;j < r.sharedMaterials.Length;j++)
				{
					if (r.sharedMaterials[j] == null)
					{
						continue;
					}
					if (r.sharedMaterials[j].mainTexture == null)
					{
						continue;
					}
					// A renderer with two matching slots gets two switches.
					if (r.sharedMaterials[j].mainTexture == On.mainTexture )
					{
						count ++;
						var a = r.gameObject.AddComponent<AreaLightSwitch>();
						a.On_mat = On;
						a.Off_mat = Off;
					}
				}
			}
			Debug.Log(count);
		}
	}
}
