/*
 * Opens a door while a CharacterController stays in its trigger, and closes it once ten physics
 * steps pass without contact. Start plays the animation to get its state and freezes it at speed
 * 0. Update runs it forward while open, stopping at half length or near the end depending on
 * UsefullLength, and in reverse while closed. The open and close sounds play one clip from
 * different sample offsets.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

[RequireComponent (typeof (AudioSource))]
public class Door_Open_Close : MonoBehaviour {
	public GameObject animToTrigger; //specify animations to play inside inspector
	private AnimationState anim;
	private float givenSpeed;
	private bool open = false;
	public bool UsefullLength;
	private AudioSource soundToPlay;
	public AudioMixerGroup door;
	private int playbackPos;
	private int doorTicks = -1;
	

	private bool wasOpen = false;

	private HashSet<GameObject> rejectedObs;
	private HashSet<GameObject> acceptedObs;


	// Use this for initialization
	void Start () 
	{
		soundToPlay = gameObject.GetComponent<AudioSource>();
		rejectedObs = new HashSet<GameObject>();
		acceptedObs = new HashSet<GameObject>();
				
		animToTrigger.GetComponent<Animation>().Play ();
		// The last state enumerated wins, so the Animation should hold a single clip.
		foreach (AnimationState stateItem in animToTrigger.GetComponent<Animation>()){
			anim = stateItem;
		}
		givenSpeed = anim.speed;
		anim.speed = 0;        

	}
	
	// Update is called once per frame
	void Update () 
	{
		playbackPos = soundToPlay.timeSamples;
		if (open)
		{
			if (!UsefullLength)
			{
				if (anim.time > anim.length/2) { anim.speed = 0f;}
				else { anim.speed = givenSpeed; }
			}
			if (UsefullLength)
			{
				if (anim.time >= anim.length - .1f) {anim.speed = 0f;}
				else { anim.speed = givenSpeed; }
			}
			if (playbackPos > 63584) soundToPlay.Stop();
		}
		if (open == false)
		{
			anim.speed = - givenSpeed;
		}
	}

	void FixedUpdate()
	{
		doorTicks--;
		if (doorTicks == 0) closeDoor();
		// Clamping keeps the idle value at exactly -1, which the open check relies on.
		if (doorTicks < -1) doorTicks = -1;
	}
	void OnTriggerStay(Collider other)
	{
		// Each object is classified once and cached, so GetComponent runs only on first contact.
		if(!rejectedObs.Contains(other.gameObject) && !acceptedObs.Contains(other.gameObject))
		{
			CharacterController c = other.gameObject.GetComponent<CharacterController>();
			if(c!=null)
				acceptedObs.Add(other.gameObject);
			else
				rejectedObs.Add(other.gameObject);
		}
		if(acceptedObs.Contains(other.gameObject))
		{
			// doorTicks is -1 only while idle; each stay re-arms it to 10, and FixedUpdate closes
			// the door when it counts down to 0.
			if(doorTicks == -1) 
				openDoor();
			doorTicks = 10;
		}
	}

	private void openDoor()
	{
		if ( !animToTrigger.GetComponent<Animation>().isPlaying) {
			animToTrigger.GetComponent<Animation>().Play();			
		}
		soundToPlay.timeSamples = 0; 
		soundToPlay.outputAudioMixerGroup = door;
		soundToPlay.Play();
		open = true;
	}
	
	private void closeDoor()
	{
		soundToPlay.timeSamples = 67584; 
		soundToPlay.outputAudioMixerGroup = door;
		soundToPlay.Play();
		open = false;
	}

}
