/*
 * Drives the empty plasma gun. On its first update it removes itself from the inventory and
 * switches the player to a no-ammo primary, the primary gun, fists or weapon slot 0. An attack can
 * start only after Shoot has been seen released. A shot sets the Throw trigger and starts the
 * RipTime countdown. When RipTime drops below zero, a rip sound plays once at the gun's position.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class PlasmaGunEmpty_Weapon : PowerUpEmpty
{
	protected Animator myAnimator;
	public AudioClip RipSound;
	public AudioMixerGroup group;
	protected bool fired = false;
	public float RipTime = .15f;
	protected AudioSource ripSource;
	protected bool KeyUp = false;
	private float startRipTime;
	private bool ripTimeStored = false;
	protected override void OnEnable()
	{
		base.OnEnable();
		// The inspector value of RipTime is captured on the first enable only, so each later
		// enable restores the countdown that firing ran down.
		if (!ripTimeStored)
		{
			startRipTime = RipTime;
			ripTimeStored = true;
		}
		RipTime = startRipTime;
		fired = false;
		KeyUp = false;
	}

	protected override void Start()
	{
		base.Start();
		myAnimator = GetComponentInChildren<Animator>();
		KeyUp = false;
	}

	// Update is called once per frame
	protected override void Update()
	{
		// KeyUp latches true once Shoot is not held, so a press that began before this enable
		// cannot fire until the button has been released.
		if (!Input.GetButton("Shoot"))
		{
			KeyUp = true;
		}
		base.Update();
		if (fired)
			RipTime -= Time.deltaTime;
		if (RipTime < 0)
			RipOffPanel();

		if (FirstUpdate)
		{
			FirstUpdate = false;
			StrafeMan_Controller m_Player = StrafeMan_Controller.playerComponent;
			String newWeapon = m_Player.GetPrimaryGunName();

			bool playerHasGun = UpgradeSpawnable.hasGun;
			if (playerHasGun)
				newWeapon = "MeleeFists";


			// Order of choice: any StrafePrimaryNoAmmo item wins, then newWeapon unless it is
			// NOTHING, else slot 0. newWeapon is already MeleeFists when UpgradeSpawnable.hasGun
			// is set.
			m_Player.myEventHandler.RemoveItem.Try("" + gameObject.name, 1);
			//either switch to appropriate weapon
			if (m_Player.myEventHandler.GetItemCount.Send("StrafePrimaryNoAmmo") > 0)
				m_Player.myEventHandler.SetWeaponByName.Try("StrafePrimaryNoAmmo");
			else
			if (newWeapon != "NOTHING")
				m_Player.myEventHandler.SetWeaponByName.Try(newWeapon);
			else
				m_Player.myEventHandler.SetWeapon.TryStart(0);
		}




	}
	protected bool CanStart_Attack()
	{
		if (KeyUp) return (true);
		else return false;
	}
	protected void OnStart_SuccessFire()
	{
		myAnimator.SetTrigger("Throw");
		fired = true;

		if (Player != null)
			if (Player != null && Player.CurrentWeaponName.Get() == "StrafePlasmaGunNoAmmo")
			{
				Player.AddAmmo.Try("StrafePlasmaGunNoAmmo", 1);
			}

	}
	public void RipOffPanel()
	{
		// ripSource stays set after the first play, so later frames with RipTime below zero do not
		// start the sound again.
		if (ripSource == null && RipSound != null)
			ripSource = Strafe_Utils.PlayAudioAt(RipSound, transform.position, 1.0f, 1f, 0f, group);

	}
}
