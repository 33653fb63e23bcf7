/*
 * Places a copy of ToSpawn at this object's pose under the same parent. It spawns in Start when no
 * level generator exists, or otherwise on the first Update where the generator is neither
 * generating nor unloading. The spawned flag limits this to one copy per component. In the editor,
 * ticking refresh renames the object after ToSpawn (plus "-" and AddedName when set) and caches
 * the prefab's meshes, which OnDrawGizmos draws as green wireframes.
 */
using UnityEngine;

public class LevelGenSpawner : MonoBehaviour {

    public GameObject ToSpawn;

	public string AddedName = string.Empty;
	protected bool _hasLevelGenerator;
	protected bool spawned;

	public bool refresh;
	protected MeshFilter[] gizmosRenderer;

	void Start()
	{
		if(LevelGenManager.TheLevelGenManager == null)
		{
			Spawn();
		}

		else
		{
			_hasLevelGenerator = true;
		}
	}

	void Update()
	{
		if(_hasLevelGenerator && !spawned && !LevelGenManager.TheLevelGenManager.isGenerating && !LevelGenManager.TheLevelGenManager.isUnloading)
		{
			Spawn();
		}
	}

	public void Spawn()
	{
		spawned = true;
		GameObject o = Instantiate(ToSpawn, this.transform.position, this.transform.rotation) as GameObject;
		// Passing true keeps the world pose when reparenting.
		o.transform.SetParent(this.transform.parent, true);
	}

	public void OnDrawGizmos ()
	{
		if (refresh) {
			refresh = false;

			if (ToSpawn != null) gameObject.name = ToSpawn.gameObject.name;

			if(ToSpawn != null && !string.IsNullOrEmpty(AddedName)) gameObject.name += "-" + AddedName;

			if (ToSpawn != null)
				gizmosRenderer = ToSpawn.GetComponentsInChildren<MeshFilter> ();
		}

		if (gizmosRenderer != null) {

			Gizmos.color = Color.green;
			Transform oldParent = transform.parent;
			Vector3 oldScale = this.transform.localScale;

			for (int i = 0; i < gizmosRenderer.Length; i++) {

				if (gizmosRenderer [i] != null && gizmosRenderer [i].sharedMesh != null) {

					if (gizmosRenderer [i].transform.parent == null) {
						Gizmos.DrawWireMesh (gizmosRenderer [i].sharedMesh, this.transform.position, this.transform.rotation, gizmosRenderer [i].transform.lossyScale);
					} else {
						Vector3 old = gizmosRenderer [i].transform.root.localScale;
						this.transform.localScale = old;
						this.transform.SetParent (null, true);
						Gizmos.DrawWireMesh (gizmosRenderer [i].sharedMesh, this.transform.TransformPoint (gizmosRenderer [i].transform.localPosition), this.transform.rotation * gizmosRenderer [i].transform.rotation, gizmosRenderer [i].transform.lossyScale);
					}
				}
			}

			transform.SetParent (oldParent, true);
			this.transform.localScale = oldScale;
		}
	}

}
