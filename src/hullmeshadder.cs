/*
 * Assigns SECTR portal hull meshes to active doors by width when add is ticked: doors as wide as
 * plugWidth get plug, and those as wide as tileWidth get tile.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class hullmeshadder : MonoBehaviour {
	public bool add;
	public float plugWidth;
	public float tileWidth;
	public bool FindStatic;
	public Mesh plug;
	public Mesh tile;

	void Start () {
	
	}

	void Update () 
    {
        if (FindStatic)
        {
            FindStatic = false;
            int count = 0;
            Debug.Log("Completed successfully, turn off static flags on " + count + " objects");
        }
        if (add)
        {
            add = false;
            DoorWay1[] doors = GameObject.FindObjectsOfType<DoorWay1>();
            // Widths are compared exactly; if plugWidth equals tileWidth, the tile loop runs
            // second and its mesh stays.
            DoorWay1[] plugDoors = doors.Where(n => n.Dimension.x == plugWidth).ToArray();
            DoorWay1[] tileDoors = doors.Where(n => n.Dimension.x == tileWidth).ToArray();
            foreach (DoorWay1 door in plugDoors)
            {
                // Every matching door needs a SECTR_Portal on the same object.
                SECTR_Portal portal = door.GetComponent<SECTR_Portal>();
                portal.HullMesh = plug;
            }
            foreach (DoorWay1 door in tileDoors)
            {
                SECTR_Portal portal = door.GetComponent<SECTR_Portal>();
                portal.HullMesh = tile;
            }
            Debug.Log("completed");
        }
	}
}
