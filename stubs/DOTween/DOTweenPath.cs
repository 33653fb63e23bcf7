// Stand-in for DG.Tweening.DOTweenPath (DOTween Pro): a component that moves its transform along its waypoints.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : ABSAnimationComponent
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public LoopType loopType = LoopType.Restart;
        public int loops = 1;
        public string id = "";
        public PathType pathType = PathType.Linear;
        public int pathResolution = 10;
        public bool isClosedPath;
        public bool isLocal;
        public bool autoPlay = true;
        public bool autoKill = true;
        public bool isActive = true;
        /// <summary>
        /// There are no orientation settings here, unlike DOTween Pro's path component, which has
        /// options such as orientType and lookAt for turning the transform along the path.
        /// </summary>
        public List<Vector3> wps = new List<Vector3>();

        void Awake() { Create(); }

        void Start() { if (tween == null) Create(); }

        void Create()
        {
            if (!isActive || wps == null || wps.Count < 1) return;
            var t = new PathTweener(transform, wps.ToArray(), duration, pathType, isLocal, isClosedPath, pathResolution);
            t.delay = t.delayLeft = delay;
            t.easeType = easeType;
            t.loops = loops;
            t.loopType = loopType == LoopType.Incremental ? LoopType.Restart : loopType;
            t.id = id;
            t.autoKill = autoKill;
            t.onComplete = FireOnComplete;
            tween = TweenManager.Add(t);
            if (!autoPlay) tween.Pause();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }

        public Vector3[] GetDrawPoints()
        {
            var pt = tween as PathTweener;
            if (pt != null && pt.path != null) return pt.path.drawPoints;
            return new TweenPath(isLocal ? transform.localPosition : transform.position, wps, pathType, isClosedPath, pathResolution).drawPoints;
        }

        public override void DOPlay() { tween.Play(); }
        public override void DOPlayBackwards() { tween.PlayBackwards(); }
        public override void DOPlayForward() { tween.PlayForward(); }
        public override void DORestart(bool fromHere = false) { if (tween != null) tween.Restart(true); }
    }
}
