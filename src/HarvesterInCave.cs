/*
 * Behavior Designer conditional that caches the shared controller as a Harvester_Controller on
 * awake; its update returns Failure every time, whatever that controller's state.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Harvester")]
public class HarvesterInCave : Conditional {
	
	public SharedEnemyController Controller;

	protected Harvester_Controller harvesterController;
	
	public override void OnAwake() {
		base.OnAwake();
		if (!harvesterController) {
			harvesterController = Controller.Value as Harvester_Controller;
		}
	}
	
	
	public override TaskStatus OnUpdate() {
		
		return TaskStatus.Failure;
	}
}
