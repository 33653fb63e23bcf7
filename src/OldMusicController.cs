/*
 * Crossfades between the game-loop audio from teleportActions and the merchant sounds as the
 * player passes the Enter and Exit triggers. Enter fades the game loop out and the merchant audio
 * in. A later Exit does the reverse, and then both flags and triggers are reset so the cycle can
 * repeat. Every fade changes the volume once per 0.05 s: up by 0.02 until it passes 0.75, or down
 * by 0.04 until it reaches 0, then pauses the source.
 */
using UnityEngine;
using System.Collections;

public class OldMusicController : MonoBehaviour {

	public TriggerActivated Enter;
	public TriggerActivated Exit;

	public bool wasEnter = false;
	public bool wasExit = false;
    public AudioSource merchantSounds;

	teleportActions actions;

    private bool firstFrame = true;

	void Start () {
		//this is used for keeping track of when the player is in the merchant room, put it in start to keep it happy.
		actions = FindObjectOfType<teleportActions>();
	}
	
	void Update () {

        // Keeps searching for teleportActions on each frame until one is found.
        if (actions == null)
        {
            actions = FindObjectOfType<teleportActions>();
            firstFrame = false;
        }

        if (Exit == null){
			return;
		}

		// Exit only counts after Enter; otherwise the Exit trigger is cleared, so passing it first
		// is ignored.
		if (Exit.triggered == true && wasExit == false && wasEnter == true){
			wasExit = true;
			// Stops the fades still running so opposite fades don't change the same source
			// together.
			StopAllCoroutines();

			if (actions != null)
			{
				actions.gameLoop.Play();
				StartCoroutine(fadeIn1());
			}
			
            StartCoroutine(fadeOut2());
		}else{
			Exit.triggered = false;
		}

		// After an exit, both flags and triggers are reset in the same frame.
		if (wasEnter == true && wasExit == true){
			Enter.triggered = false;
			Exit.triggered = false;
			wasEnter = false;
			wasExit = false;
		}

		if (Enter.triggered == true && wasEnter == false){
			wasEnter = true;
			
            if (actions != null)
            {
                StartCoroutine(fadeOut1());
			}

			merchantSounds.Play();
            StartCoroutine(fadeIn2());
		}
	}

	/// <summary>
	/// From silence it passes 0.75 after 38 steps (0.76), about 1.9 s, and is then held at 0.75.
	/// </summary>
	public IEnumerator fadeIn1(){
		bool stillLooping = true;
		actions.gameLoop.Play();
		while (stillLooping){
            Debug.Log("fadein1");
            actions.gameLoop.volume += .02f;
			yield return new WaitForSeconds(.05f);
			if (actions.gameLoop.volume > .75f){
				actions.gameLoop.volume = .75f;
				stillLooping = false;
			}
		}
	}

	/// <summary>
	/// From 0.75 it reaches 0 after about 19 steps, close to 1 s.
	/// </summary>
	public IEnumerator fadeOut1(){
		bool stillLooping = true;
		while (stillLooping){
            Debug.Log("fadeOut1");
            actions.gameLoop.volume -= .04f;
			yield return new WaitForSeconds(.05f);
			if (actions.gameLoop.volume <= 0f){
				actions.gameLoop.volume = 0f;
				actions.gameLoop.Pause();
				stillLooping = false;
			}
		}
	}

	public IEnumerator fadeIn2(){
		bool stillLooping = true;
		merchantSounds.Play();
		while (stillLooping){
            Debug.Log("fadeIn2");
            merchantSounds.volume += .02f;
			yield return new WaitForSeconds(.05f);
			if (merchantSounds.volume > .75f){
				merchantSounds.volume = .75f;
				stillLooping = false;
			}
		}
	}

	public IEnumerator fadeOut2(){
		bool stillLooping = true;
		while (stillLooping){
            Debug.Log("fadeOut2");
            merchantSounds.volume -= .04f;
			yield return new WaitForSeconds(.05f);
			if (merchantSounds.volume <= 0f){
				merchantSounds.volume = 0f;
				merchantSounds.Pause();
				stillLooping = false;
			}
		}
	}
}
