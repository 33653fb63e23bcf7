/*
 * Cutscene event that poses the actor at a fixed point of a legacy clip. The state is enabled only
 * long enough for Sample to apply that pose and is then disabled, so the clip does not keep
 * playing. Time here is this class's field, not UnityEngine.Time. A null actor or missing
 * Animation component is skipped, and Reverse does nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Animation", "Sample Animation", CutsceneItemGenre.ActorItem)]
    public class SampleAnimationEvent : CinemaActorEvent
    {
        public string Animation = string.Empty;
        public float Time;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                Animation animation = actor.GetComponent<Animation>();
                if (!animation)
                {
                    return;
                }
                animation[this.Animation].time = Time;
                animation[this.Animation].enabled = true;
                animation.Sample();
                animation[this.Animation].enabled = false;
            }
        }

        public override void Reverse(GameObject actor)
        {
        }
    }
}
