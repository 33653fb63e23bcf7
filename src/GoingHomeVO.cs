/*
 * Plays a voice-over with subtitles once, started either by the player's root entering the trigger
 * or by ForceTrigger. Used ensures the two entry points start it at most once between them, and
 * the clip waits behind any dialogue GoingHome already holds.
 */
using UnityEngine;
using System.Collections;

public class GoingHomeVO : MonoBehaviour {	

	public float Delay; //Time to wait to play the VO
	public string Subtitle; //The subtitle to display

	public AudioClip VoiceOver; //The VoiceOver to play
	public AudioClip FollowUpVoice; //the second part of a two-part VO

	public string FollowUpSubtitle; //Second subtitle to display

	AudioSource Player; // AudioSource this script is attached to on the object
	bool Used;

	public string AddItemToInventory;
	public GameObject DestroyThisObject;
	public GHGarbageBin SetBinUsable;
    public bool DontDestroyThisObject;

	void Start() {
		Player = GetComponent<AudioSource>();

		if(transform.childCount > 0 && transform.GetChild(0).gameObject.name == "Cube")
			Destroy(transform.GetChild(0).gameObject);
	}

	void OnTriggerEnter(Collider col) {

		if(!Used && col.transform.root.tag == "Player") {
			StartCoroutine(PlayAudio());
			
			if(SetBinUsable != null)
				SetBinUsable.Usable = true;

			Used = true;
		}
	}

	public void ForceTrigger() {
		if(!Used) {
			StartCoroutine(PlayAudio());
			
			if(SetBinUsable != null)
				SetBinUsable.Usable = true;
			
			Used = true;
		}
    }

	IEnumerator PlayAudio() {

		// When another dialogue is current, the delay is raised to at least 1.5 s and the
		// coroutine waits until that dialogue clears.
		if (GoingHome.TheGoingHome.HasCurrentDialogue ()) {

			if(Delay < 1.5f)
				Delay = 1.5f;
			
			while (GoingHome.TheGoingHome.HasCurrentDialogue ()) {
				yield return new WaitForFixedUpdate ();
			}
		}

		GoingHome.TheGoingHome.CurrentDialogue = Player;
		yield return new WaitForSeconds (Delay);
		Player.clip = VoiceOver;
		Player.Play ();

		if (AddItemToInventory != string.Empty) {
			GoingHome.TheGoingHome.AddItem (AddItemToInventory);
		}

		Destroy (DestroyThisObject);

		SubtitlesController.TheSubtitlesController.SetText (Subtitle, Player, 0, 0);

		while (Player.isPlaying && GoingHome.TheGoingHome.Paused == false) {
			yield return new WaitForFixedUpdate ();
		}
		
		if (FollowUpVoice != null) {

			// CurrentDialogue is cleared so the restarted coroutine does not wait on this one. The
			// new coroutine runs only as far as its first WaitForSeconds, so FollowUpVoice and
			// Subtitle are set before it resumes. When it resumes, it shows FollowUpSubtitle and,
			// finding FollowUpVoice null, ends the chain.
			GoingHome.TheGoingHome.CurrentDialogue = null;
			VoiceOver = FollowUpVoice;

			StartCoroutine (PlayAudio ());

			FollowUpVoice = null;
			Subtitle = FollowUpSubtitle;
        }
        else if (!DontDestroyThisObject) {
			Destroy(gameObject);
		}
	}
}
