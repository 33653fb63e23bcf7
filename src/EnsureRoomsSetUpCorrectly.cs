/*
 * Checks the open scene for badly set up rooms and logs each problem, passing the offending object
 * as context where one is given. Ticking Search runs Perform once from Update, in edit mode too,
 * and checkrooms calls the same static Perform. Each room is checked for a LevelNode1, zero
 * rotation, a trigger BoxCollider, a SECTR_Sector, custom colliders paired with box colliders, a
 * section builder and door portals with hull meshes.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class EnsureRoomsSetUpCorrectly : MonoBehaviour {
	public bool Search;
	protected List<GameObject> selectedGos;
	void Update()
	{
		if (Search)
		{
			Search = false;
			Perform();
		}
	}
	static void checkrooms()
	{
		Perform();
	}
    static protected void Perform()
	{
		List<GameObject> rooms = new List<GameObject>();

		Transform[] gos = FindObjectsOfType<Transform>();
		foreach (Transform go in gos)
		{
			// A room is a root object with at least three children; the player controller's root
			// and the Failures object are left out.
			if (go.parent == null && go.childCount >= 3)
			{
				if (go.GetComponent<StrafeMan_Controller>() != null || go.name == "Failures") continue;
				 
				rooms.Add(go.gameObject);
				
			}
		}

		foreach(GameObject go in rooms)
		{
			if(go.GetComponent<LevelNode1>() == null)
			{
				UnityEngine.Debug.Log(go + " does not have a levelnode1 script at its root", go);
			}
			if(go.GetComponent<LevelNode1>() != null)
			{
				var rot = go.transform.rotation.eulerAngles;
				// Each Euler angle must be within one degree of zero to pass.
				if(Mathf.Abs(rot.x) > 1 || Mathf.Abs(rot.y) > 1 || Mathf.Abs(rot.z) > 1)
				{
					UnityEngine.Debug.Log(go + " levelnode is rotated please try to set room to 0,0,0");
				}
			}
			if(go.GetComponent<BoxCollider>() == null)
			{
				UnityEngine.Debug.Log(go + " does not have a box collider at its root",go);
			}
			else if (!go.GetComponent<BoxCollider>().isTrigger)
			{

				UnityEngine.Debug.Log(go + " box collider at root should be set to trigger" ,go);
			}
			if (go.GetComponent<SECTR_Sector>() == null)
			{
				UnityEngine.Debug.Log(go + " does not have a sectr_Sector at its root", go);
			}
			if(go.GetComponentInChildren<CustomCollider>() == null)
			{
				UnityEngine.Debug.Log(go + " does not have any custom collider", go);
			}
			else
			{
				var collis = go.GetComponentsInChildren<CustomCollider>();
				foreach(var col in collis)
				{
					if(col.GetComponent<BoxCollider>() == null)
					{
						UnityEngine.Debug.Log(go + " does not have a box collider paired with its custom collider component", col);
					}
				}
			}
			if (go.GetComponentInChildren<LevelNodeSectionBuilder>() == null )
			{
				UnityEngine.Debug.Log(go + " does not have a levelnodesectionbuilder, if this room uses monster closets or spawns any enemies it must have one", go);
			}
			var doors = go.GetComponentsInChildren<DoorWay1>();
			foreach(var door in doors)
			{
				if(door.GetComponent<SECTR_Portal>() == null)
				{
					UnityEngine.Debug.Log(go + " contains doors without sectr portals", door);
				}
				else if(door.GetComponent<SECTR_Portal>().HullMesh == null)
				{
					UnityEngine.Debug.Log(go + " contains sectr portals with no hull mesh", door);
				}
			}

		}
		var thingss = FindObjectsOfType<Light>();
		for (int i = 0; i < thingss.Length; i++)
		{
			// A monster closet light whose direct parent is a LevelNode1 sits on the room root
			// rather than under a door, so it is reported.
			if (thingss[i].name.Contains("Monster closet light") && thingss[i].transform.parent.GetComponent<LevelNode1>() != null)
			{
				UnityEngine.Debug.Log(thingss[i] + " is not attached to a door.", thingss[i].gameObject);

			}
		}

	}
}
