/*
 * An editor tool: ticking Find makes the next Update, which also runs in edit mode, scan the scene
 * once and reset the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FindGorePits : MonoBehaviour {

	public bool Find;
	public string Texture = "Complex_Ground_Gore";
	
	// Update is called once per frame
	void Update ()
	{
		if (Find)
		{
			Find = false;
			FindGorePit();
		}
	}

	void FindGorePit ()
	{
		// Any MeshRenderer whose shared material's main texture name contains Texture gets a
		// vp_SurfaceIdentifier with SurfaceID 5, unless it already has one. Renderers without a
		// material or texture are skipped, and every match logs "added", even when nothing was
		// added.
		MeshRenderer[] Renderers = Object.FindObjectsOfType<MeshRenderer>();
		for (int i = 0; i < Renderers.Length; i++)
		{
			if (Renderers[i] == null) continue;
			if (Renderers[i].sharedMaterial == null) continue;
			if (Renderers[i].sharedMaterial.mainTexture == null) continue;
			if (Renderers[i].sharedMaterial.mainTexture.name.Contains(Texture))
			{

				if (Renderers[i].gameObject.GetComponent<vp_SurfaceIdentifier>() == null)
				{
					Renderers[i].gameObject.AddComponent<vp_SurfaceIdentifier>().SurfaceID = 5;
				}
				Debug.Log("added");
			}
		}
	}
}
