/*
 * Gates the cluster launcher's secondary fire. It fires only when no root cluster bomb is in
 * flight, the cooldown has passed, no weapon switch is active, the weapon is wielded, and ammo
 * covers the cost. Short ammo triggers a dry fire instead.
 */
using UnityEngine;

public class ClusterBombLauncher : vp_FPWeaponShooterSecondary {

	// Update is called once per frame
	protected override void Update () {
		base.Update ();
	}
	public override void TryFireSecondary ()
	{
		AmmoUse=StrafeMan_Controller.playerComponent.SecondaryCost();
		// When enabled, the per-upgrade table overrides the cost; the upgrade level indexes into
		// it.
		if (UsesAmmoPerUpgrade) {
						AmmoUse = AmmoUsePerUpgrade [StrafeMan_Controller.playerComponent.SecondaryUpgrades];
						if (DebugGunDuchess)
								Debug.Log ("Ammo Used " + AmmoUse);
				}
		// Each attempt made while a bomb is alive pushes the next allowed fire 0.4 seconds later.
		if (ClusterBomb.Clusters > 0) {
			m_NextAllowedFireTime= Time.time+.4f;
			return;
		}
		if (Time.time < m_NextAllowedFireTime || Player.SetWeapon.Active  || !m_FPSWeapon.Wielded){
			return;
		}
		if (Player.CurrentWeaponAmmoCount.Get () == 0 || Player.CurrentWeaponAmmoCount.Get () < AmmoUse) {
			DryFire ();
			return;
		}
		
		Player.SuccessFire.Start (0f);
		Invoke ("playBetweenSound", delayBetweenShots);
		
		Player.SuccessFire.Stop (0f);
		FireSecondary ();
		return;
		}
}
