/*
 * Animates collected letters. Each pickup starts a coroutine that waits for any running letter
 * animation to finish. It then grows the matching center letter, shrinks it to nothing, and scales
 * the small letter up from zero. Self is set on enable for access from other code, and
 * ShowingLetter lets only one animation run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StrafeLetters : MonoBehaviour
{
	public static StrafeLetters Self;

	public Image[] Letters;
	public Image[] CenterLetters;
	private bool ShowingLetter = false;
	public float CenterLetterStartingScale = 3.5f;
	public float CenterLetterTargetScale = 5f;
	public float CenterScaleSpeed = 0.05f;
	public float LetterScaleSpeed = 0.05f;

	void OnEnable ()
	{
		Self = this;
		ShowingLetter = false;
	}

	/// <summary>
	/// Hides only the small letters; the center letters hide themselves after their animation.
	/// </summary>
	public void RemoveLetters ()
	{
		for (int l = 0; l < Letters.Length; l++)
		{
			Letters[l].enabled = false;
		}
	}

	public void LetterPickup(int letter)
	{
		StartCoroutine(ShowLetter(letter));
	}

	IEnumerator ShowLetter(int letter)
	{
		while (ShowingLetter == true)
		{
			yield return new WaitForFixedUpdate();
		}
		ShowingLetter = true;
		// Vector3.zero times any number is zero, so the center letter starts invisible.
		CenterLetters[letter].transform.localScale = Vector3.zero * CenterLetterStartingScale;
		CenterLetters[letter].enabled = true;
		// The lerp starts at start/target rather than 0. With the defaults that is 3.5 / 5 = 0.7,
		// so the first step jumps to about 3.5 + 0.7 * 1.5 = 4.55.
		float scaleTimer = CenterLetterStartingScale / CenterLetterTargetScale;
		while (CenterLetters[letter].transform.localScale.x < CenterLetterTargetScale)
		{
			yield return new WaitForFixedUpdate();
			scaleTimer += Time.deltaTime * CenterScaleSpeed;
			// Lerp clamps t at 1, so the scale reaches the target exactly and the loop ends.
			CenterLetters[letter].transform.localScale = Vector3.Lerp(Vector3.one * CenterLetterStartingScale, Vector3.one * CenterLetterTargetScale, scaleTimer);
		}
		scaleTimer = 0f;
		CenterLetters[letter].transform.localScale = Vector3.one * CenterLetterTargetScale;
		while (CenterLetters[letter].transform.localScale.x > 0f)
		{
			yield return new WaitForFixedUpdate();
			scaleTimer += Time.deltaTime * CenterScaleSpeed;
			CenterLetters[letter].transform.localScale = Vector3.Lerp(Vector3.one * CenterLetterTargetScale, Vector3.zero, scaleTimer);
		}
		CenterLetters[letter].transform.localScale = Vector3.zero;
		CenterLetters[letter].enabled = false;

		Letters[letter].transform.localScale = Vector3.zero;
		Letters[letter].enabled = true;
		scaleTimer = 0f;
		while (Letters[letter].transform.localScale.x < 1f)
		{
			yield return new WaitForFixedUpdate();
			scaleTimer += Time.deltaTime * LetterScaleSpeed;
			Letters[letter].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, scaleTimer);
		}
		Letters[letter].transform.localScale = Vector3.one;
		// Clears the lock so the next waiting pickup can start.
		ShowingLetter = false;
	}
}
