/*
 * Cutscene event that calls Animator.MatchTarget to bring the chosen avatar body part to the
 * target's position and rotation between normalized times startTime and targetTime. The mask of
 * Vector3.one and 0 matches position on all three axes and gives rotation no weight.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Match Target", CutsceneItemGenre.MecanimItem)]
	public class MatchTargetEvent : CinemaActorEvent
	{
		public GameObject target;
		public AvatarTarget avatarTarget;

		public float startTime;
		public float targetTime;

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponent<Animator>();

			if (animator == null)
			{
				return;
			}

			MatchTargetWeightMask mask = new MatchTargetWeightMask(Vector3.one, 0f);

			animator.MatchTarget(target.transform.position, target.transform.rotation, avatarTarget, mask, startTime, targetTime);
		}
	}
}
