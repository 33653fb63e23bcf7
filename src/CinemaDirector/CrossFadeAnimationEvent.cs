/*
 * Cutscene event that cross-fades the actor's legacy Animation component to the named clip in the
 * chosen PlayMode. It passes TargetWeight as the fade length argument. A null actor, or one with
 * no Animation component, is skipped, and Reverse does nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Animation", "Cross Fade Animation", CutsceneItemGenre.ActorItem)]
    public class CrossFadeAnimationEvent : CinemaActorEvent
    {
        public string Animation = string.Empty;
        public PlayMode PlayMode;
        public float TargetWeight = 1.0f;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                Animation animation = actor.GetComponent<Animation>();
                if (!animation)
                {
                    return;
                }
                animation.CrossFade(this.Animation, this.TargetWeight, this.PlayMode);
            }
        }

        public override void Reverse(GameObject actor)
        {
        }
    }
}
