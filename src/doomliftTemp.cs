/*
 * Trigger that switches a lift's movement on when the player touches it. Triggers paired through
 * myUp are guarded: Update clears both flags whenever both are set. A down trigger with no pair
 * fires once and destroys itself. Leaving any trigger sets the lift active again.
 */
using UnityEngine;

public class doomliftTemp : MonoBehaviour {

	public ActivateMovement dLift;
	public doomliftTemp myUp;
	public bool activated = false;
	public bool down = true;

	// Update is called once per frame
	void Update () {
		if (myUp == null) { return; }

		if(activated && myUp.activated){
			activated = false;
			myUp.activated = false;
		}
	}

	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			if(down){
			if(myUp == null){
				dLift.active = true;
				Destroy(gameObject);
			}else{

					if(!myUp.activated && !activated){
						 activated = true;
						dLift.active = true;
					}
			}

		}else{
		activated = true;
		dLift.active = true;
		}
		}
	}
	
	void OnTriggerExit(Collider other){
		if(other.gameObject.tag == "Player"){
			dLift.active = true;
		}
	}
}
