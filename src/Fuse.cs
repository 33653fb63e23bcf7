/*
 * Collectable fuse: the first trigger from its PlayerTrigger raises the shared fuse count and
 * destroys it, and the Copter mod triples its box collider.
 */
using UnityEngine;

public class Fuse : MonoBehaviour {

	protected PlayerTrigger trigger;
	
	protected bool pickedup;
	
	// Use this for initialization
	void Start () {
		trigger = GetComponent<PlayerTrigger>();
		trigger.triggerCallbacks += new PlayerTrigger.TriggerCallBack(PickedUpFuse);
		
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter)
			GetComponent<BoxCollider>().size *= 3f;
	
	}
	
	void PickedUpFuse(){
		if (!pickedup){
			pickedup = true;
			KeyCardIcons.FuseCount++;
			Destroy(this.gameObject);
		}
	}
}
