/*
 * Draws a sprite-based HUD with a percentage and an elapsed time in hours, minutes and seconds.
 * Update watches the percentage and the whole-second value of timeInSeconds, and calls UpdateHUD
 * only when one of them changes or a pause ends, so sprites are not reassigned every frame. While
 * Time.timeScale is zero every digit is hidden, and the next redraw turns back on the ones it
 * needs. UpdateHUD reads the cached lastTime, so a percentage change redraws the time as of the
 * last whole-second check.
 */
using UnityEngine;
using static Strafe_Utils;

public class SpeedzoneHUD : MonoBehaviour {
	/// <summary>
	/// Start replaces this with a fresh value set, so anything assigned before Start is discarded.
	/// </summary>
	public SemiProtectedValueSet timeInSeconds;
	
	public int percentage = 89;
	private int lastPerc;
	/// <summary>
	/// Whole seconds last drawn. It starts at 0, so the timer first triggers a redraw when its
	/// floor reaches 1, unless the percentage changes first.
	/// </summary>
	private int lastTime;

	public Color Color1;
	public Color Color2;
	
	public SpriteRenderer Seconds1;
	public SpriteRenderer Seconds2;
	public SpriteRenderer Colon1;
	public SpriteRenderer Minutes1;
	public SpriteRenderer Minutes2;
	public SpriteRenderer Colon2;
	public SpriteRenderer Hours1;
	public SpriteRenderer Hours2;
	
	public SpriteRenderer Percentage1;
	public SpriteRenderer Percentage2;
	public SpriteRenderer Percentage3;
	public SpriteRenderer Percentage4;
	
	/// <summary>
	/// Indexed by digit 0 to 9. Index 10 is the extra sprite drawn after the percentage digits.
	/// </summary>
	public Sprite[] ThickNumbers;
	public Sprite[] ThinNumbers;
	
	bool GamePaused;
	
	void Start () {
		lastPerc = percentage;
		timeInSeconds = new SemiProtectedValueSet(3, 0f);
	}

	void Update () {
		if(lastPerc != percentage)
		{
			UpdateHUD();
			lastPerc = percentage;
		}
		
		if((GamePaused && Time.timeScale != 0f) || Mathf.FloorToInt((float)(timeInSeconds.Get())) != lastTime)
		{
			lastTime = Mathf.FloorToInt((float)timeInSeconds.Get());
			UpdateHUD();
			GamePaused = false;
		}
		
		// Hides all digits once when timeScale reaches zero; GamePaused stays true until the
		// redraw check above runs again after the pause ends.
		if(!GamePaused && Time.timeScale == 0)
		{
			GamePaused = true;
			
			Percentage1.enabled = false;
			Percentage2.enabled = false;
			Percentage3.enabled = false;
			Percentage4.enabled = false;
			
			Seconds1.enabled = false;
			Seconds2.enabled = false;
			
			Colon1.enabled = false;
			
			Minutes1.enabled = false;
			Minutes2.enabled = false;
			
			Colon2.enabled = false;
			
			Hours1.enabled = false;
			Hours2.enabled = false;
		}
	}

	/// <summary>
	/// Percentage digits run left to right from slot 1, so 47 gives 4, 7 and then the index-10
	/// sprite. Any value of 100 or more is drawn as 100. Time digits run the other way: slot 1
	/// holds the ones digit and slot 2 the tens.
	/// </summary>
	public void UpdateHUD()
	{
		//Percentage
		if(percentage < 10)
		{
			Percentage1.enabled = true;
			Percentage1.sprite = ThickNumbers[percentage];
			
			Percentage2.enabled = true;
			Percentage2.sprite = ThickNumbers[10];
			
			Percentage3.enabled = false;
			Percentage4.enabled = false;
		}
		else if(percentage < 100)
		{
			Percentage1.enabled = true;
			Percentage1.sprite = ThickNumbers[Mathf.FloorToInt((float)(percentage/10f))];
			
			Percentage2.enabled = true;
			Percentage2.sprite = ThickNumbers[percentage - 10*Mathf.FloorToInt((float)(percentage/10f))];
			
			Percentage3.enabled = true;
			Percentage3.sprite = ThickNumbers[10];
			
			Percentage4.enabled = false;
		}
		else
		{
			Percentage1.enabled = true;
			Percentage1.sprite = ThickNumbers[1];
			
			Percentage2.enabled = true;
			Percentage2.sprite = ThickNumbers[0];
			
			Percentage3.enabled = true;
			Percentage3.sprite = ThickNumbers[0];
			
			Percentage4.enabled = true;
			Percentage4.sprite = ThickNumbers[10];
		}
		//end percentage
		
		
		if(percentage >= 90)
		{
			Percentage1.color = Color2;
			Percentage2.color = Color2;
			Percentage3.color = Color2;
			Percentage4.color = Color2;
		}
		else
		{
			Percentage1.color = Color1;
			Percentage2.color = Color1;
			Percentage3.color = Color1;
			Percentage4.color = Color1;
		}
		
		
		
		float timeFloat = lastTime;
		
		// Caps time at 99:59:59 so two hour digits are enough; 99*3600 + 59*60 + 59 = 359999.
		if(timeFloat > 359999)
		{
			timeFloat = 359999;
		}
		
		// Example: 3725 s gives 1 hour and leaves 125, then 2 minutes and 5 seconds. That sets
		// Hours1 to 1, Minutes2 and Minutes1 to 0 and 2, and Seconds2 and Seconds1 to 0 and 5.
		int Hours = Mathf.FloorToInt(timeFloat/3600f);
		timeFloat -= (Hours*3600);
		
		int Minutes = Mathf.FloorToInt(timeFloat/60f);
		timeFloat -= (Minutes*60);
		
		int Seconds = (int)timeFloat;
		
		if(Hours > 0)
		{
			Colon2.enabled = true;
			
			Hours1.enabled = true;
			
			if(Hours > 9)
			{
				Hours1.sprite = ThinNumbers[Hours - 10*Mathf.FloorToInt((float)(Hours/10f))];
				
				Hours2.enabled = true;
				Hours2.sprite = ThinNumbers[Mathf.FloorToInt((float)(Hours/10f))];
			}
			else
			{
				Hours1.sprite = ThinNumbers[Hours];
				
				Hours2.enabled = false;
			}
		}
		else
		{
			Colon2.enabled = false;
			Hours1.enabled = false;
			Hours2.enabled = false;
		}
		
		
		// At least one minute digit is always shown. The tens slot is padded with 0 only when
		// hours are shown, so 65 s shows minute 1 with no leading zero.
		Colon1.enabled = true;
		Minutes1.enabled = true;
		if(Minutes > 0)
		{
			if(Minutes > 9)
			{
				Minutes1.sprite = ThinNumbers[Minutes - 10*Mathf.FloorToInt((float)(Minutes/10f))];
				
				Minutes2.enabled = true;
				Minutes2.sprite = ThinNumbers[Mathf.FloorToInt((float)(Minutes/10f))];
			}
			else
			{
				Minutes1.sprite = ThinNumbers[Minutes];
				
				if(Hours > 0)
				{
					Minutes2.enabled = true;
					Minutes2.sprite = ThinNumbers[0];
				}
				else
					Minutes2.enabled = false;
			}
		}
		else
		{
			Minutes1.sprite = ThinNumbers[0];
			
			if(Hours > 0)
			{
				Minutes2.enabled = true;
				Minutes2.sprite = ThinNumbers[0];
			}
			else
				Minutes2.enabled = false;
		}
		
		
		// Both seconds slots are reset to 0 first, so 5 s keeps the tens slot at 0.
		Seconds1.enabled = true;
		Seconds2.enabled = true;
		Seconds1.sprite = ThinNumbers[0];
		Seconds2.sprite = ThinNumbers[0];
		
		if(Seconds > 0)
		{
			if(Seconds > 9)
			{
				Seconds1.sprite = ThinNumbers[Seconds - 10*Mathf.FloorToInt((float)(Seconds/10f))];
				Seconds2.sprite = ThinNumbers[Mathf.FloorToInt((float)(Seconds/10f))];
			}
			else
			{
				Seconds1.sprite = ThinNumbers[Seconds];
			}
		}
	}
}
