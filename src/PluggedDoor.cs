/*
 * Door component whose parent object acts as the plug that closes the opening: setAttached(true)
 * deactivates the parent, setAttached(false) reactivates it. A SECTR_Portal child is only rewired
 * when setDataObject has already been called before setAttached(true).
 */
using UnityEngine;
using System;

public class PluggedDoor : MonoBehaviour, IDoorWay {



//This is for door width and height in tiles/meter.
private Vector2 d = new Vector2(4,4); 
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


public void SpawnLogic()
{
}



//useless
public void PerformCustomAction()
{
	throw new NotImplementedException ();
}

private bool attached;
public void setAttached(bool a)
{
	attached = a;
	if(attached == true)
	{

		Transform par = this.transform.parent;

		//replace portal str, with sen.
		if(dataObject != null)
		{

			SECTR_Portal portal = transform.GetComponentInChildren<SECTR_Portal>();
			if(portal !=null)
			{
			
				// Moving the portal up to the grandparent keeps it active after the parent is
				// deactivated below.
				portal.gameObject.transform.parent = gameObject.transform.parent.gameObject.transform.parent;

				// The sector is looked up on the linked door and its ancestors.
				SECTR_Sector newFr = dataObject.GetComponentInParent<SECTR_Sector>();
				portal.FrontSector = newFr;
			}

		}


		
		par.gameObject.SetActive(false);
	}

	if(attached == false)
	{
		// A parent object is required here.
		gameObject.transform.parent.gameObject.SetActive(true);
	}
}


public bool getAttached()
{
	return attached;
}

public GameObject dataObject;
public GameObject getDataObject()
{
	return dataObject;
}

public void setDataObject (GameObject dO)
{
	dataObject = dO;
}



//rays for debugging.
void OnDrawGizmos ()
{
	Vector3 direction = transform.TransformDirection(Vector3.forward) * 5;
	Gizmos.DrawRay(transform.position, direction );
}
}
