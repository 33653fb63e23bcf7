/*
 * Plays a randomly chosen looping spray sound while the particle system runs. Shortly before the
 * particles' duration ends, it switches to a randomly chosen ending clip and later destroys the
 * object. For example, a 5 s duration with offSetEndingInSeconds 1 gives a cut-off at 4 s.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class SpraySoundController : MonoBehaviour {

	public float offSetEndingInSeconds;
	public List<AudioClip> spraySounds = new List<AudioClip>();
	public List<AudioClip> endToSpray = new List<AudioClip>();
    ParticleSystem myParticleSystem;
	protected AudioSource audioSource;
    public AudioMixerGroup group;
	
	AudioClip chosenSpray, chosenEnd;
	
	float myTime,cutOffTime;
	
	bool destruct=false;
	
	void OnEnable()
	{
        if (myParticleSystem == null)
        {
            myParticleSystem = GetComponent<ParticleSystem>();
        }
		if(audioSource == null) {
			audioSource = GetComponent<AudioSource>(); 
		}
        if(group == null)
        {
            group = StrafeMan_Controller.playerComponent.sounds.EnemiesMixer;
        }

		chosenSpray = spraySounds.RandomObject();
		chosenEnd = endToSpray.RandomObject();
		
        StartLoop();
        
        

        myTime = 0;
		cutOffTime = myParticleSystem.duration - offSetEndingInSeconds;
        myParticleSystem.Play();
        destruct = false;
        
        

        
    }

	//destroy when the ending sound is over
	void Update () {
        
		// StartEnding resets myTime, so removal needs the ending clip to have stopped and at least
		// 3 s since it began; an x scale below 0.5 removes the object at once.
		if ( (destruct && !audioSource.isPlaying && myTime > 3)  || transform.localScale.x < 0.5)
        {
            vp_Utility.Destroy(this.gameObject);
        }


		
		
		myTime += Time.deltaTime;

		
		if( myTime > cutOffTime ) 
		{
			// Comparing the clip starts the ending only once. With no ending clip, StartEnding
			// only resets myTime, so destruct stays false.
			if(audioSource.clip != chosenEnd)
				StartEnding();
		}
	}
	
	protected void StartLoop()
	{
		if(chosenSpray == null) { 
			return; 
		}


		audioSource.clip = chosenSpray;
		audioSource.Play();
		audioSource.outputAudioMixerGroup = group;
		audioSource.loop = true;
	}

	protected void StartEnding()
	{
		myTime = 0;
		if(chosenEnd == null) { 
			return; 
		}
		
		
		audioSource.clip = chosenEnd;
		audioSource.Play();
		audioSource.outputAudioMixerGroup = group;
		audioSource.loop = false;
		
		destruct = true;
	}
}
