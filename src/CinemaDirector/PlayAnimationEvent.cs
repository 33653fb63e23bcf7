using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Animation", "Play Animation", CutsceneItemGenre.ActorItem)]
    public class PlayAnimationEvent : CinemaActorAction
    {
        /// <summary>
        /// The animation clip trigger by this event
        /// </summary>
        public AnimationClip animationClip;

        public WrapMode wrapMode;

        /// <summary>
        /// Clamps the event's duration down to the clip length unless it loops or ping-pongs. It
        /// never lengthens it.
        /// </summary>
        public void Update()
        {
            //Ensure the duration of this event is the same as the animation clip, unless the animation is set to infinite looping.
            if (this.wrapMode != WrapMode.Loop && this.wrapMode != WrapMode.PingPong &&
                this.animationClip && this.Duration > this.animationClip.length)
            {
                this.Duration = this.animationClip.length;
            }
        }

        /// <summary>
        /// Only sets the wrap mode. Playback and posing happen in UpdateTime.
        /// </summary>
        public override void Trigger(GameObject Actor)
        {
            Animation animation = Actor.GetComponent<Animation>();
            if (!this.animationClip || !animation)
            {
                return;
            }
            //Set the wrap mode for the animation
            animation.wrapMode = this.wrapMode;
        }

        /// <summary>
        /// The clip is posed at runningTime on every update, so the cutscene clock, not the
        /// Animation component, drives the clip time.
        /// </summary>
        public override void UpdateTime(GameObject Actor, float runningTime, float deltaTime)
        {
            Animation animation = Actor.GetComponent<Animation>();
            if (!animation || this.animationClip == null)
            {
                return;
            }

            //Add the animation if it doesn't exist.
            if (animation[this.animationClip.name] == null)
            {
                // On first use the clip is added under its own name, so later lookups by that name
                // find it.
                animation.AddClip(this.animationClip, this.animationClip.name);
            }

            AnimationState animationState = animation[this.animationClip.name];
            //Play the animation if its not
            if (!animation.IsPlaying(this.animationClip.name))
            {
                animation.wrapMode = wrapMode;
                animation.Play(this.animationClip.name);
            }

            //Change the animation time.
            animationState.time = runningTime;
            // The state is enabled only for Sample and disabled again, so the component does not
            // advance it between updates.
            animationState.enabled = true;
            animation.Sample();
            animationState.enabled = false;
        }

        /// <summary>
        /// Stops every animation on the actor, not just this clip.
        /// </summary>
        public override void End(GameObject Actor)
        {
            Animation animation = Actor.GetComponent<Animation>();
            if (animation)
            {
                animation.Stop();
            }
        }
    }
}
