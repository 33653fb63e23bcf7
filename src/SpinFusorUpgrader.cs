/*
 * Adds upgrade totals onto a sibling SpinFusor: TotalDamage goes to maxDamage, and ForcePer times
 * damageUpgrades goes to Force.
 */
using UnityEngine;

public class SpinFusorUpgrader : BulletUpgrader 
{
	public override void findAndSetDamageUpgrade()
	{
		SpinFusor Fusor = GetComponent<SpinFusor> ();
		
		if (Fusor != null) 
		{
			Fusor.maxDamage += TotalDamage;
		}
	}

	public override void AddForce ()
	{
		SpinFusor Fusor = GetComponent<SpinFusor> ();

		if (Fusor != null) 
		{
			Fusor.Force += ForcePer * damageUpgrades;
		}
	}
}
