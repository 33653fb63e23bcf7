// Stand-in for Cinema Director's core (Cinema Suite): Cutscene playback over time, timeline items, actor events and actions, the item attribute.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    public enum CutsceneItemGenre { GenericItem, ActorItem, TransitionItem, AudioClipItem, CameraShot, MecanimItem, CurveClipItem, GlobalItem }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CutsceneItemAttribute : Attribute
    {
        public string Category { get; private set; }
        public string Label { get; private set; }
        public CutsceneItemGenre[] Genres { get; private set; }
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres) { Category = category; Label = label; Genres = genres; }
    }

    // Holds the actor that the items below it act on.
    public class ActorTrackGroup : MonoBehaviour
    {
        public Transform Actor;
    }

    public abstract class TimelineItem : MonoBehaviour
    {
        [SerializeField] protected float firetime;
        public float Firetime { get { return firetime; } set { firetime = value; } }
        public Cutscene Cutscene { get { return GetComponentInParent<Cutscene>(); } }

        protected GameObject GetActor()
        {
            var group = GetComponentInParent<ActorTrackGroup>();
            return group != null && group.Actor != null ? group.Actor.gameObject : null;
        }

        internal abstract void Advance(float previousTime, float runningTime, float deltaTime);
        internal virtual void Rewind(float previousTime, float runningTime) { }
    }

    public abstract class CinemaActorEvent : TimelineItem
    {
        public abstract void Trigger(GameObject actor);
        public virtual void Reverse(GameObject actor) { }

        internal override void Advance(float previousTime, float runningTime, float deltaTime)
        {
            if (previousTime < firetime && runningTime >= firetime) { var a = GetActor(); if (a != null) Trigger(a); }
        }

        internal override void Rewind(float previousTime, float runningTime)
        {
            if (previousTime >= firetime && runningTime < firetime) { var a = GetActor(); if (a != null) Reverse(a); }
        }
    }

    /// <summary>
    /// CinemaActorAction has no Rewind here, so moving time back over an action never calls its
    /// ReverseTrigger or ReverseEnd; Cinema Director calls them when time goes back across an
    /// action.
    /// </summary>
    public abstract class CinemaActorAction : TimelineItem
    {
        [SerializeField] protected float duration;
        public float Duration { get { return duration; } set { duration = value; } }
        public float EndTime { get { return firetime + duration; } }

        public abstract void Trigger(GameObject actor);
        public virtual void UpdateTime(GameObject actor, float time, float deltaTime) { }
        public abstract void End(GameObject actor);
        public virtual void ReverseTrigger(GameObject actor) { }
        public virtual void ReverseEnd(GameObject actor) { }

        internal override void Advance(float previousTime, float runningTime, float deltaTime)
        {
            var actor = GetActor();
            if (actor == null) return;
            bool wasIn = previousTime >= firetime && previousTime < EndTime;
            bool isIn = runningTime >= firetime && runningTime < EndTime;
            if (!wasIn && runningTime >= firetime && previousTime < EndTime) Trigger(actor);
            if (isIn) UpdateTime(actor, runningTime - firetime, deltaTime);
            if (previousTime < EndTime && runningTime >= EndTime) End(actor);
        }
    }

    public class Cutscene : MonoBehaviour
    {
        public enum CutsceneState { Inactive, Playing, Paused, Scrubbing, PreviewPlaying }

        [SerializeField] float duration = 30f;
        [SerializeField] float playbackSpeed = 1f;
        [SerializeField] bool isLooping;
        [SerializeField] bool isSkippable = true;
        float runningTime;

        public float Duration { get { return duration; } set { duration = value; } }
        public float RunningTime { get { return runningTime; } set { SetRunningTime(value); } }
        public float PlaybackSpeed { get { return playbackSpeed; } set { playbackSpeed = value; } }
        public bool IsLooping { get { return isLooping; } set { isLooping = value; } }
        public bool IsSkippable { get { return isSkippable; } set { isSkippable = value; } }
        public CutsceneState State { get; private set; }

        public event EventHandler CutsceneStarted;
        public event EventHandler CutsceneFinished;
        public event EventHandler CutscenePaused;

        public void Play()
        {
            if (State == CutsceneState.Playing) return;
            bool fresh = State == CutsceneState.Inactive;
            State = CutsceneState.Playing;
            if (fresh && CutsceneStarted != null) CutsceneStarted(this, EventArgs.Empty);
        }

        public void Pause()
        {
            if (State != CutsceneState.Playing) return;
            State = CutsceneState.Paused;
            if (CutscenePaused != null) CutscenePaused(this, EventArgs.Empty);
        }

        public void Stop()
        {
            runningTime = 0;
            State = CutsceneState.Inactive;
            if (CutsceneFinished != null) CutsceneFinished(this, EventArgs.Empty);
        }

        public void Skip() { if (isSkippable) { SetRunningTime(duration); Stop(); } }

        public void SetRunningTime(float time)
        {
            float prev = runningTime;
            runningTime = Mathf.Clamp(time, 0, duration);
            if (runningTime >= prev) Step(prev, runningTime, runningTime - prev);
            else foreach (var item in GetComponentsInChildren<TimelineItem>()) item.Rewind(prev, runningTime);
        }

        void Step(float prev, float now, float delta)
        {
            // Each TimelineItem anywhere under the cutscene is advanced straight from here, in
            // GetComponentsInChildren order; Cinema Director passes time through its track groups
            // and tracks instead, which this stub does not model.
            foreach (var item in GetComponentsInChildren<TimelineItem>()) item.Advance(prev, now, delta);
        }

        void Update()
        {
            if (State != CutsceneState.Playing) return;
            float prev = runningTime;
            float delta = Time.deltaTime * playbackSpeed;
            runningTime = Mathf.Min(runningTime + delta, duration);
            Step(prev, runningTime, delta);
            if (runningTime >= duration)
            {
                if (isLooping) { runningTime = 0; }
                else Stop();
            }
        }
    }
}
