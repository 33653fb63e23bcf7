/*
 * Condition that succeeds while TargetTransform lies within Range of the controller's transform,
 * or of this GameObject's, and fails when no target is set.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class TargetWithinRange : Conditional
{
	public SharedFloat Range = 6f;
	public SharedEnemyController Controller;
	public SharedTransform TargetTransform;

	protected Transform controllerTransform;

	protected float sqRange;

	public override void OnStart(){
		sqRange = Range.Value * Range.Value;

		if(Controller.Value != null){
			controllerTransform = Controller.Value.Transform;
		}else{
			controllerTransform = gameObject.transform;
		}
	}

	public override TaskStatus OnUpdate(){

		if(TargetTransform.Value == null){
			return TaskStatus.Failure;
		}

		// The distances are compared squared, so a target exactly at Range counts as within.
		if((TargetTransform.Value.position - controllerTransform.position).sqrMagnitude > sqRange){
			return TaskStatus.Failure;
		}
		return TaskStatus.Success;
	}
}
