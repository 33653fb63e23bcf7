/*
 * Spawns a copy of the given item ahead of, above and right of this object, takes it out of its
 * glass box, gives it physics and mesh colliders, and throws it forward and up.
 */
using UnityEngine;

public class CanyonItemThrow : MonoBehaviour {
	public GameObject selectedItem;
	public void ThrowItem(GameObject item){
		GameObject thrownItem = Instantiate (item, transform.position + transform.forward + transform.up * 2.0f + transform.right * 0.5f, Quaternion.identity) as GameObject;
		thrownItem.GetComponentInChildren<InventoryItem>().inGlassBox = false;
		Rigidbody rigid = thrownItem.AddComponent <Rigidbody> ();
		MeshRenderer[] renderers = thrownItem.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer rend in renderers){
			MeshCollider temp = rend.gameObject.AddComponent<MeshCollider>();
			// Unity requires convex MeshColliders on objects with a non-kinematic Rigidbody.
			temp.convex = true;
		}
		// VelocityChange sets speed directly and ignores mass.
		rigid.AddForce (transform.forward*10.0f + transform.up*3.0f,ForceMode.VelocityChange);
	}
}
