/*
 * Fires mines from either the secondary or the primary input, chosen by useAsPrimary, and both
 * paths call FireSecondary. Each path refuses while a mine is out, during cooldown, while
 * switching weapons or when not wielded, and dry-fires when ammo is below AmmoUse.
 */
using UnityEngine;

public class MineLauncher : vp_FPWeaponShooterSecondary {
	public bool useAsPrimary = false;

	public override void TryFireSecondary() {
		if (!useAsPrimary) {
			if (Mine.Count > 0) { return; }  //This line just stops you from fireing if u have a mine out
			if (Time.time < m_NextAllowedFireTime) { return; }
			if (Player.SetWeapon.Active) { return; }
			if (!m_FPSWeapon.Wielded) { return; }
			// Only the secondary path recomputes AmmoUse, from the player's secondary cost or,
			// with UsesAmmoPerUpgrade, from the table entry at the current upgrade level; the
			// primary path uses whatever value AmmoUse already holds.
			AmmoUse = StrafeMan_Controller.playerComponent.SecondaryCost();
			if(UsesAmmoPerUpgrade) {
				AmmoUse = AmmoUsePerUpgrade[StrafeMan_Controller.playerComponent.SecondaryUpgrades];
				if(DebugGunDuchess) {
					Debug.Log("Ammo Used " + AmmoUse);
				}
			}
			if (Player.CurrentWeaponAmmoCount.Get() == 0 || Player.CurrentWeaponAmmoCount.Get() < AmmoUse) { DryFire(); return; }

			Player.SuccessFire.Start();
			Invoke("playBetweenSound", delayBetweenShots);
			Player.SuccessFire.Stop();
			FireSecondary();
		}
	}

	public override void TryFire() {
		if (useAsPrimary) {
			if (Mine.Count > 0) { return; }  //This line just stops you from fireing if u have a mine out
			if (Time.time < m_NextAllowedFireTime) { return; }
			if (Player.SetWeapon.Active) { return; }
			if (!m_FPSWeapon.Wielded) { return; }
			if (Player.CurrentWeaponAmmoCount.Get() == 0 || Player.CurrentWeaponAmmoCount.Get() < AmmoUse) { DryFire(); return; }

			Player.SuccessFire.Start();
			Invoke("playBetweenSound", delayBetweenShots);
			Player.SuccessFire.Stop();
			FireSecondary();
		}
	}
}
