/*
 * Editor-time tool that, when Do is ticked, outlines toxic surfaces for pathfinding. It collects
 * every MeshRenderer whose first material name contains toxicMat's name. Each of those that also
 * has a pb_Object gets a new or reused GraphUpdateScene whose points trace the mesh's top face,
 * and that area is set to apply tag 1. The number of matched renderers is logged.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Hydra.HydraCommon.Utils.Comparers;
using Random = UnityEngine.Random;

[ExecuteInEditMode]

public class BuildAcidPenalty : MonoBehaviour {

	public bool Do;
	public Material toxicMat;
	public int YOffset;
	public int Penalty;

	void Update () {
		if (Do){
			Do = false;
			Perform();
			Debug.Log("completed");
		}
	}

	void Perform () {

		var renderers = GameObject.FindObjectsOfType<MeshRenderer>();
		List<MeshRenderer> ToxicRenderers = new List<MeshRenderer>();

		foreach(var r in renderers)
		{
			if (r.sharedMaterials[0] != null && (r.sharedMaterials[0]).name.Contains(toxicMat.name))
			{
				ToxicRenderers.Add(r);
			}

		}

		foreach(var r in ToxicRenderers)
		{
			pb_Object pb = r.GetComponent<pb_Object>();

			if (pb!=null)
			{
				var GraphUpdate = r.GetComponent<Pathfinding.GraphUpdateScene>();
				if (GraphUpdate == null)
				{
					GraphUpdate = r.gameObject.AddComponent<Pathfinding.GraphUpdateScene>();
				}

				Vector3[] verts = pb.vertices;

				List<float> ys = new List<float>(); 
				foreach(var v in verts)
				{
					ys.Add(v.y);
				}

				float maxY = Mathf.Max(ys.ToArray());

				List<Vector3> onTop = new List<Vector3>();
				foreach(var v in verts)
				{
					// Vertices within 0.3 of the top count, so with maxY 2 a vertex at y 1.8 is
					// kept and one at 1.6 is dropped.
					if (Mathf.Abs((v.y - maxY) )< .3f){
						onTop.Add(v);
					}
				}


				List<Vector2> Points =new List<Vector2>();
				Vector2 centerPoint = Vector2.zero;

				foreach(var p in onTop)
				{
					Points.Add(new Vector2(p.x, p.z));
					centerPoint.x += p.x;
					centerPoint.y += p.z;
				}

				// The highest vertex always passes the test, so Count is at least one whenever the
				// mesh has vertices.
				centerPoint /= (float)Points.Count;



				var thePoints = Points.ToArray();
				System.Array.Sort( thePoints, new ClockwiseComparer( centerPoint ));

				List<Vector3> fixUpPoints = new List<Vector3>();
				foreach(var po in thePoints)
				{
					fixUpPoints.Add(new Vector3(po.x , maxY, po.y));
				}

				// Distinct drops repeated positions and keeps the sorted order.
				GraphUpdate.points  = fixUpPoints.Distinct().ToArray();

				GraphUpdate.modifyTag = true;
				GraphUpdate.setTag = 1;
				GraphUpdate.minBoundsHeight = 2f;
				GraphUpdate.convex =false;
			}
		}
		Debug.Log(ToxicRenderers.Count);
	}
}
