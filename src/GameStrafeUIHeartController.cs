/*
 * Draws a row of heart images for health and fades a full-screen image to or from black. Awake
 * must run before UpdateHearts because it creates the heart list and hides the template.
 * UpdateHearts clones the template until the list matches the floored max health, then gives each
 * heart a sprite and position. The list never shrinks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStrafeUIHeartController : MonoBehaviour
{
	public Sprite FullHeart;
	public Sprite HalfHeart;
	public Sprite EmptyHeart;

	public Image FadeImage;
	public Image FirstHeart;
	private List<Image> m_extantHearts;

	private void Awake()
	{
		this.m_extantHearts = new List<Image>();
		// The template stays hidden and serves only as the source for clones, each of which is
		// enabled on its own.
		this.FirstHeart.enabled = false;
	}

	public void FadeToBlack(float duration, bool reverse = false)
	{
		base.StartCoroutine(this.FadeToBlackCR(duration, reverse));
	}

	private IEnumerator FadeToBlackCR(float duration, bool reverse = false)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += GameManager.INVARIANT_DELTA_TIME;
			float t = elapsed / duration;
			if (reverse)
			{
				t = 1f - t;
			}
			this.FadeImage.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), t);
			yield return null;
		}
		// Lerp clamps t, so a forward fade ends fully black. Only a reverse fade is forced to
		// exactly transparent after the loop.
		if (reverse)
		{
			this.FadeImage.color = new Color(0f, 0f, 0f, 0f);
		}
		yield break;
	}

	public void UpdateHearts(HealthHaver hh)
	{
		float currentHealth = hh.GetCurrentHealth();
		int fullHearts = Mathf.FloorToInt(currentHealth);
		int maxHearts = Mathf.FloorToInt(hh.GetMaxHealth());
		// Example: health 3.5 gives fullHearts 3 and hasHalfHeart true, so index 3 shows the half
		// sprite.
		bool hasHalfHeart = fullHearts < currentHealth;
		for (int i = 0; i < maxHearts; i++)
		{
			if (i >= this.m_extantHearts.Count)
			{
				Image newHeart = ((GameObject)UnityEngine.Object.Instantiate(this.FirstHeart.gameObject, this.FirstHeart.transform.position, Quaternion.identity)).GetComponent<Image>();
				newHeart.enabled = true;
				this.m_extantHearts.Add(newHeart);
				newHeart.transform.parent = this.FirstHeart.transform.parent;
				newHeart.transform.SetAsFirstSibling();
				newHeart.transform.localScale = Vector3.one;
			}
		}
		for (int j = 0; j < this.m_extantHearts.Count; j++)
		{
			if (j < fullHearts)
			{
				this.m_extantHearts[j].sprite = this.FullHeart;
			}
			else if (j == fullHearts && hasHalfHeart)
			{
				this.m_extantHearts[j].sprite = this.HalfHeart;
			}
			else
			{
				this.m_extantHearts[j].sprite = this.EmptyHeart;
			}
			// Heart j sits at x = 50 + 100j (index 2 at 250) and y = -50, recomputed on every
			// call.
			this.m_extantHearts[j].rectTransform.localPosition = new Vector2(50f + (float)j * 100f, -50f);
		}
	}
}
