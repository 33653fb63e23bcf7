using UnityEngine;

public class FuseDoor : MonoBehaviour {

	public int fusesNeeded = 1;
	
	// Update is called once per frame
	void Update () {
		// Opens only when the count is exactly equal; a count that passes fusesNeeded will not
		// open it.
		if (fusesNeeded == KeyCardIcons.FuseCount){
			Destroy (gameObject);
		}
	}
}
