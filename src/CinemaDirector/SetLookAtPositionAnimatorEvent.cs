/*
 * Cutscene event that sets the actor Animator's look-at target to the world position
 * LookAtPosition has when the event triggers. Actors without an Animator component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set Look At Position", CutsceneItemGenre.ActorItem, CutsceneItemGenre.MecanimItem)]
	public class SetLookAtPositionAnimatorEvent : CinemaActorEvent
	{
		public Transform LookAtPosition;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			animator.SetLookAtPosition(LookAtPosition.position);
		}
	}
}
