/*
 * Exit end of a door link that stores a 4 by 4 opening size, an attached flag with no side
 * effects, and a data object that SpawnLogic sets to its own parent. OnDrawGizmos shows a 5-unit
 * forward ray in the editor.
 */
using System;
using UnityEngine;

public class LuftDoorExitNode : MonoBehaviour, IDoorWay {

	private bool attached = false;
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
	public void Open(){
		throw new NotImplementedException ();
	}
	public void Close(){
		throw new NotImplementedException ();
	}
	public void SpawnLogic(){

		// Needs a parent transform; on a root object the parent is null and this line throws.
		setDataObject(gameObject.transform.parent.gameObject);
	}
	public void PerformCustomAction(){
		throw new NotImplementedException ();
	}

	public void setAttached(bool a){
		attached = a;
	}
	
	public bool getAttached(){
		return attached;
	}
	
	public GameObject getDataObject(){
		return dataObject;
	}
	
	public void setDataObject(GameObject dO){
		dataObject = dO;
	}
	
	void OnDrawGizmos() {
		
		Vector3 direction = transform.TransformDirection(Vector3.forward) * 5f; 
		Gizmos.DrawRay(transform.position, direction); 
	}
}
