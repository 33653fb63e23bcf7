/*
 * A door with a 4 by 4 Dimension, the width fillNodesRandomly treats as a normal door. It records
 * whether it is attached and which door getDataObject pairs it with, and attaching it switches off
 * its parent object.
 */
using UnityEngine;


public class SecretDoor:MonoBehaviour,IDoorWay{
	bool attached = false;
	GameObject dataObject = null;
	private Vector2 d = new Vector2(4,4);
	public Vector2 Dimension {
		get {return d;}
		set {d = value;}
	}
	
	public void Open(){
	}
	
	public void Close(){
	}
	
	public void SpawnLogic(){
		Debug.Log("spawn logic");
		Component[] children = gameObject.transform.root.GetComponentsInChildren<pb_Object>();
		foreach(Component child in children){
			pb_Object myPc = (child as pb_Object);
			
		}
	}
	
	public void PerformCustomAction(){
	}
	public void setAttached(bool a){
		attached = a;
		// Only attaching hides the parent; setting false later does not reactivate it.
		if(attached==true){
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
		if(dO.GetComponent<SecretDoor>()!=null && dO.GetComponent<SecretDoor>().getDataObject()!=null){

		}
	}
	void OnDrawGizmos(){
		Vector3 fwd = transform.TransformDirection(Vector3.forward)*5;
		Gizmos.DrawRay(transform.position,fwd);
	}
	}
