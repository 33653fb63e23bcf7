/*
 * Cutscene event that rewinds the named clip on the actor's legacy Animation component. It skips a
 * null actor or one with no Animation component. Reverse does nothing, so the rewind is not undone
 * when the cutscene plays backwards.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Animation", "Rewind Animation", CutsceneItemGenre.ActorItem)]
    public class RewindAnimationEvent : CinemaActorEvent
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
                animation.Rewind(this.Animation);
            }
        }

        public override void Reverse(GameObject actor)
        {
        }
    }
}
