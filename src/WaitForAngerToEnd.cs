/*
 * Behavior-tree action for acid survivors that returns Running until the controller reports that
 * its anger has ended, and then succeeds. While waiting, it turns toward RotateTowardsTransform
 * when one is set. Other controllers fail with an error.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/SurvivorAcid")]
public class WaitForAngerToEnd : BaseEnemyAction {

	[SerializeField]
	private SharedTransform RotateTowardsTransform;

	// Cached for convenience only
	protected SurvivorAcid_Controller m_survivorAcidController;

	public override void OnStart() {
		base.OnStart();

		// Cast only while still null; a failed cast stays null and is tried again on each start.
		if (m_survivorAcidController == null)
			m_survivorAcidController = this.m_enemyController as SurvivorAcid_Controller;
	}
	
	public override TaskStatus OnUpdate() {
		base.OnUpdate();

		if (m_survivorAcidController == null) {
			Debug.LogError("This conditional is only for survivor acid enemies!", this.gameObject);
			return TaskStatus.Failure;
		}

		if (m_survivorAcidController.AngerHasEnded)
			return TaskStatus.Success;
		else {
			if (RotateTowardsTransform.Value != null) {
				RotateTowards(RotateTowardsTransform.Value.position - m_transform.position);
			}

			return TaskStatus.Running;
		}
	}


}
