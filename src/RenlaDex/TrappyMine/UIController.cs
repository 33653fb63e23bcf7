/*
 * Draws the HUD with sprite digits: score, clock, bomb count, combo and depth each become a
 * zero-padded decimal string whose characters index a sprite array. Update fades the combo display
 * as its timer runs down, and two coroutines blink the clock and combo digits while their flags
 * stay true, so clearing a flag from UpdateClock, UpdateCombo or LockCombo ends the blinking.
 * Blinking and fading stop once the game controller reports game over.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class UIController : MonoBehaviour
	{
		private static UIController instance;

		public static UIController Instance
		{
			get
			{
				if(instance == null)
				{
					instance = FindObjectOfType<UIController>();
				
					if(instance == null)
						Debug.LogError("No instance of UIController found");
				}
			
				return instance;
			}
		}
	    
		[SerializeField]
		private SpriteRenderer[] scoreDigitRenderers;
		[SerializeField]
		private Sprite[] smallDigitSprites;
		[SerializeField]
		private SpriteRenderer[] clockDigitRenderers;
		[SerializeField]
		private Sprite[] largeDigitSprites;
		[SerializeField]
		private SpriteRenderer bombDigitRenderer;
		[SerializeField]
		private GameObject comboGroup;
		[SerializeField]
		private SpriteRenderer[] comboDigitRenderers;
		[SerializeField]
		private SpriteRenderer comboXRenderer;
		[SerializeField]
		private SpriteRenderer[] depthDigits;
		[SerializeField]
		private Sprite[] depthSprites;
	    
		private bool clockFlashing;
		private bool comboFlashing;

		[SerializeField]
		private float flashInterval = 0.1f;
		private Color comboColor = Color.white;
		private WaitForSeconds waitForFlashInterval;
		private bool comboLocked;
		private int currentDepth;
		private float comboDuration;
		private float currentComboTime;
		private float currentFlashInterval;
	    
		private void Awake()
		{
			// The wait is built once, so changing flashInterval after Awake does not change the
			// blink rate.
			waitForFlashInterval = new WaitForSeconds(flashInterval);
		}

		public void Start()
		{
			comboGroup.SetActive(false);
			UpdateScore(0);
			UpdateClock(30);
		}
	
		public void UpdateScore(int score)
		{
			// The score is zero-padded to the number of digit renderers. A score with more digits
			// than that shows as all nines.
			string sScore = score.ToString("D" + scoreDigitRenderers.Length);
			if(sScore.Length > scoreDigitRenderers.Length)
				sScore = new string('9', scoreDigitRenderers.Length);
			char[] chars = sScore.ToCharArray();
		
			for(int i = 0; i < chars.Length; ++i)
			{
				int charValue = 0;
				int.TryParse(chars[i].ToString(), out charValue);
				scoreDigitRenderers[i].sprite = smallDigitSprites[charValue];
			}
		}
	
		public void UpdateClock(int seconds)
		{
			// Under ten seconds blinking starts once, the flag keeping later calls from starting a
			// second coroutine; ten or more clears it.
			if(seconds < 10)
			{
				if(!clockFlashing)
					StartCoroutine(FlashClock());
			}
			else
			{
				clockFlashing = false;
			}
		
			// Integer division: 75 seconds gives minutes 1 and seconds 15, shown as "115" on three
			// clock renderers; the start value 30 shows as "030".
			int minutes = Mathf.FloorToInt(seconds / 60);
			seconds %= 60;
		
			string sClock = minutes.ToString("D1") + seconds.ToString("D2");
			char[] chars = sClock.ToCharArray();
		
			for(int i = 0; i < chars.Length; ++i)
			{
				int charValue = 0;
				int.TryParse(chars[i].ToString(), out charValue);
				clockDigitRenderers[i].sprite = largeDigitSprites[charValue];
			}
		}
	
		public void UpdateBombs(int bombs)
		{
			// bombs is used directly as an index, so it must lie within smallDigitSprites.
			bombDigitRenderer.sprite = smallDigitSprites[bombs];
		}

		public void LockCombo()
		{
			// Update skips a locked combo, and clearing comboFlashing ends FlashCombo, which
			// re-enables the digits.
			comboLocked = true;
			comboFlashing = false;
		
			if(comboGroup.activeSelf)
			{
				comboDigitRenderers[0].color = Color.white;
				comboDigitRenderers[1].color = Color.white;
			
				comboXRenderer.color = Color.white;
			}
		}
	
		public void UpdateCombo(int combo, float duration)
		{
			// A combo of 1 or less hides the group; a higher one restarts the fade timer at
			// duration and shows two digits, 7 as "07".
			if(combo <= 1)
			{
				comboFlashing = false;
				comboGroup.SetActive(false);
			}
			else
			{
				comboGroup.SetActive(true);
				comboDuration = duration;
				currentComboTime = comboDuration;
			
				string sClock = combo.ToString("D2");
				char[] chars = sClock.ToCharArray();
			
				for(int i = 0; i < chars.Length; ++i)
				{
					int charValue = 0;
					int.TryParse(chars[i].ToString(), out charValue);
					comboDigitRenderers[i].sprite = largeDigitSprites[charValue];
				}
			}
		}

		public void UpdateDepth(int depth)
		{
			// Repeated calls with the same depth skip the sprite updates; depth 42 shows as "042".
			if(currentDepth == depth)
				return;
		
			currentDepth = depth;
		
			string sClock = currentDepth.ToString("D3");
			char[] chars = sClock.ToCharArray();
		
			for(int i = 0; i < chars.Length; ++i)
			{
				int charValue = 0;
				int.TryParse(chars[i].ToString(), out charValue);
				depthDigits[i].sprite = depthSprites[charValue];
			}
		}
	
		private void Update()
		{
			if(GameController.Instance.IsGameOver)
				return;
		
			if(comboGroup.activeSelf && !comboLocked)
			{
				if(currentComboTime < 3f)
				{
					if(!comboFlashing)
						StartCoroutine(FlashCombo());
				}
				else
				{
					comboFlashing = false;
				}
			
				// Alpha falls linearly from 1 to 0.25: with duration 5 and 2.5 s left, percentage
				// is 0.5 and alpha 0.625.
				float percentage = currentComboTime / comboDuration;
				comboColor.a = 0.25f + (0.75f * percentage);
			
				comboDigitRenderers[0].color = comboColor;
				comboDigitRenderers[1].color = comboColor;
				comboXRenderer.color = comboColor;
			
				currentComboTime -= Time.deltaTime;
			}
		}
	
		private IEnumerator FlashClock()
		{
			clockFlashing = true;
		
			// The flag is checked once per blink, right after the digits come back on, so stopping
			// takes up to two intervals (0.2 s at the default 0.1) and game over leaves the digits
			// visible.
			while(clockFlashing)
			{
				if(GameController.Instance.IsGameOver)
					yield break;
			
				for(int i = 0; i < clockDigitRenderers.Length; ++i)
					clockDigitRenderers[i].enabled = false;
				
				yield return waitForFlashInterval;
			
				for(int i = 0; i < clockDigitRenderers.Length; ++i)
					clockDigitRenderers[i].enabled = true;

				yield return waitForFlashInterval;
			}
		
			for(int i = 0; i < clockDigitRenderers.Length; ++i)
				clockDigitRenderers[i].enabled = true;
		}
	
		private IEnumerator FlashCombo()
		{
			comboFlashing = true;
		
			while(comboFlashing)
			{
				if(GameController.Instance.IsGameOver)
					yield break;
			
				for(int i = 0; i < comboDigitRenderers.Length; ++i)
					comboDigitRenderers[i].enabled = false;
				
				yield return waitForFlashInterval;
			
				for(int i = 0; i < comboDigitRenderers.Length; ++i)
				{
					comboDigitRenderers[i].enabled = true;
					TMAudioController.Play("warning_combo", -1f);
				}
			
				yield return waitForFlashInterval;
			}
		
			for(int i = 0; i < comboDigitRenderers.Length; ++i)
				comboDigitRenderers[i].enabled = true;
		}
	}
}
