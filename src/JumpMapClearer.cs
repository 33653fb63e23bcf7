/*
 * On start, adds its object to the JumpMapController's DecalsToDestroy list when a controller
 * exists.
 */
using UnityEngine;

public class JumpMapClearer : MonoBehaviour {

	void Start () {
		if(JumpMapController.TheController != null){
			JumpMapController.TheController.DecalsToDestroy.Add(this.gameObject);
		}
	}
}
