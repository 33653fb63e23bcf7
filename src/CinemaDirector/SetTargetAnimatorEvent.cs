/*
 * Cutscene event that passes TargetIndex and TargetNormalizedTime to Animator.SetTarget. Actors
 * without an Animator component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set Target", CutsceneItemGenre.ActorItem)]
	public class SetTargetAnimatorEvent : CinemaActorEvent
	{
		public AvatarTarget TargetIndex;
		public float TargetNormalizedTime;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			animator.SetTarget(TargetIndex, TargetNormalizedTime);
		}
	}
}
