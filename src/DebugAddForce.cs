/*
 * Editor helper: ticking perform applies one upward velocity change of val to the Rigidbody, then
 * clears the flag; it also works in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DebugAddForce : MonoBehaviour {
	public int val;
	public bool perform;
	
	void Update(){
		if(perform){
			perform = false;
			GetComponent<Rigidbody>().AddForce(Vector3.up * val, ForceMode.VelocityChange);
		}
	}
}
