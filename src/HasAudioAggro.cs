/*
 * Condition mirroring the enemy controller's HasBeenAudioAggrod flag, filling the shared
 * controller from this GameObject the first time it is empty.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy")]
public class HasAudioAggro : Conditional 
{
	public SharedEnemyController Controller;

	public override TaskStatus OnUpdate() {
		if(Controller.Value == null){
			Controller.Value = gameObject.GetComponent<Enemy_Controller>();
		}
		if(Controller.Value.HasBeenAudioAggrod){
			return TaskStatus.Success;
		}else{
			return TaskStatus.Failure;
		}
	}
}
