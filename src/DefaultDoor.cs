using UnityEngine;
using System;

public class DefaultDoor : MonoBehaviour, IDoorWay {

//This is for door width and height in tiles/meter.
private Vector2 d = new Vector2(4,4); 
/// <summary>
/// Size in tiles/meter; the LevelNode size filters compare x and y exactly, so a 4x4 door only
/// pairs with 4x4 requests.
/// </summary>
public Vector2 Dimension { get{return d;} set{ d = value; } }

public void Open()
{
	throw new NotImplementedException ();
}

//useless
public void Close()
{
	throw new NotImplementedException ();
}

//useless
public void SpawnLogic()
{
}

//useless
public void PerformCustomAction()
{
	throw new NotImplementedException ();
}

//if the door has been snapped to a neighboring door.
private bool attached;
/// <summary>
/// Only stores the flag; unlike PluggedDoor, nothing in the room changes when it is set.
/// </summary>
public void setAttached(bool a)
{
	attached = a;
}


public bool getAttached()
{
	return attached;
}

//useless.
public GameObject getDataObject()
{
	throw new NotImplementedException ();
}

//useless 
public void setDataObject (GameObject dO)
{
}



//rays for debugging.
void OnDrawGizmos ()
{
	Vector3 direction = transform.TransformDirection(Vector3.forward) * 5;
	Gizmos.DrawRay(transform.position, direction );
}
}
