/*
 * Shows a loading bar sized by the level generator's progress, an animated localized status text,
 * and a looping non-spatial sound that lasts while the object is enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour {
	public RectTransform Bar;
	public Text Connecting;

	public float TimeBetweenDots = 0.25f;

	void OnEnable()
	{
		StartCoroutine (AnimateLoadingText ());
		Debug.Log ("Volume " + AudioListener.volume);
		Audio = Strafe_Utils.PlayAudioAt (LoadingSFX, StrafeMan_Controller.playerComponent.transform.position, 1f, 1f, 0f, Mixer);
		Bar.sizeDelta = new Vector2 (0, Bar.rect.height);
		// The bar starts at zero width at x -316.6, the same x that Update computes at zero
		// progress: -7.6 - 618/2.
		Bar.localPosition = new Vector2 (-316.6f, Bar.localPosition.y);
		Audio.spatialBlend = 0;
		Audio.loop = true;
	}
	void OnDisable()
	{
		if (Audio != null) 
		{
			Destroy (Audio);
		}
	}

	public AudioClip LoadingSFX;
	public AudioMixerGroup Mixer;
	AudioSource Audio;

	void Update()
	{
		float evaluation = (float)LevelGenManager.TheLevelGenManager.GetCurrentStep / (float)LevelGenManager.TheLevelGenManager.GetTotalSteps;
		Bar.sizeDelta = new Vector2 (618 * evaluation, Bar.rect.height);
		// Keeps the bar centered on its growing width. At half progress the width is 309 and x is
		// -7.6 - 154.5 = -162.1.
		Bar.localPosition = new Vector2 (-7.6f - (618 - 618 * evaluation)/2f, Bar.localPosition.y);
	}

	IEnumerator AnimateLoadingText()
	{
		// Cycles from zero to three dots after the localized text and holds the three-dot state
		// twice as long before restarting.
		while (true) 
		{
			Connecting.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0442");
			yield return new WaitForSeconds (TimeBetweenDots);
			Connecting.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0442") + ".";
			yield return new WaitForSeconds (TimeBetweenDots);
			Connecting.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0442") + "..";
			yield return new WaitForSeconds (TimeBetweenDots);
			Connecting.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("0442") + "...";
			yield return new WaitForSeconds (TimeBetweenDots*2f);

		}
	}
}
