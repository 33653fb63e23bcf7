/*
 * Plays a randomly varied groan from groans while the player is in the Icarus zone and the music
 * is not on its Icarus track, with a random 30 to 120 second wait before each one.
 */
using UnityEngine;
using UnityEngine.Audio;

public class IcarusGroans : MonoBehaviour {

	public AudioClip[] groans;
	public AudioMixerGroup groanGroup;
	AudioSource groan;
	bool betweenClips;

	void Start () {
		groan = GetComponent<AudioSource>();
	}

	void Update () {
				
		if( StrafeMan_Controller.CurrentZone == StrafeMan_Controller.Zone.Icarus ){
			if( MusicController.TheMusicController.CurrentTrackZone != MusicController.Zone.Icarus ){
				// betweenClips stops a new wait from being scheduled each frame until playClip has
				// run and cleared it.
				if( !betweenClips ){
					// Invoke finds the method by its name, so renaming playClip stops the groans.
					Invoke("playClip", Random.Range(30.0f, 120.0f));
					betweenClips = true;
				}
			}
		}

	}

	public void playClip()
	{
		groan.spread = 360.0f;
		groan.clip = groans[Random.Range(0, groans.Length)];
		groan.panStereo = Random.Range(-0.8f, 0.8f);
		groan.volume = Random.Range(0.25f, 0.5f);
		groan.pitch = Random.Range(0.8f, 1.2f);
		groan.outputAudioMixerGroup = groanGroup;
		groan.Play();
		betweenClips = false;
	}
}
