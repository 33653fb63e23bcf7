using UnityEngine;
using System.Collections;

public class ScifiLauncher : StrafeShotGunShooter
{

	/// <summary>
	/// While any cluster round is in flight the weapon cannot fire, and each attempt pushes the
	/// next allowed time 0.4 seconds out.
	/// </summary>
	public override void TryFire()
	{
		if(ClusterBomb.Clusters > 0)
		{
			m_NextAllowedFireTime = Time.time + 0.4f;
			return;
		}
		if(Time.time >= m_NextAllowedFireTime)
		{
			if(!Player.SetWeapon.Active && m_FPSWeapon.Wielded == true)
			{

				if(Player.CurrentWeaponAmmoCount.Get() == 0
					|| Player.CurrentWeaponAmmoCount.Get() < (AmmoUse))
				{
					DryFire();
				}
				else
				{
					// Queue a SuccessFire cooldown period during which the weapon cannot be switched if this shooter was successful
					Player.SuccessFire.Start();

					Invoke("playBetweenSound", delayBetweenShots);
					Player.SuccessFire.Stop();

					Fire();
				}
			}
		}
	}
}
