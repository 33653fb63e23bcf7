/*
 * Cutscene event that sets the actor Animator's IK position for Goal to GoalPosition. Actors
 * without an Animator component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set IK Position", CutsceneItemGenre.ActorItem)]
	public class SetIKPositionAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public Vector3 GoalPosition;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			animator.SetIKPosition(Goal, GoalPosition);
		}
	}
}
