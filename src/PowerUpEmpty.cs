/*
 * Base for empty power-up weapons. On the first update after each enable it picks the weapon to
 * fall back to, and on switching it sets this weapon's loaded ammo to one.
 */
using UnityEngine;

public class PowerUpEmpty : PowerUpWeapon {
	protected bool FirstUpdate = true;
	protected override void OnEnable()
	{
		base.OnEnable();
		FirstUpdate = true;
	}
	protected override void Update() 
	{
		base.Update ();

		if (FirstUpdate)
		{
			this.FirstUpdate = false;
			// When no primary was chosen, EmptyWeapon keeps its set value; otherwise a
			// StrafePrimaryNoAmmo item overrides fists, which override the primary name.
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.UnChoosen)
			{
				EmptyWeapon = StrafeMan_Controller.playerComponent.GetPrimaryGunName();
				bool playerHasGun = UpgradeSpawnable.hasGun;
				if (playerHasGun)
					EmptyWeapon = "MeleeFists";
				
				if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send ("StrafePrimaryNoAmmo") > 0)
					EmptyWeapon = "StrafePrimaryNoAmmo";
			
			}
		}
		
	}
	protected override void WeaponSwitched()
	{
		StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try (gameObject.name, 1);
	}

}
