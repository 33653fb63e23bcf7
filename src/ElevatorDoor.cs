/*
 * Drives an elevator door whose animation opens by playing forward to its midpoint and closes by
 * playing backward, with one sound clip for both. Update marks the elevator as here when the
 * platform is within 5 units, and sets the animation speed from the open flag. The trigger
 * callbacks set that flag when an object with a CharacterController enters, stays or leaves.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class ElevatorDoor : MonoBehaviour {
	public GameObject animToTrigger;
	private AnimationState anim;
	private float givenSpeed;
	private bool open;
	public ElevatorPlatform platform;
	public bool elevatorIsHere;
	private AudioSource soundToPlay;
	private int playbackPos;

	// Use this for initialization
	void Start () {
		soundToPlay = gameObject.GetComponent<AudioSource>();
		animToTrigger.GetComponent<Animation> ().Play ();
		// If the Animation holds several states, only the last one iterated is controlled. Playing
		// it first and then zeroing its speed leaves it frozen at the start.
		foreach (AnimationState state in animToTrigger.GetComponent<Animation>()) {
			anim = state;
		}
		givenSpeed = anim.speed;
		anim.speed = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (Vector3.Distance (gameObject.transform.position, platform.gameObject.transform.position) < 5) {
			elevatorIsHere = true;
		} else {
			elevatorIsHere = false;
		}
		playbackPos = soundToPlay.timeSamples;
		if (open == true) {
			// Holding at half length makes the first half the opening motion. When the door is
			// closed, a negative speed plays it back toward time 0.
			if (anim.time > (anim.length/2)) {
				anim.speed = 0;
			} else {
				anim.speed = givenSpeed;
			}
			if (playbackPos > 63584) {
				soundToPlay.Stop();
			}
		}
		if (open == false) {
			anim.speed = -givenSpeed;
		}

	}

	void OnTriggerEnter (Collider other) {
		if (other.gameObject.GetComponentInChildren<CharacterController>() != null) {
			if (elevatorIsHere == false) {
				return;
			}
			
			if (!animToTrigger.GetComponent<Animation>().isPlaying) {
				animToTrigger.GetComponent<Animation> ().Play();
			}
			soundToPlay.timeSamples = 0;
			soundToPlay.Play ();
			open = true;
		}
	}

	void OnTriggerExit (Collider other) {
		if (open == false) {
			return;
		}
		if (other.gameObject.GetComponentInChildren<CharacterController>() != null) {
			// Starts the clip from a later sample to play the closing sound.
			soundToPlay.timeSamples = 67584;
			soundToPlay.Play();
			open = false;
		}
	}

	void OnTriggerStay (Collider other) {
		if (other.gameObject.GetComponentInChildren<CharacterController>() != null) {
			// Reopens only when the door is fully closed (time 0) and the platform has arrived.
			if (elevatorIsHere == true && anim.time == 0) {
				if (!animToTrigger.GetComponent<Animation>().isPlaying) {
					animToTrigger.GetComponent<Animation> ().Play();
				}
				soundToPlay.timeSamples = 0;
				soundToPlay.Play ();
				open = true;
			}
			if (elevatorIsHere == false) {
				// When the player waits inside and the platform is away, ScriptedMovement on the
				// platform's parent is told to play.
				platform.gameObject.transform.parent.GetComponent<ScriptedMovement>().play();
			}
		}
	}
}
