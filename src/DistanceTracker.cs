/*
 * Condition that fails until the player first comes within Radius of the enemy, then succeeds
 * whenever the player is outside that radius again.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Brick")]
public class DistanceTracker : Conditional {

	public SharedEnemyController EnemyController;
	public SharedTransform TargetTransform;

	public SharedFloat Radius;
	private float radiusSqr;

	private bool targetEnteredRadius;

	public override void OnAwake ()
	{
		base.OnAwake ();
		// Radius is squared once at awake, so later changes to it are not picked up; the
		// comparisons use sqrMagnitude to avoid a square root.
		radiusSqr = Radius.Value * Radius.Value;
		targetEnteredRadius = false;
	}

	public override TaskStatus OnUpdate ()
	{
		Vector3 diff = EnemyController.Value.transform.position - StrafeMan_Controller.playerGameObject.transform.position;

		// The flag is never cleared, so after the first entry only the outside test matters.
		if(!targetEnteredRadius){
			if(diff.sqrMagnitude <= radiusSqr){
				targetEnteredRadius = true;
			}else{
				return TaskStatus.Failure;
			}
		}
		if(diff.sqrMagnitude > radiusSqr)
			return TaskStatus.Success;
		
		return TaskStatus.Failure;
	}
}
