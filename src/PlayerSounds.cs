/*
 * Plays the player's voice for jumps and landings. Each sound is a random clip from an array
 * chosen by the gender setting, at the configured voice pitch. When the object's root is the
 * original strafeman and the run mod is IAmJoby, the IAmJoby arrays are used instead, at pitch 1.
 * Awake caches the event handler. OnEnable and OnDisable register and unregister this component
 * with it, which is how the handler reaches OnStart_Jump and OnMessage_FallImpact. Soft landings
 * reuse the land source on this object. Fall-damage cries are spawned at the player's position
 * through Strafe_Utils.PlayAudioAt.
 */
using UnityEngine;
using System;
using DG.Tweening;
using DG;
using UnityEngine.UI;
using UnityEngine.Audio;

public class PlayerSounds : MonoBehaviour {
	public AudioSource jump;
	public AudioClip[] jumpFemale;
	public AudioClip[] jumpMale;
	public AudioClip[] jumpJoby;
	public AudioSource land;
	public AudioClip[] landFemale;
	public AudioClip[] landMale;
	public AudioClip[] landJoby;
	public AudioSource landFar;
	public AudioClip[] fallDamLightClips;
	public AudioClip[] fallDamLightClipsFemale;
	public AudioClip[] fallDamLightClipsJoby;
	public AudioClip[] fallDamHeavyClips;
	public AudioClip[] fallDamHeavyClipsFemale;
	public AudioClip[] fallDamHeavyClipsJoby;
	public AudioMixerGroup group;
	public AudioClip thrusters;
	public AudioClip goombaStomp;
	public AudioClip regenStart;
	public AudioClip regenEnd;
	public AudioClip retroRockets;
	public AudioClip shotgunJump;
	public AudioClip[] waterFootsteps;
	public AudioClip waterLand;
	public AudioClip waterOut;
	public AudioClip goreFootsteps;
	public AudioClip goreLand;
	public AudioClip goreOut;
	public AudioClip FinishLine;
	public AudioMixerGroup EnvironmentReactions;
	public AudioMixerGroup AmbienceMixer;
	public AudioMixerGroup PlayerWeapons;
	public AudioMixerGroup MainMenuMixer;
	public AudioMixerGroup EnemiesMixer;
	public AudioMixerGroup MusicMixer;
	
	/// <summary>
	/// Set in Awake from this same transform. If no handler is found it stays null, and
	/// registration is then skipped.
	/// </summary>
	private vp_FPPlayerEventHandler m_Player = null;
	/// <summary>
	/// Swallows the first landing in the soft band (above 0.02 and below 0.25). Nothing here sets
	/// it back to true.
	/// </summary>
	public bool firstFall = true;
	
	// Use this for initialization
	void Start () {
		land.volume = 0.5f;
	}
	
	/// <summary>
	/// Unity runs Awake before OnEnable, so m_Player is already cached when OnEnable tries to
	/// register.
	/// </summary>
	void Awake () {
		m_Player = transform.GetComponent<vp_FPPlayerEventHandler>();
	}
	
	protected virtual void OnEnable(){
		
		if(m_Player != null)
			m_Player.Register(this);			
		
	}
	
	protected virtual void OnDisable(){
		
		if(m_Player != null)
			m_Player.Unregister(this);			
		
	}
	
	/// <summary>
	/// Any gender value other than "Male" falls through to the female clips. Random.Range with ints
	/// excludes the upper bound, so the index runs from 0 to Length-1. Each array needs at least
	/// one clip, since Range(0,0) returns 0 and indexing would then fail.
	/// </summary>
	void OnStart_Jump(){
		if(SettingsController.gender == "Male"){
			jump.clip = jumpMale[UnityEngine.Random.Range(0,jumpMale.Length)];
		}else{
			jump.clip = jumpFemale[UnityEngine.Random.Range(0,jumpFemale.Length)];
		}
		jump.pitch = SettingsController.voicePitch;
		
		// The IAmJoby override runs after the gender choice, so it replaces both the clip and the
		// pitch.
		if(transform.root == StrafeMan_Controller.OriginalStrafeman.transform && LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby){
			jump.pitch = 1f;
			jump.clip = jumpJoby[UnityEngine.Random.Range(0,jumpJoby.Length)];
		}
		
		jump.Play();
	}
	
	/// <summary>
	/// The impact value is split into bands. Above 0.02 and below 0.25 gives a plain landing; 0.25
	/// up to 0.5 gives a light-damage cry; 0.5 or more gives a heavy one. Values of 0.02 or less
	/// play nothing. For example, f = 0.3 takes the light branch.
	/// </summary>
	void OnMessage_FallImpact(float f){
		
		if(f > 0.02f && f < 0.25){
			
			// The very first soft landing only clears the flag and plays nothing. Impacts in the
			// damage bands never touch the flag.
			if(firstFall){
				firstFall = false;
				return;
			}
			if(SettingsController.gender == "Male"){
				land.clip = landMale[UnityEngine.Random.Range(0,landMale.Length)];
			}else{
				land.clip = landFemale[UnityEngine.Random.Range(0,landFemale.Length)];
			}
			land.pitch = SettingsController.voicePitch;
			if(transform.root == StrafeMan_Controller.OriginalStrafeman.transform && LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby){
				land.pitch = 1f;
				land.clip = landJoby[UnityEngine.Random.Range(0,landJoby.Length)];
			}
			land.Play();
		}else if(f >= 0.25 && f < 0.5){
			
			AudioClip clipUse;
			if(SettingsController.gender == "Male"){
				clipUse = fallDamLightClips[UnityEngine.Random.Range(0,fallDamLightClips.Length)];
			}else{
				clipUse = fallDamLightClipsFemale[UnityEngine.Random.Range(0,fallDamLightClipsFemale.Length)];
			}
			float pitchUse = SettingsController.voicePitch;
			if(transform.root == StrafeMan_Controller.OriginalStrafeman.transform && LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby){
				pitchUse = 1f;
				clipUse = fallDamLightClipsJoby[UnityEngine.Random.Range(0,fallDamLightClipsJoby.Length)];
			}
			
			// Passes a narrow pitch band of 0.02 centred on the chosen pitch; for pitch 1 that is
			// 0.99 and 1.01.
			Strafe_Utils.PlayAudioAt(clipUse,transform.position,1f,1f,0f,group,true,pitchUse-0.01f,pitchUse+0.01f);
		}else if(f >= 0.5){
			
			AudioClip clipUse;
			if(SettingsController.gender == "Male"){
				clipUse = fallDamHeavyClips[UnityEngine.Random.Range(0,fallDamHeavyClips.Length)];
			}else{
				clipUse = fallDamHeavyClipsFemale[UnityEngine.Random.Range(0,fallDamHeavyClipsFemale.Length)];
			}
			float pitchUse = SettingsController.voicePitch;
			if(transform.root == StrafeMan_Controller.OriginalStrafeman.transform && LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby){
				pitchUse = 1f;
				clipUse = fallDamHeavyClipsJoby[UnityEngine.Random.Range(0,fallDamHeavyClipsJoby.Length)];
			}
			
			Strafe_Utils.PlayAudioAt(clipUse,transform.position,1f,1f,0f,group,true,pitchUse-0.01f,pitchUse+0.01f);
		}
		
	}
}
