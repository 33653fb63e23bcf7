/*
 * In the editor, ticking Do creates a "Parent" object holding one mesh object per LevelNode1,
 * showing its NavMesh placed at the node's ManualOffset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShowMeshOffsets : MonoBehaviour {

	public bool Do;
	
	// Update is called once per frame
	void Update () {
		if (Do) {
			GameObject p = new GameObject();
			p.name = "Parent";
			p.transform.position = Vector3.zero;
			// Do is cleared at once so each tick builds a single set.
			Do = false;
			LevelNode1[] nodes = FindObjectsOfType<LevelNode1>();
			foreach (LevelNode1 n in nodes) 
			{
				GameObject g = new GameObject();
				g.AddComponent<MeshFilter>().sharedMesh = n.NavMesh;
				g.AddComponent<MeshRenderer>();
				g.transform.position = n.ManualOffset;
				g.transform.parent = p.transform;
				g.name = "[Mesh] " + n.name;
			}
		}
	}
}
