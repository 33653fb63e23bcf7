/*
 * Cutscene event that sets the actor Animator's IK position weight for Goal to Value. Actors
 * without an Animator component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set IK Position Weight", CutsceneItemGenre.ActorItem)]
	public class SetIKPositionWeightAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public float Value;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			animator.SetIKPositionWeight(Goal, Value);
		}
	}
}
