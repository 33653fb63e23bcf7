/*
 * Bridges the settings code and Unity audio mixers through one static instance. Start registers
 * that instance, reads the exposed MusicVolume and SFXVolume parameters as each channel's ceiling,
 * then asks SettingsController to apply the saved audio settings. The static properties take or
 * return a 0 to 1 level, which the Impl methods scale by that ceiling and write to the mixers in
 * decibels. While a channel is muted, level changes are only stored and are replayed on unmute, so
 * the mute methods must update the mute flag and the saved volume in the order they use.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AudioControllerStrafe : MonoBehaviour {


	/// <summary>
	/// Set by the first Start; every static property checks it and logs a warning instead when it
	/// is still null.
	/// </summary>
	protected static AudioControllerStrafe instance;
	public AudioMixerGroup MusicMixer;
	public AudioMixerGroup SFXMixer;
	public AudioMixerGroup MainMenuMixer;
	public AudioMixerGroup InMenuMixer;
	public AudioMixerGroup LegacySFXMixer;

	/// <summary>
	/// Linear gain of the mixer parameter as authored, e.g. 0 dB gives 1.0 and -6 dB gives about
	/// 0.5; normalized levels are fractions of this gain.
	/// </summary>
	protected float maxMusic;
	protected float maxSFX;
	protected bool musicMuted;
	protected bool sfxMuted;
	/// <summary>
	/// Holds the 0 to 1 level to restore on unmute, and the value reported while muted.
	/// </summary>
	protected float savedSFXVolume;
	protected float savedMusicVolume;

	private void Start ()
	{
		if(instance == null) { instance = this;
		} else { throw new InvalidOperationException ( "We can't have more than one AudioController instance!" ); }
		if(!MusicMixer.audioMixer.GetFloat ( "MusicVolume", out maxMusic )) {
			throw new MemberAccessException ( "MusicVolume paramter on mixer " + MusicMixer + " is not exposed!" );
		}
		// Exposed params are in decibel scale [-80 : 20] so have to find it's decimal value.
		maxMusic = Mathf.Pow(10, maxMusic / 20f);

		if(!SFXMixer.audioMixer.GetFloat ( "SFXVolume", out maxSFX )) {
			throw new MemberAccessException ( "SFXVolume paramter on mixer " + SFXMixer + " is not exposed!" );
		}
		// Exposed params are in decibel scale [-80 : 20] so have to find it's decimal value.
		maxSFX = Mathf.Pow(10, maxSFX / 20f);
		
		// Runs only after both ceilings are known, since the applied volumes are scaled by them.
		SettingsController.ApplyAudioSettings(true);
	}

	public static float MusicVolume
	{
		get
		{
			if(instance != null) {
				return instance.GetNormMusicVolumeImpl ();
			}
			Debug.LogWarning("AudioController is not yet instantiated.");
			// -1 marks that no controller exists and lies outside the normal 0 to 1 range.
			return -1f;
		}
		set
		{
			if (instance != null) {
				instance.SetNormMusicVolumeImpl (value);
			}else { Debug.LogWarning ("AudioController is not yet instantiated."); }
		}
	}

	public static float SFXVolume
	{
		get
		{
			if(instance != null) {
				return instance.GetNormSFXVolumeImpl ();
			}
			Debug.LogWarning("AudioController is not yet instantiated.");
			return -1f;
		}
		set
		{ if (instance != null) {
				instance.SetNormSFXVolumeImpl (value);
			}else { Debug.LogWarning ("AudioController is not yet instantiated."); }
		}
	}
	public static bool MuteMusic
	{
		get
		{
			if(instance != null) {
				return instance.musicMuted;
			}
			Debug.LogWarning("AudioController is not yet instantiated.");
			return false;
		}
		set
		{ if (instance != null) {
				instance.MuteMusicImpl (value);
			}else { Debug.LogWarning ("AudioController is not yet instantiated."); }
		}
	}
	public static bool MuteSFX
	{
		get
		{
			if(instance != null) {
				return instance.sfxMuted;
			}
			Debug.LogWarning("AudioController is not yet instantiated.");
			return false;
		}
		set
		{ if (instance != null) {
				instance.MuteSFXImpl (value);
			}else { Debug.LogWarning ("AudioController is not yet instantiated."); }
		}
	}

	public static bool Mute
	{
		get
		{
			if(instance != null) {
				// Reports muted only when both channels are muted.
				return instance.sfxMuted && instance.musicMuted;
			}
			Debug.LogWarning("AudioController is not yet instantiated.");
			return false;
		}
		set
		{ if (instance != null) {
				instance.MuteImpl (value);
			}else { Debug.LogWarning ("AudioController is not yet instantiated."); }
		}
	}

	// ┌──────────────────────────────────────────────────────────────────────────────┐
	// │ .Impl functions                                                              │
	// └──────────────────────────────────────────────────────────────────────────────┘
	private float ToDecibel(float linearVal)
	{
		// log10(0) is negative infinity, so a zero level clamps to the -80 dB floor; a level of
		// 0.5 gives about -6 dB.
		return Mathf.Clamp(20f * Mathf.Log10(linearVal), -80f, 20f);
	}
	
	private void SetNormMusicVolumeImpl (float val)
	{
		if(!musicMuted) {
			// With maxMusic at 1.0, a value of 0.5 becomes gain 0.5 and is written as about -6.02
			// dB; values outside 0 to 1 are clamped first.
			var absVal = maxMusic * Mathf.Clamp01 ( val );
			MusicMixer.audioMixer.SetFloat ( "MusicVolume", ToDecibel(absVal) );
		} else {
			savedMusicVolume = Mathf.Clamp01 ( val );
		}
	}
	
	private void SetNormSFXVolumeImpl (float val)
	{
		if(!sfxMuted) {
			var absVal = maxSFX * Mathf.Clamp01 ( val );
			SFXMixer.audioMixer.SetFloat ( "SFXVolume", ToDecibel(absVal) );
			MainMenuMixer.audioMixer.SetFloat("MainMenuVolume", ToDecibel(absVal));
			// The in-menu group sits 20 dB lower than the other groups, which is one tenth of
			// their amplitude.
			InMenuMixer.audioMixer.SetFloat("InMenuVolume", ToDecibel(absVal) - 20f);
			LegacySFXMixer.audioMixer.SetFloat("SoundVolume", ToDecibel(absVal));
		} else {
			savedSFXVolume = Mathf.Clamp01 ( val );
		}
	}

	private float GetNormMusicVolumeImpl ()
	{
		if (!musicMuted) {
			float val;
			MusicMixer.audioMixer.GetFloat ( "MusicVolume", out val );
			val = Mathf.Pow ( 10, val / 20f );
			// Reverses the setter's conversion. After a set of 0 the mixer holds -80 dB, so this
			// returns 0.0001 divided by the ceiling rather than exactly 0.
			return val / instance.maxMusic;
		} else {
			return savedMusicVolume;
		}
	}

	private float GetNormSFXVolumeImpl ()
	{
		if (!sfxMuted) {
			float val;
			SFXMixer.audioMixer.GetFloat ( "SFXVolume", out val );
			val = Mathf.Pow ( 10, val / 20f );
			return val / instance.maxSFX;
		} else {
			return savedSFXVolume;
		}
	}
	
	private void MuteImpl (bool _mute)
	{
		if(_mute) {
			// The master listener volume is zeroed as well as the per-channel mixers.
			AudioListener.volume = 0f;
		} else {
			AudioListener.volume = 1f;
		}
		
		MuteMusicImpl( _mute );
		MuteSFXImpl( _mute );
	}
	
	private void MuteMusicImpl (bool _mute)
	{
		// they are already muted/unmuted.
		if(_mute == musicMuted) { return; }

		if (_mute) {
			// Saves the level while the channel is still unmuted, so the getter reads the mixer.
			// It writes 0 before setting the flag so that the setter actually applies it.
			savedMusicVolume = GetNormMusicVolumeImpl ();
			SetNormMusicVolumeImpl ( 0f );
			musicMuted = _mute;
		} else {
			// The flag is cleared first; otherwise the setter would only store the value again
			// instead of writing it to the mixer.
			musicMuted = _mute;
			SetNormMusicVolumeImpl ( savedMusicVolume );
		}
	}
	
	private void MuteSFXImpl (bool _mute)
	{
		// they are already muted/unmuted.
		if(_mute == sfxMuted) { return; }

		if (_mute) {
			savedSFXVolume = GetNormSFXVolumeImpl ();
			SetNormSFXVolumeImpl ( 0f );
			sfxMuted = _mute;
		} else {
			sfxMuted = _mute;
			SetNormSFXVolumeImpl ( savedSFXVolume );
		}
	}
}
