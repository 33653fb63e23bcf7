/*
 * Door piece that reports a 4 by 4 opening and hides its parent object once it is marked attached.
 * When it is given a data object that is itself a LuftDoor already holding data, it spawns a
 * LuftDoorSandwich prefab beside itself. OnDrawGizmos draws a 5-unit ray along its forward axis in
 * the editor.
 */
using System;
using UnityEngine;

public class LuftDoor : MonoBehaviour, IDoorWay {

	
	private bool attached;
	private GameObject dataObject;
	private Vector2 d = new Vector2(4,4);

	public Vector2 Dimension {
		get {
			return d;
		}
		set {
			d = value;
		}
	}

	public void Open() {
		throw new NotImplementedException ();
	}

	public void Close() {
		throw new NotImplementedException ();
	}

	public void SpawnLogic(){

	}

	public void PerformCustomAction() {
		throw new NotImplementedException ();
	}

	public void setAttached(bool a){
		attached = a;
		if(attached){
			// Only a true value hides the parent; passing false later does not show it again.
			transform.parent.gameObject.SetActive(false);
		}
	}

	public bool getAttached(){
		return attached;
	}

	public GameObject getDataObject(){
		return dataObject;
	}

	public void setDataObject(GameObject dO){
		dataObject = dO;
		if( dO.GetComponent<LuftDoor>() != null && dO.GetComponent<LuftDoor>().getDataObject() != null)
		{
			GameObject o = Instantiate(Resources.Load("LuftDoorSandwich"), gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			// Translate works in the spawned object's local space, so the 2-unit sideways and 0.5
			// forward offset follows the door's rotation.
			o.transform.Translate(new Vector3(-2,0,0.5f));
		}
	}
	
	void OnDrawGizmos() {
		
		Vector3 direction = transform.TransformDirection(Vector3.forward) * 5f; 
		Gizmos.DrawRay(transform.position, direction); 
	}
}
