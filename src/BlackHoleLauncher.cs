using UnityEngine;

/// <summary>
/// Secondary fire that launches a probe, refusing while any probe is still alive.
/// </summary>
public class BlackHoleLauncher : vp_FPWeaponShooterSecondary
{
    protected override void Update()
    {
        base.Update();
    }


    public override void TryFireSecondary()
    {
        // A live probe blocks firing and pushes the next allowed shot 0.4 seconds ahead, so a shot
        // can't follow straight after the probe goes.
        if (BlackHoleProbe.BlackHoleProbes > 0)
        {
            m_NextAllowedFireTime = Time.time + 0.4f;
            return;
        }

        if (Time.time < m_NextAllowedFireTime)
            return;

        // don't let the player fire while swapping weapons
        if (Player.SetWeapon.Active)
            return;

        // don't allow firing if the weapon isn't wielded
        if (!m_FPSWeapon.Wielded)
            return;

        // The upgrade table, when used, overrides the controller's secondary cost and is indexed
        // by the upgrade count, so it needs an entry for every reachable count.
        AmmoUse = StrafeMan_Controller.playerComponent.SecondaryCost();

        if (UsesAmmoPerUpgrade)
        {
            AmmoUse = AmmoUsePerUpgrade[StrafeMan_Controller.playerComponent.SecondaryUpgrades];
            if (DebugGunDuchess)
                Debug.Log("Ammo Used " + AmmoUse);
        }

        // don't allow firing if we don't have ammo and
        // don't have infinite ammo
        if ((Player.CurrentWeaponAmmoCount.Get() == 0) ||
                (Player.CurrentWeaponAmmoCount.Get() < AmmoUse)
            )
        {
            DryFire();
            return;
        }

        // fire!
        Player.SuccessFire.Start(0);
        // The between-shot sound is scheduled by name, so renaming playBetweenSound silently stops
        // it.
        Invoke("playBetweenSound", delayBetweenShots);
        Player.SuccessFire.Stop(0);
        FireSecondary();
    }

}
