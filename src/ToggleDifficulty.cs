/*
 * Shows On or Off to match the static LevelGenManager.Easy flag; Toggle plays the optional click
 * sound, flips the flag and refreshes both objects.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ToggleDifficulty : MonoBehaviour {

	public GameObject On;
	public GameObject Off;

	public AudioClip ClickSFX;
	public AudioMixerGroup group;

	void Start () 
	{
		UpdateState();
	}

	public void UpdateState()
	{
		On.SetActive(LevelGenManager.Easy);
		Off.SetActive(!LevelGenManager.Easy);
	}

	public void Toggle()
	{
		if(ClickSFX != null)
			Strafe_Utils.PlayAudioAt(ClickSFX,transform.position,0.3f,1000,0,group);
		LevelGenManager.Easy = !LevelGenManager.Easy;
		UpdateState();
	}
}
