/*
 * Behaviour-tree condition that registers itself as a damage handler on the enemy's health and
 * sums every hit it sees. It succeeds once the sum reaches DamageNeeded.
 */
using UnityEngine;
 
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
 
[TaskCategory("Basic Enemy")]
public class AccumulatedDamage : Conditional, IHandlesHealth
{
	public SharedEnemyController EnemyController;
	public SharedInt DamageNeeded;
	public bool TakeDamageBeforeThreshold = false;

	protected float DamageTaken;

	public override void OnAwake ()
	{
		base.OnAwake ();
		EnemyController.Value.myHealth.declareInterest(this, 0);
	}

	public override TaskStatus OnUpdate ()
	{
		if(DamageTaken >= DamageNeeded.Value)
			return TaskStatus.Success;

		return TaskStatus.Failure;
	}

	public void handleDamage(ref HealthHandler.DamageInfo info){
		// This is decided before the hit is added, so the hit that crosses the threshold is still
		// zeroed: with 10 needed and 8 taken, a hit of 5 gives 13 taken and 0 applied.
		bool zero = false;
		if(!TakeDamageBeforeThreshold && DamageTaken < DamageNeeded.Value){
			zero = true;
		}

		DamageTaken += info.Damage;

		if(zero){
			info.Damage = 0;
		}
	}
}
