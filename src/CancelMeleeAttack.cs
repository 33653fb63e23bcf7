/*
 * Animator state behaviour that cancels an unfinished melee attack on the same object's
 * Enemy_Controller when its state exits.
 */
using UnityEngine;

public class CancelMeleeAttack : StateMachineBehaviour
{
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Enemy_Controller ec = animator.GetComponent<Enemy_Controller>();
		if (ec != null && ec.CurrentlyMeleeAttacking)
		{
			ec.CancelMeleeAttack();
		}
	}
}
