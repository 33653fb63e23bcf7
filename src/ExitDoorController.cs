/*
 * Opens and closes an exit door by playing its DOTween animations forward or backward, and swaps
 * the screen hook's textures on opening. SlowSpeed starts true, so the first Update stretches
 * every animation's duration.
 */
using DG.Tweening;
using UnityEngine;

public class ExitDoorController : MonoBehaviour
{
	public DOTweenAnimation[] Anims;

	public Texture[] OpeningTextures;

	public TranslationHook Screen;

	public bool DebugOpen;

	public bool DebugClose;

	public bool SlowSpeed = true;

	protected bool FirstRun = true;

	private bool Opened;

	private void Update()
	{
		if (this.DebugOpen)
		{
			this.Open();
			this.DebugOpen = false;
		}
		if (this.DebugClose)
		{
			this.Close();
			this.DebugClose = false;
		}
		if (this.SlowSpeed)
		{
			this.ChangeSpeed();
			this.SlowSpeed = false;
		}
	}

	public void Open()
	{
		if (this.Opened)
		{
			return;
		}
		// Opened is never cleared here, so the body runs at most once per component.
		this.Opened = true;
		this.Screen.LocalizedTextures = this.OpeningTextures;
		this.Screen.Refresh();
		Strafe_Utils.PlayAudioAt("AthenaExitDoor_Confirm", this.Screen.transform.position, 1f, 2f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0uL);
		for (int i = 0; i < this.Anims.Length; i++)
		{
			if (this.Anims[i].delay > 0f && !this.FirstRun)
			{
				// Copied to a local so each timer callback plays its own animation instead of
				// reading i after the loop ends.
				DOTweenAnimation anim = this.Anims[i];
				vp_Timer.In(anim.delay, delegate()
				{
					anim.DOPlayForward();
				}, null);
			}
			else
			{
				this.Anims[i].DOPlayForward();
			}
		}
		this.FirstRun = false;
	}

	public void Close()
	{
		for (int i = 0; i < this.Anims.Length; i++)
		{
			if (this.Anims[i].delay > 0f)
			{
				// A delayed animation is reversed at once and the entry after it once the delay
				// passes, so each delayed entry needs a following one.
				DOTweenAnimation anim = this.Anims[i + 1];
				vp_Timer.In(this.Anims[i].delay, delegate()
				{
					anim.DOPlayBackwards();
				}, null);
				this.Anims[i].DOPlayBackwards();
			}
		}
		if (MusicController.TheMusicController.CurrentTrack != 8)
		{
			MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 8);
			MusicController.TheMusicController.Play(true);
		}
	}

	public void ChangeSpeed()
	{
		for (int i = 0; i < this.Anims.Length; i++)
		{
			// Each call multiplies again: 0.5 seconds becomes 15, then 450. CreateTween rebuilds
			// the tween with the new duration.
			this.Anims[i].duration *= 30f;
			this.Anims[i].CreateTween();
		}
	}
}
