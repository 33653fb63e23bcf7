/*
 * Reveals a list of sprite words one at a time, typewriter style. A random clip plays on every
 * frame change, and random stalls make the pace uneven. After the last word the object lingers for
 * lingerTime and then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Luft_MissionText : MonoBehaviour {

	public List<SpriteAnimator> Words = new List<SpriteAnimator>();
	public List<AudioClip> Clips = new List<AudioClip>();
	public int frameRate = 5;
	private float currentLinger=0f;
	public float pauseChance = .5f;
	public float lingerTime = 1f;
	private int currentWord = 0;

	private int prevFrame = 0;

	// Use this for initialization
	void Start () {

		foreach(SpriteAnimator s in Words) {
			s.GetComponent<SpriteRenderer>().enabled = false;
		}

			// Words must be non-empty, or this index throws.
			Words[currentWord].Play();

	}
	
	// Update is called once per frame
	void Update () {
		if (currentWord < Words.Count) {
			Words[currentWord].myRenderer.enabled = true;
			updateText();
		} else {
			currentLinger += Time.deltaTime;

			if(currentLinger > lingerTime) {
				Destroy(gameObject);
			}
		}
	}

	public void updateText() {

		SpriteAnimator currentWordAnim = Words[currentWord];
		currentWordAnim.getCurrentAnim().FrameRate = frameRate;
		
		
		
		

		// The prevFrame comparison plays one random clip per frame advance rather than one per
		// update.
		if(prevFrame != currentWordAnim.getCurrentAnim().getCurrentFrameIdex()) {
			GetComponent<AudioSource>().clip = vp_Utility.RandomObject(Clips);
			GetComponent<AudioSource>().Play();
		}

		if(Random.value < pauseChance) {
			float a = currentWordAnim.getCurrentAnim().getDeltaHolder();
			
			// With chance pauseChance, the frame's time accumulator is pushed back by this
			// update's delta, stalling the current frame to make the stutter.
			currentWordAnim.getCurrentAnim().setDeltaHolder(a-Time.deltaTime);
		}

		float frameHoldTime = 1f / frameRate;


		// Moves on only after the last frame has been held for a full frame time, for example 0.2
		// s at frameRate 5.
		if(currentWordAnim.getCurrentAnim().getDeltaHolder() > frameHoldTime && currentWordAnim.getCurrentAnim().getCurrentFrameIdex()==currentWordAnim.getCurrentAnim().Sprites.Count-1) {
			NextWord();
		}

		prevFrame = currentWordAnim.getCurrentAnim().getCurrentFrameIdex();
	}

	public void NextWord() {

		currentWord++;
		
		if(currentWord<Words.Count) {
			Words[currentWord].myRenderer.enabled = true;
			Words[currentWord].Play();
		}
	}
}
