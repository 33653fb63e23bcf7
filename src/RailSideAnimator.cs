/*
 * Drives a charge gauge beside the rail gun. Each physics step turns the primary shooter's reload
 * progress into a 0 to 10 value for a HealthScaler and stores the secondary's progress in
 * SecondaryPercent. When a cached shooter is not active, for example after zoom swaps components,
 * it rescans the parent for an active one, and after a primary rescan it also picks the active
 * scaler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RailSideAnimator : MonoBehaviour
{
	vp_FPWeaponShooter railGun;
	vp_FPWeaponShooterSecondary secondaryRail;
	HealthScaler myScaler;
	public float SecondaryPercent;
	void Start()
	{
		myScaler = gameObject.GetComponentInChildren<HealthScaler>();
		railGun = transform.parent.gameObject.GetComponent<vp_FPWeaponShooter>();

		secondaryRail = transform.parent.gameObject.GetComponent<vp_FPWeaponShooterSecondary>();
	}

	void FixedUpdate()
	{
		//reset rail gun if zoom disables it
		if (!railGun.isActiveAndEnabled)
		{
			// The last active shooter found wins; if none is active, the old reference stays.
			vp_FPWeaponShooter[] shooters = transform.parent.gameObject.GetComponents<vp_FPWeaponShooter>();
			foreach (vp_FPWeaponShooter shoot in shooters)
			{
				if (shoot.isActiveAndEnabled) railGun = shoot;
			}
			//also refresh health scaler
			HealthScaler[] scalers = transform.parent.gameObject.GetComponentsInChildren<HealthScaler>();
			foreach (HealthScaler scale in scalers)
			{
				if (scale.isActiveAndEnabled) myScaler = scale;
			}


		}
		if (!secondaryRail.isActiveAndEnabled)
		{
			vp_FPWeaponShooterSecondary[] shooters = transform.parent.gameObject.GetComponents<vp_FPWeaponShooterSecondary>();
			foreach (vp_FPWeaponShooterSecondary shoot in shooters)
			{
				if (shoot.isActiveAndEnabled) secondaryRail = shoot;
			}


		}
		float amount = getLoadPercent();
		SecondaryPercent = getSecondaryLoadPercent();
		// Example: progress 0.75 becomes 7.5, casts to 7, so h is 3; a full charge gives 0 and an
		// empty one 10.
		amount *= 10f;
		myScaler.h = 10 - (int)amount; 
	}

	float getLoadPercent()
	{



		// Seconds until the next shot, clamped to 0..ProjectileFiringRate, then divided by a rate
		// and subtracted from 1, so 0 means just fired and 1 means ready.
		float time = railGun.getNextAllowedFireTime() - Time.time;

		time = Mathf.Clamp(time, 0f, railGun.ProjectileFiringRate);

		// While the current weapon is the primary gun, lastFireRate is the divisor instead of
		// ProjectileFiringRate.
		if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() ==
			StrafeMan_Controller.playerComponent.GetPrimaryGunName())
		{
			time /= railGun.lastFireRate;
		}
		else
		{
			time /= railGun.ProjectileFiringRate;
		} 
		time = 1f - time;
		// An empty magazine reports no charge whatever the timing.
		if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Get() == 0)
			return 0f;
		return time;
	}

	float getSecondaryLoadPercent()
	{



		float time = secondaryRail.getNextAllowedFireTime() - Time.time;

		time = Mathf.Clamp(time, 0f, secondaryRail.ProjectileFiringRate);

		// Divided by the secondary firing rate.
		time /= secondaryRail.ProjectileFiringRate;
		time = 1f - time;
		// Reports zero when the ammo left cannot pay for one secondary shot.
		if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Get()
			< secondaryRail.AmmoUse)
			return 0f;
		return time;
	}
}
