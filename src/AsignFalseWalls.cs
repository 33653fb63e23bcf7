/*
 * Editor-time tool with two one-shot actions over every EscapePodSpawnable in the scene. Do
 * parents a new copy of PrefabToAssign into each pod at local Pos, Rot and Scale, destroys the
 * first Bench found beneath it, and hides the children seat_000 and seat_001. fixChairs adds a
 * copy of seat_002 and seat_003, turned 180 degrees about its forward axis and moved sideways.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]


public class AsignFalseWalls : MonoBehaviour {

	public bool Do;
	public bool fixChairs;

	public GameObject PrefabToAssign;
	public Vector3 Pos,Rot,Scale;

	void Update () {
		if (Do)
		{
			Do = false;
			var escapePodRooms = GameObject.FindObjectsOfType<EscapePodSpawnable>();
			foreach(var e in escapePodRooms)
			{ 
				var falseWall = GameObject.Instantiate(PrefabToAssign, Vector3.zero, Quaternion.identity) as GameObject;
				falseWall.transform.parent = e.transform;
				falseWall.transform.localPosition = Pos;
				falseWall.transform.localRotation = Quaternion.Euler(Rot);
				falseWall.transform.localScale = Scale;
				
				var bench = e.GetComponentInChildren<Bench>();
				if (bench != null)
				{
					DestroyImmediate(bench.gameObject);
				}		

				// Iterating a Transform yields only its direct children, so seats nested deeper
				// are not matched.
				foreach(var tr in e.transform)			
				{
					if (((Transform)tr).gameObject.name == "seat_000" || ((Transform)tr).gameObject.name == "seat_001")
					{
						((Transform)tr).gameObject.SetActive(false);
					}
				}
			}
		}

		if (fixChairs)
		{
			fixChairs =false;
			var escapePodRooms = GameObject.FindObjectsOfType<EscapePodSpawnable>();
			foreach(var e in escapePodRooms)
			{ 
				foreach(var tr in e.transform)			
				{
					if (((Transform)tr).gameObject.name == "seat_002"  || ((Transform)tr).gameObject.name == "seat_003" )
					{			
						var temp = GameObject.Instantiate(((Transform)tr).gameObject, ((Transform)tr).position, ((Transform)tr).rotation * Quaternion.AngleAxis(180,Vector3.forward)) as GameObject;
						temp.transform.parent = e.transform;
						// The shift uses the copy's X scale before that scale is reset to one, so
						// an X scale of 2 moves the copy 5.9 units left.
						temp.transform.localPosition += Vector3.left * 2.95f * temp.transform.localScale.x ;
						temp.transform.localScale = Vector3.one;
					}
				}
			}
		}
	}
}
