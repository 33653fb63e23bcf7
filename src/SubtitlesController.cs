/*
 * Shows a localized subtitle line and holds it for a set time or until its voice source stops. It
 * then fades the line out. Each SetText stops the previous routine, so only the latest line is
 * shown. With subtitles off and the language English, nothing starts and Update keeps the text
 * empty; other languages always show subtitles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubtitlesController : MonoBehaviour
{
	public static SubtitlesController TheSubtitlesController;

	[HideInInspector]
	public Text MyText;

	private IEnumerator CurrentRoutine;

	void Start ()
	{
		MyText = GetComponentInChildren<Text>();
		TheSubtitlesController = this;
	}

	//inputs can be empty
	public void SetText(string val, AudioSource voice = null, float manualTimer = 0, float delay = 0)
	{		
		if(CurrentRoutine != null)
		{
			StopCoroutine(CurrentRoutine);
		}

		if(!SettingsController.Subtitles && SettingsController.LanguageString == "en")
		{
			return;
		}

		CurrentRoutine = ShowText(val, voice, manualTimer, delay);
		StartCoroutine(CurrentRoutine);
	}

	void Update()
	{
		if(!SettingsController.Subtitles && SettingsController.LanguageString == "en")
		{
			if(CurrentRoutine != null)
			{
				StopCoroutine(CurrentRoutine);
			}
			MyText.text = string.Empty;
		}
	}

	IEnumerator ShowText (string val, AudioSource voice = null, float manualTimer = 0, float delay = 0)
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		MyText.color = new Color (1, 1, 1, 1);
		MyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(val);
		if (voice == null)
		{
			// With no voice, the line stays for manualTimer seconds; the default of 0 means it
			// starts fading at once.
			yield return new WaitForSeconds(manualTimer);
		}
		else
		{
			while (true)
			{
				yield return new WaitForFixedUpdate();

				// The line is held while the game is paused, even if the voice has stopped. It
				// ends when the voice is gone, has no clip, or stops while not paused.
				if (voice == null || ((!voice.isPlaying && !GoingHome.TheGoingHome.Paused) || voice.clip == null))
				{
					break;
				}
			}
		}

		// Alpha falls by 0.01 per fixed step, so a full fade takes about 100 steps.
		while (MyText.color.a > 0f)
		{
			yield return new WaitForFixedUpdate();
			MyText.color = new Color (1, 1, 1, MyText.color.a - 0.01f);
		}
	}
}
