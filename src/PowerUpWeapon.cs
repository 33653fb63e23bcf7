using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Power-up gun that swaps itself for EmptyWeapon when its loaded ammo runs out while it is
/// wielded.
/// </summary>
public class PowerUpWeapon : vp_FPWeapon
{
	public String EmptyWeapon;
	public float switchTime;
	protected override void Start()
	{
		base.Start ();
	}
	protected override void Update() 
    {

		if (m_Player == null)
			return;
		//if ammo count is 0, switch to empty weapon
		if (m_Player.GetLoadedAmmo.Send (this.gameObject.name) == 0 &&
		    m_Player.CurrentWeaponName.Get() == gameObject.name &&
		    m_Player.CurrentWeaponWielded.Get())
		{
			//make sure that an empty weapon is set
			if (EmptyWeapon.Length < 2)
				return;
			// switchTime acts as a delay before the swap; it is never reset here, so it works once
			// per instance.
			switchTime -= Time.deltaTime;
			// Once switchTime is below -1 the swap is never tried again.
			if (switchTime > 0 || switchTime <= -1.0f)
				return;
			//remove this weapon
			m_Player.RemoveItem.Try(m_Player.CurrentWeaponName.Get(),1);
			m_Player.AddItem.Try(EmptyWeapon,1);
			m_Player.SetWeaponByName.Try(EmptyWeapon);
			WeaponSwitched ();
		}
	}
	protected virtual void WeaponSwitched()
	{

	}
}
