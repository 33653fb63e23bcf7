/*
 * Condition that succeeds while the player is within Range of the controller's transform, or of
 * this GameObject when no controller is set.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class PlayerWithinRange : Conditional
{
	public SharedFloat Range = 6f;
	public SharedEnemyController Controller;

	protected Transform playerTransform;
	protected Transform controllerTransform;

	protected float sqRange;

	public override void OnStart(){
		// Range is squared at start so the check can compare against sqrMagnitude; a distance
		// exactly equal to Range still succeeds.
		sqRange = Range.Value * Range.Value;

		if(Controller.Value != null){
			controllerTransform = Controller.Value.Transform;
		}else{
			controllerTransform = gameObject.transform;
		}
	}

	public override TaskStatus OnUpdate(){
		// The player transform is cached the first time a player exists, and the check returns
		// failure until then.
		if(playerTransform == null){
			GameObject player = StrafeMan_Controller.playerGameObject;
			if(player == null){
				return TaskStatus.Failure;
			}
			playerTransform = player.transform;
		}


		if((playerTransform.position - controllerTransform.position).sqrMagnitude > sqRange){
			return TaskStatus.Failure;
		}
		return TaskStatus.Success;
	}
}
