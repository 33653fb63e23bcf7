using UnityEngine;
using System.Collections.Generic;

public class LevelNode : MonoBehaviour {

// a doorway just contains data representing it's whole. It is up to either the door or the levelnode to 
// spawn the parent whole for the door. Then move itself into the place of the doorway to create an opening, 
// or spawn something to block it.


public LevelNodeManager myManager;
/// <summary>
/// Refilled by findDoors; only its use there is shown.
/// </summary>
private Component[] components;

private List<GameObject> doorArray = new List<GameObject>();

private List<GameObject> tileDoorArray = new List<GameObject>();
private List<GameObject> normalDoorArray = new List<GameObject>();

private List<CustomCollider> customColliders = new List<CustomCollider>();

/// <summary>
/// Fills the collider and door lists before any door is told to run SpawnLogic, so every door found
/// gets the message.
/// </summary>
public void pbStart () {

	customColliders.Clear();
	clearDoors();
	findCustomColliders ();
	findDoors ();
	//spawn pluggedDoors.
	foreach(GameObject g in doorArray)
	{
		g.SendMessage("SpawnLogic");
	}
}


/// <summary>
/// Start and pbStart both clear the lists before refilling them, so running both lists
/// each door and collider once.
/// </summary>
public void Start () {

	customColliders.Clear();
	clearDoors();
	findCustomColliders ();
	findDoors ();
	}

void findCustomColliders(){

	Component[] arr = GetComponentsInChildren(typeof(CustomCollider));
	foreach(Component c in arr)
	{
		customColliders.Add(c as CustomCollider);
	}
	
}

public List<CustomCollider> getCustomColliders()
{
return customColliders;
}


/// <summary>
/// Appends without clearing; call clearDoors first to rebuild the list rather than duplicate
/// entries.
/// </summary>
public void findDoors () {
	components = GetComponentsInChildren(typeof(IDoorWay));
		foreach(Component c in components)
		{
			doorArray.Add(c.transform.gameObject);
		
		}
}

public void clearDoors()
{
	doorArray.Clear();
}

/// <summary>
/// Throws on an empty door list, because Range(0,0) gives 0 and index 0 does not exist.
/// </summary>
public GameObject getRandomDoor()
{
		int clampA = UnityEngine.Random.Range(0,doorArray.Count);
		return doorArray[clampA];
}

public GameObject getRandomUnAttachedDoor()
{
	//populate list with doors that are unattached.
	List<GameObject> tempList = new List<GameObject>();
	for(int i = 0; i < doorArray.Count; i++)
	{
		GameObject g = doorArray[i];
		IDoorWay door = (IDoorWay)g.GetComponent(typeof(IDoorWay));

			if(!door.getAttached())
			{
				tempList.Add(g);
			}
		
	}
		// Range with int bounds excludes the maximum, so the index is always valid once the list
		// is non-empty; an empty list returns null.
		int clampA = UnityEngine.Random.Range(0,tempList.Count); 
		if(tempList.Count == 0)
		{
			return null;
		}
		return tempList[clampA];
}

public GameObject getRandomUnAttachedTileDoor()
{
	//populate list with doors that are unattached.
	List<GameObject> tempList = new List<GameObject>();
	for(int i = 0; i < doorArray.Count; i++)
	{
		GameObject g = doorArray[i];
		IDoorWay door = (IDoorWay)g.GetComponent(typeof(IDoorWay));

		if(!door.getAttached())
		{
			//10x8 units
			if(door.Dimension.x == 10)
			{
				if(door.Dimension.y == 8)
				{
					tempList.Add(g);
				}
			}
		}
		
	}
	int clampA = UnityEngine.Random.Range(0,tempList.Count); 
	if(tempList.Count == 0)
	{
		return null;
	}
	return tempList[clampA];
}

//4x4 unit door size.
public GameObject getRandomUnAttachedNormalDoor()
{
	//populate list with doors that are unattached.
	List<GameObject> tempList = new List<GameObject>();
	for(int i = 0; i < doorArray.Count; i++)
	{
		GameObject g = doorArray[i];
		IDoorWay door = (IDoorWay)g.GetComponent(typeof(IDoorWay));

		if(!door.getAttached())
		{
			//4 x 4
			if(door.Dimension.x == 4)
			{
				if(door.Dimension.y == 4)
				{
					tempList.Add(g);
				}
			}
		}
		
	}
	int clampA = UnityEngine.Random.Range(0,tempList.Count); 
	if(tempList.Count == 0)
	{
		return null;
	}
	return tempList[clampA];
}







/// <summary>
/// Returns null when no unattached door has exactly x by y.
/// </summary>
public GameObject getRandomUnAttachedDoorOfSize(int x, int y)
{
	//populate list with doors that are unattached.
	List<GameObject> tempList = new List<GameObject>();
	for(int i = 0; i < doorArray.Count; i++)
	{
		GameObject g = doorArray[i];
		IDoorWay door = (IDoorWay)g.GetComponent(typeof(IDoorWay));
		
		if(!door.getAttached())
		{
			if(door.Dimension.x == x)
			{
				if(door.Dimension.y == y)
				{
					tempList.Add(g);
				}
			}
		}
		
	}
	int clampA = UnityEngine.Random.Range(0,tempList.Count);
	if(tempList.Count == 0)
	{
		return null;
	}
	return tempList[clampA];
}
/// <summary>
/// Filters on unattached too, so it returns the same as getRandomUnAttachedDoorOfSize.
/// </summary>
public GameObject getRandomDoorOfSize(int x, int y)
{
	//populate list with doors that are unattached.
	List<GameObject> tempList = new List<GameObject>();
	for(int i = 0; i < doorArray.Count; i++)
	{
		GameObject g = doorArray[i];
		IDoorWay door = (IDoorWay)g.GetComponent(typeof(IDoorWay));
		
		if(!door.getAttached())
		{
			if(door.Dimension.x == x)
			{
				if(door.Dimension.y == y)
				{
					tempList.Add(g);
				}
			}
		}
		
	}
	int clampA = UnityEngine.Random.Range(0,tempList.Count);
	if(tempList.Count == 0)
	{
		return null;
	}
	return tempList[clampA];
}

/// <summary>
/// Logs and returns null for an index outside 0..Count-1 instead of throwing.
/// </summary>
public GameObject getDoor (int index) {

	if(index >= 0 && index < doorArray.Count)
	{
		return doorArray[index];
	}
	Debug.LogError("getDoor out of bounds.");
	return null;
}




/// <summary>
/// Turns and moves the whole room of snaps so its doorway faces staysStill's doorway; returns false
/// and leaves the room where it was moved if it overlaps another node. Both doors are marked
/// attached only on success.
/// </summary>
public static bool snapDoorToDoor(GameObject staysStill, GameObject snaps){
	GameObject A = staysStill;
	GameObject B = snaps;
	GameObject pivotAObj = null;
	GameObject pivotBObj = null;

	try
	{
	// Each doorway's hierarchy root must carry a LevelNode; if not, the null access throws and the
	// snap is refused.
	pivotAObj = (staysStill.transform.root.GetComponent<LevelNode>()).gameObject;
	pivotBObj = (snaps.transform.root.GetComponent<LevelNode>()).gameObject;
	}
	catch
	{ //pivot node is unintentionally null.
		return false;
	}

	//rotate A to match B
		Vector3 d = new Vector3 (A.transform.rotation.eulerAngles.x, A.transform.rotation.eulerAngles.y, A.transform.rotation.eulerAngles.z);
		Vector3 f = new Vector3 (B.transform.rotation.eulerAngles.x, B.transform.rotation.eulerAngles.y, B.transform.rotation.eulerAngles.z);
		Vector3 newRotDelta = d - f;
		// The extra 180 degrees on y makes the two doorways face each other instead of pointing
		// the same way.
		pivotBObj.transform.rotation = Quaternion.Euler(new Vector3(pivotBObj.transform.rotation.eulerAngles.x + newRotDelta.x, pivotBObj.transform.rotation.eulerAngles.y + newRotDelta.y + 180, pivotBObj.transform.eulerAngles.z + newRotDelta.z));


		//move B to Position of A.

			Vector3 deltaPos = A.transform.position - B.transform.position;
			// The rotation must come first, since it changes B's world position, which this offset
			// is measured from.
			pivotBObj.transform.position = new Vector3(pivotBObj.transform.position.x+deltaPos.x, pivotBObj.transform.position.y+deltaPos.y, pivotBObj.transform.position.z+deltaPos.z);
			// Pushes the room 0.001 along B's forward so the two rooms are not flush at the seam.
			pivotBObj.transform.position = pivotBObj.transform.position + (B.transform.forward * 0.001f);



	//test for collision detection.
		LevelNodeManager lnm = pivotBObj.GetComponent<LevelNode>().myManager;

		// The list is expected to include the moved room itself; it is skipped, since it always
		// overlaps itself.
		List<GameObject> tempNodes = lnm.Getnodes();
		//go through all nodes in LNM
		foreach (GameObject tp in tempNodes) {

			if(tp == pivotBObj)
			{
				continue;
			}

			//Collider intersects
		if(pivotBObj.GetComponent<Collider>().bounds.Intersects(tp.GetComponent<Collider>().bounds))
			{ //if a collision is found... break out the door and try a new one.


			//check if object has custom colliders.
			//if it does.. use only those to detect bounds intersections.

				List<Collider> tempColliders = new List<Collider>();
				List<Collider> templeveNodeColliders = new List<Collider>();


				LevelNode pivotBLN = pivotBObj.GetComponent<LevelNode>();
				LevelNode tpLN = tp.GetComponent<LevelNode>();

				// With CustomColliders present, only those decide the overlap; the root collider
				// is used only when there are none.
				if(pivotBLN.getCustomColliders().Count > 0)
				{
					foreach(CustomCollider cc in pivotBLN.getCustomColliders())
					{
						Collider tempCollider = cc.gameObject.GetComponent<Collider>();
						tempColliders.Add(tempCollider);
					}
				}
				else{
					tempColliders.Add(pivotBObj.GetComponent<Collider>());
				}

				if(tpLN.getCustomColliders().Count > 0)
				{
							foreach(CustomCollider cc in tpLN.getCustomColliders())
							{
								Collider tempCollider = cc.gameObject.GetComponent<Collider>();
								templeveNodeColliders.Add(tempCollider);
							}
				}
				else{
					templeveNodeColliders.Add(tp.GetComponent<Collider>());
				}


				//Compare all custom colliders against levelNode collider.
				foreach(Collider col in tempColliders){
					foreach(Collider le in templeveNodeColliders){


						if(col.bounds.Intersects(le.bounds))
						{
							return false;
						}

					}

				}



			}

		}
	
		//set both doorways as attached, and set the data types of doorways.

		IDoorWay doorA = (IDoorWay)A.GetComponent(typeof(IDoorWay));
		// The data object is set before attached on A, because PluggedDoor reads it inside
		// setAttached to relink the portal.
		doorA.setDataObject(B);
		doorA.setAttached(true);

		IDoorWay doorB =(IDoorWay)B.GetComponent(typeof(IDoorWay));
		doorB.setDataObject(A);
		doorB.setAttached(true);
	return true ;

}


public List<GameObject> getAllDoors()
{
	return doorArray;
}


//include the node that the object is commanding the find operation from. try Gameobject.transform.root -> LevelNode
public void findSiblingsToDepth(int depth, List<GameObject> siblings)
{
		siblings.Add(gameObject);
	//stop recursion here.
		if(depth <= 0)
		{
			return;
		}
	//get door array.
	//iterate through to get door objects.
	//get LevelNode and cast to LevelNode object.
	//add LevelNode to sibling-buffer.

		List<GameObject> tempDoors = gameObject.GetComponent<LevelNode>().getAllDoors();
		List<GameObject> tempSiblingsGO = new List<GameObject>();

		foreach(GameObject go in tempDoors)
		{
			IDoorWay door = (IDoorWay)go.GetComponent(typeof(IDoorWay));

			if(door.getAttached())
			{
				LevelNode node = findLevelNode(door.getDataObject());
					if(node != null)
					{
						tempSiblingsGO.Add(node.gameObject);
					}
			}


		}

		foreach(GameObject go in tempSiblingsGO)
		{
			if(!siblings.Contains(go))
			{
				if(go.GetComponent<LevelNode>() != null)
				{
					LevelNode node = go.GetComponent<LevelNode>();
					node.findSiblingsToDepth((depth-1), siblings);
				}
			}
		}

}


/// <summary>
/// Walks up the parents to the nearest LevelNode; returns null if the root has none.
/// </summary>
public static LevelNode findLevelNode(GameObject objectInLevelNode){
	LevelNode returnNode = null;

	//look for levelnode on the original head node of the object.
	if(objectInLevelNode.GetComponent<LevelNode>() != null)
	{//this node contains a levelnode, return it.
		returnNode = objectInLevelNode.GetComponent<LevelNode>();
	}
	else
	{
			//look for a levelNode on the parent.
			//if parent is non - null, get the parent gameobject, and recursive call look for level node.
			if(objectInLevelNode.transform.parent != null)
			{
			returnNode = findLevelNode(objectInLevelNode.transform.parent.gameObject);
			}
	}


	return returnNode;
}


}
