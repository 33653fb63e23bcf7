using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Survivor Melee")]
public class ShootHack : BaseEnemyAction {

	public override TaskStatus OnUpdate () {
		base.OnUpdate();

		// Starts, fires and then subscribes; the handler only runs on a later OnRangedAttack, and
		// each run of this task replaces its earlier subscription.
		m_enemyController.OnStartRangedAttack(0, m_enemyController.CurrentTarget);
		m_enemyController.AE_OnRangedAttack(0);
		m_enemyController.OnRangedAttack -= OnAttack;
		m_enemyController.OnRangedAttack += OnAttack;



		return TaskStatus.Success;
	}

	void OnAttack() {
		m_enemyController.OnRangedAttack -= OnAttack;
		m_enemyController.OnEndRangedAttack();
	}

}
