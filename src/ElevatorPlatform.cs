/*
 * Starts the parent's ScriptedMovement when the player's root enters this trigger, or when an
 * outside PlayerTrigger fires while the playhead is not at that trigger's value (1 for bottom, 2
 * for top); callbacks are attached only while enabled.
 */
using UnityEngine;

public class ElevatorPlatform : MonoBehaviour {
	public PlayerTrigger TopOutsideTrigger;
	public PlayerTrigger BottomOutsideTrigger;

	private ScriptedMovement myMovement;

	void OnEnable(){
		TopOutsideTrigger.triggerCallbacks += TopTrigger;
		BottomOutsideTrigger.triggerCallbacks += BottomTrigger;

	}
	void OnDisable(){
		TopOutsideTrigger.triggerCallbacks -= TopTrigger;
		BottomOutsideTrigger.triggerCallbacks -= BottomTrigger;
	}
	void Start () {
		myMovement = this.gameObject.transform.parent.GetComponent<ScriptedMovement>();
	}

	void OnTriggerEnter(Collider c){
		// Comparing roots lets any child collider of the player count.
		if (c.gameObject.transform.root != StrafeMan_Controller.playerGameObject.transform)
			return;

		myMovement.play();
	}
	void BottomTrigger(){
		if(myMovement.getPlayhead() != 1)
			myMovement.play();
	}
	void TopTrigger(){
		if(myMovement.getPlayhead() != 2)
			myMovement.play();
	}
}
