/*
 * Cutscene event that sets the actor Animator's IK rotation for Goal to GoalRotation. Actors
 * without an Animator component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set IK Rotation", CutsceneItemGenre.ActorItem)]
	public class SetIKRotationAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public Quaternion GoalRotation;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			animator.SetIKRotation(Goal, GoalRotation);
		}
	}
}
