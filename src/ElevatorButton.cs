/*
 * A wall button that starts a set of elevators and shows its state with two layer objects.
 * PressButton ignores presses while onStandby is set or any listed elevator is moving. Otherwise
 * it plays a click, may blink, starts every elevator and tells the door controller to close. In
 * Standby mode, Update mirrors the first elevator's motion on the layers each frame, and the same
 * onStandby flag blocks presses.
 */
using System.Collections;
using UnityEngine;

public class ElevatorButton : StrafeButton
{
	public ScriptedMovement[] elevators;

	public AudioClip clickSound;

	public ElevatorButton.BlinkType buttonAnimation;

	private float animTimer;

	public GameObject onLayer;

	public GameObject offLayer;

	private bool onStandby;

	public float elevatorCallPos;

	public float elevatorGoalPos;

	public ElevatorConnection doorController;

	protected override void Update()
	{
		base.Update();
		if (this.buttonAnimation == ElevatorButton.BlinkType.Standby)
		{
			if (!this.onStandby && this.elevators[0].isPlaying)
			{
				this.onStandby = true;
				this.onLayer.SetActive(false);
				this.offLayer.SetActive(true);
			}
			if (this.onStandby && !this.elevators[0].isPlaying)
			{
				this.onStandby = false;
				this.onLayer.SetActive(true);
				this.offLayer.SetActive(false);
			}
		}
	}

	public void PressButton()
	{
		if (!this.onStandby)
		{
			bool anyElevatorMoving = false;
			for (int i = 0; i < this.elevators.Length; i++)
			{
				if (this.elevators[i].isPlaying)
				{
					anyElevatorMoving = true;
				}
			}
			if (!anyElevatorMoving)
			{
				if (this.clickSound != null)
				{
					Strafe_Utils.PlayAudioAt(this.clickSound, base.transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0uL);
				}
				if (this.buttonAnimation == ElevatorButton.BlinkType.Blink || this.elevators[0].transform.localPosition.y != this.elevatorCallPos)
				{
					base.StartCoroutine(this.Blink());
				}
				// In Standby mode, a press while the first elevator is away from elevatorCallPos
				// only blinks and returns, so nothing moves.
				if (this.buttonAnimation == ElevatorButton.BlinkType.Standby && this.elevators[0].transform.localPosition.y != this.elevatorCallPos)
				{
					return;
				}
				for (int j = 0; j < this.elevators.Length; j++)
				{
					this.elevators[j].play();
				}
				if (this.doorController != null)
				{
					this.doorController.CloseDoors();
				}
			}
		}
	}

	private IEnumerator Blink()
	{
		this.onLayer.SetActive(false);
		this.offLayer.SetActive(true);
		// Layers stay swapped for 0.2 seconds, then are restored.
		this.animTimer = 0.2f;
		yield return new WaitForSeconds(this.animTimer);
		this.onLayer.SetActive(true);
		this.offLayer.SetActive(false);
	}

	public enum BlinkType
	{
		Blink,
		Standby
	}
}
