/*
 * Turns on spark emission the first time the player leaves the trigger, then unsubscribes so it
 * happens only once.
 */
using UnityEngine;

public class SlidingRoomEffects : MonoBehaviour {
	public EllipsoidParticleEmitter sparks;
	public PlayerTrigger trigger;


	void Start () {
		trigger.exitTriggerCallbacks += StartEffects;
	}
	
	void StartEffects () {
		sparks.emit = true;
		trigger.exitTriggerCallbacks -= StartEffects;
	}
}
