/*
 * Shows a two-renderer bar and a minutes:seconds label for the player's bullet time. When XPBar is
 * set in the RPG run mode, it shows an XP progress bar instead and hides the label. Each frame it
 * decides whether the bar is visible, then scales and shifts the fill renderer, Rends[1], to the
 * current fraction.
 */
using UnityEngine;

public class BulletTimeBar : MonoBehaviour {

	public MeshRenderer[] Rends;
	private bool On;

	public UnityEngine.UI.Text Time;

	public bool moved = false;
	public bool XPBar;
	
	void Update () 
	{
		if (XPBar && LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG)
		{
			On = true;
			if (!moved)
			{
				// The XP bar shifts down the first time the player holds a BulletTime item, and
				// moved keeps this shift from repeating on later frames.
				if (StrafeMan_Controller.OriginalStrafeman.myEventHandler.GetItemCount.Send("BulletTime") > 0)
				{
					moved = true;
					transform.localPosition -= Vector3.up*0.0185f;
				}
			}
		}
		else
		{
			On = StrafeMan_Controller.OriginalStrafeman.myEventHandler.GetItemCount.Send("BulletTime") > 0;

			if (StrafeMan_Controller.OriginalStrafeman.MaxBulletTime <=0)
				On = false;
		}

		if (On)
		{
			if (!Rends[0].enabled)
			{
				Rends[0].enabled = true;
				Rends[1].enabled = true;
				Time.enabled = true;
			}

			if (!XPBar)
			{
				Rends[1].transform.localScale = new Vector3 (-1 * (StrafeMan_Controller.OriginalStrafeman.BulletTimeLeft / StrafeMan_Controller.playerComponent.MaxBulletTime), 0.3f, 1);
				// The negative x scale grows the fill leftward and the offset keeps its edge
				// anchored: a fraction of 0.4 gives a scale of -0.4 and an x position of -0.3.
				Rends[1].transform.localPosition = new Vector3 (-0.5f- (-1 * (StrafeMan_Controller.OriginalStrafeman.BulletTimeLeft / StrafeMan_Controller.playerComponent.MaxBulletTime) / 2), -.3f, 0);
			}
			else
			{
				Rends[1].transform.localScale = new Vector3 (-1 * ((float)StrafeMan_Controller.OriginalStrafeman.MurderzoneUIElements.actualBlood /(float)StrafeMan_Controller.playerComponent.xpForLevel(StrafeMan_Controller.playerComponent.lvl) ), 0.3f, 1);
				
				Rends[1].transform.localPosition = new Vector3 (-0.5f- (-1 * ((float)StrafeMan_Controller.OriginalStrafeman.MurderzoneUIElements.actualBlood /(float)StrafeMan_Controller.playerComponent.xpForLevel(StrafeMan_Controller.playerComponent.lvl) ) / 2), -.3f, 0);
			}

			float timeToShow = Mathf.CeilToInt(StrafeMan_Controller.playerComponent.BulletTimeLeft);
			int minutes = Mathf.FloorToInt(timeToShow/60);
			// Time left is rounded up first, so 61.2 seconds becomes 62, which shows as 1:02.
			int seconds = Mathf.FloorToInt(Mathf.FloorToInt(timeToShow)-(minutes*60));
			
			Time.text = minutes.ToString()+":";
			if (seconds < 10)
				Time.text += "0";
			Time.text += seconds.ToString();

			if (XPBar)
				Time.enabled = false;
		}
		else
		{
			if (Rends[0].enabled)
			{
				Rends[0].enabled = false;
				Rends[1].enabled = false;
				Time.enabled = false;
			}
		}
	}
}
