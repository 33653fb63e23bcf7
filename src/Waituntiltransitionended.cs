/*
 * Behavior-tree action that returns Running until the SurvivorRifle_Controller reports its
 * ranged-to-melee transition has ended, then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Survivor Melee")]
public class WaitUntilTransitionEnded : BaseEnemyAction {
	
	public override TaskStatus OnUpdate() {
		base.OnUpdate();

		SurvivorRifle_Controller survivorRifle = this.m_enemyController as SurvivorRifle_Controller;

		if (!survivorRifle.RangedToMeleeTransitionEnded)
			return TaskStatus.Running;
		else
			return TaskStatus.Success;
	}
}
