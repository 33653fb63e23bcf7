/*
 * Runs a breakable case holding a BulletTime pickup. After GrantItem sets broken, a player within
 * 2.5 units of the still-active item picks it up: the item hides, one BulletTime is added, a pulse
 * plays, and so does an optional sound. Hiding the item keeps the pickup to one. Every frame it
 * also picks which of two case objects shows, from the Easy and WonWeltelix flags.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SlowMoEnabler : MonoBehaviour
{
	private void Update()
	{
		if (this.broken && Vector3.Distance(this.Item.transform.position, StrafeMan_Controller.playerComponent.transform.position) < 2.5f && this.Item.activeInHierarchy)
		{
			this.Item.SetActive(false);
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try.Invoke("BulletTime", 1);
			StrafeMan_Controller.playerComponent.DoPickUpPulse();
			if (this.PickUpSFX != null)
			{
				AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.PickUpSFX, base.transform.position, 1f, 1f, 180f, this.Mixer, true, 1f, 1.01f, 0UL);
				// A spatial blend of 0 plays the sound flat, with no 3D falloff.
				audioSource.spatialBlend = 0f;
			}
		}
		// Outside Easy, and without WonWeltelix, the other case shows. The swap only happens when
		// the state differs.
		if (!LevelGenManager.Easy && !LevelGenManager.WonWeltelix)
		{
			if (this.CaseToAppear.activeInHierarchy)
			{
				this.CaseToAppear.SetActive(false);
				this.CaseToDissapear.SetActive(true);
			}
			return;
		}
		if (!this.CaseToAppear.activeInHierarchy)
		{
			this.CaseToAppear.SetActive(true);
			this.CaseToDissapear.SetActive(false);
		}
	}

	public void GrantItem()
	{
		this.broken = true;
	}

	public GameObject CaseToAppear;

	public GameObject CaseToDissapear;

	public GameObject Item;

	public bool broken;

	public AudioClip PickUpSFX;

	public AudioMixerGroup Mixer;
}
