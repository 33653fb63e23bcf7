/*
 * Variant of the cluster bomb that releases a damage cloud instead of sub-bombs. The cloud comes
 * either when Secondary is pressed on a root or on any collision. Both paths scale the cloud's
 * damage by the upgrade damage multiplier and its lifetime by the duration multiplier.
 */
using UnityEngine;

public class DamageCloud : ClusterBomb {
	public GameObject InsideCloud;

	/// <summary>
	/// Replaces the base Update without calling it, so no sub-bombs or debris are spawned. Root
	/// counting is repeated here, and the inherited OnDisable still decrements the counter.
	/// </summary>
	override public void Update () {
		if(firstupdate){//hacky way to count all clusters.
			firstupdate=false;
			if(root){
				ClusterBomb.Clusters++;
			}
		}
		if(root && Input.GetButtonDown("Secondary")){
			GameObject cloud = Instantiate(InsideCloud,transform.position,Quaternion.identity) as GameObject;
			ISecondaryDamageUpgrades damageupgrades = GetComponent<ISecondaryDamageUpgrades>();
			CloudController cc = cloud.GetComponent<CloudController>();
			cc.Damage*=damageupgrades.DamageMultiplier;
			cc.LifeTime*=damageupgrades.DurationMultiplier;
			// Particle energy is scaled by the same duration factor so the visible cloud lasts as
			// long as the damaging one.
			EllipsoidParticleEmitter ps = cc.GetComponent<EllipsoidParticleEmitter>();
			ps.minEnergy*=damageupgrades.DurationMultiplier;
			ps.maxEnergy*=damageupgrades.DurationMultiplier;
			Destroy(this.gameObject);
		}
	}
	/// <summary>
	/// Replaces the base explosion and decal. The only effect of an impact is the cloud.
	/// </summary>
	override public void OnCollisionEnter(Collision Col){
		GameObject cloud = Instantiate(InsideCloud,transform.position,Quaternion.identity) as GameObject;
		ISecondaryDamageUpgrades damageupgrades = GetComponent<ISecondaryDamageUpgrades>();
		CloudController cc = cloud.GetComponent<CloudController>();
		cc.Damage*=damageupgrades.DamageMultiplier;
		cc.LifeTime*=damageupgrades.DurationMultiplier;
		EllipsoidParticleEmitter ps = cc.GetComponent<EllipsoidParticleEmitter>();
		ps.minEnergy*=damageupgrades.DurationMultiplier;
		ps.maxEnergy*=damageupgrades.DurationMultiplier;
		Destroy(this.gameObject);

	}
	
}
