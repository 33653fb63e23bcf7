/*
 * Behavior-tree action that hands its shared aim-idle flag, laser-sight flag and aim target to a
 * SurvivorRanged_Controller.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Survivor Ranged")]
public class SetAimIdle : BaseEnemyAction {

	public SharedBool AimIdle;

	public SharedBool EnableLaserSight;

	public SharedTransform AimTarget;

	public override TaskStatus OnUpdate () {
		base.OnUpdate();

		SurvivorRanged_Controller src = this.m_enemyController as SurvivorRanged_Controller;
		if (src) {
			src.SetAimIdle(AimIdle.Value, EnableLaserSight.Value, AimTarget.Value);
		}
		else {
			Debug.LogError("Controller is not a Survivor Ranged Controller!");
		}

		// Succeeds even when the controller cast fails and only an error is logged.
		return TaskStatus.Success;
	}

}
