/*
 * Applies bullet upgrades to a NeedlerBullet on the same object, adding TotalDamage to maxDamage
 * and ForcePer times damageUpgrades to explosionForce; without that component neither method does
 * anything.
 */
using UnityEngine;

public class NeedlerUpgrader : BulletUpgrader {

	public override void findAndSetDamageUpgrade(){
		NeedlerBullet bb = GetComponent<NeedlerBullet>();
		if (bb != null){
            bb.maxDamage += TotalDamage;
        }
	}
    public override void AddForce(){
        NeedlerBullet bb = GetComponent<NeedlerBullet>();
        if (bb != null)
        {
            bb.explosionForce += ForcePer * damageUpgrades;
        }
    }
}
