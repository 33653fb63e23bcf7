/*
 * Ticking Test, in the editor or in play, runs BuildLists once and clears the flag. BuildLists
 * resets LightSets and asks the active A* graph to update over this object's BoxCollider bounds,
 * limited to a shape made from the bounds' four bottom corners.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;
[ExecuteInEditMode]
public class ComplexDoomLights : MonoBehaviour {
	public List<List<GameObject>> LightSets = new List<List<GameObject> >();
	public bool Test;
	void Update () {
		if (Test) {
			Test = false;
			BuildLists();
		}
	}

	public void BuildLists(){
		LightSets = new List<List<GameObject> >();
		AstarPath path = AstarPath.active;
		RecastGraph graph = path.graphs[0] as RecastGraph;
		GraphUpdateObject UpdateThis = new GraphUpdateObject (GetComponent<BoxCollider> ().bounds);
		GraphUpdateShape shape = new GraphUpdateShape();
		List<Vector3> points = new List<Vector3>();
		Bounds b = GetComponent<BoxCollider>().bounds;
		// The four points lie on the bottom face of the bounds, in order around it.
		points.Add(b.center + new Vector3(b.extents.x, - b.extents.y, b.extents.z));
		points.Add(b.center + new Vector3(b.extents.x, - b.extents.y, - b.extents.z));
		points.Add(b.center + new Vector3(-b.extents.x, - b.extents.y, -b.extents.z));
		points.Add(b.center + new Vector3(-b.extents.x, - b.extents.y, b.extents.z));
		shape.points = points.ToArray();
		UpdateThis.shape = shape;
		path.UpdateGraphs (UpdateThis);
	}
}
