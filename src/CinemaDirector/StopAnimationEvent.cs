/*
 * Cutscene event that stops the named clip on the actor's legacy Animation component. It skips a
 * null actor or one with no Animation component. Reverse does nothing, so playing backwards does
 * not restart the clip.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Animation", "Stop Animation", CutsceneItemGenre.ActorItem)]
    public class StopAnimationEvent : CinemaActorEvent
    {
        public string Animation = string.Empty;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                Animation animation = actor.GetComponent<Animation>();
                if (!animation)
                {
                    return;
                }
                animation.Stop(this.Animation);
            }
        }

        public override void Reverse(GameObject actor)
        {
        }
    }
}
