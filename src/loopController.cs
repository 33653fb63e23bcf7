/*
 * On start, if the cached save's looper flag is off or this is a strafe zone, disables every
 * LoopColor and deactivates this object.
 */
using UnityEngine;

public class loopController : MonoBehaviour {

    public LoopColor[] colorLoops;
	// Use this for initialization
	void Start () {
		if (!STRAFESave.GetCachedSave().looper || LevelGenManager.isStrafeZone) {
			for (int i = 0; i < colorLoops.Length; i++) {
				colorLoops [i].enabled = false;
			}
			this.gameObject.SetActive (false);
		}
	}
	
}
