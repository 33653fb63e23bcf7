/*
 * Plays an AudioSource when the player enters the trigger: once only if oneShot is set, otherwise
 * on every entry.
 */
using UnityEngine;

public class SimpleSoundTrigger : MonoBehaviour {
	public AudioSource sound;
	public bool oneShot;
	private bool hasBeenPlayed;


	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider c){
		// Comparing root transforms lets any child collider of the player count.
		if(c.transform.root != StrafeMan_Controller.playerComponent.transform){
			return;
		}
		if(sound == null){
			return;
		}
		if(oneShot && !hasBeenPlayed){
			sound.Play();
			hasBeenPlayed = true;
		}else if(!oneShot){
			sound.Play();
		}
	}
}
