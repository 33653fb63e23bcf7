/*
 * Applies upgrade values to a sibling Exploder. The base damage and force are stored on the first
 * call, with -1 as the not-yet-stored marker, so later calls recompute from the base instead of
 * stacking. For example, a base MaxDamage of 50 with TotalDamage 20 gives 70 on every call.
 */
using UnityEngine;

public class ExploderUpgrader : BulletUpgrader {
	protected Exploder rExploder;
	protected float initialExploderForce=-1;
	protected float initialExploderDamage=-1;
	public override void findAndSetDamageUpgrade ()
	{
		if (rExploder== null) {
			rExploder= GetComponent<Exploder>();
				}
		if(rExploder!=null){
			if(initialExploderDamage==-1){
				initialExploderDamage=rExploder.MaxDamage;
			}
			rExploder.MaxDamage = initialExploderDamage+TotalDamage;
			
		}
	}
	public override void AddForce(){
		if (rExploder== null) {
			rExploder= GetComponent<Exploder>();
		}
		if(rExploder!=null){
			if(initialExploderForce ==-1){
				initialExploderForce  = rExploder.MaxForce;
			}
			// With DoubleDamage on, the upgraded force is raised by a further 30%.
			rExploder.MaxForce =initialExploderForce +ForcePer*damageUpgrades;
			if(StrafeMan_Controller.playerComponent.DoubleDamage){
				rExploder.MaxForce*=1.3f;
			}
			
		}
	}
}
