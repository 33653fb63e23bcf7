// Stand-in for LeanTween, LTDescr and LeanTweenType (LeanTween): color and local-Y tweens on GameObjects, advanced each frame by a hidden ~LeanTween object.
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic
}

public class LTDescr
{
    internal GameObject trans;
    internal float time, delay, passed;
    internal Ease ease = Ease.Linear;
    internal bool started, done;
    internal Func<float> getF;
    internal Action<float> setF;
    internal float fromF, toF;
    internal Func<Color> getC;
    internal Action<Color> setC;
    internal Color fromC, toC;

    /// <summary>
    /// Easing uses the DOTween curve that has the same name without its ease prefix, so easeOutQuad
    /// becomes Ease.OutQuad, and linear or notUsed give Ease.Linear. LeanTween itself computes its
    /// own ease equations.
    /// </summary>
    public LTDescr setEase(LeanTweenType easeType)
    {
        Ease e;
        string name = easeType.ToString();
        ease = name.StartsWith("ease") && Enum.TryParse(name.Substring(4), out e) ? e : Ease.Linear;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    internal void Update(float dt)
    {
        if (trans == null) { done = true; return; }
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (getF != null) fromF = getF();
            if (getC != null) fromC = getC();
        }
        passed += dt;
        float f = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float k = EaseManager.Evaluate(ease, f);
        if (setF != null) setF(fromF + (toF - fromF) * k);
        if (setC != null) setC(new Color(fromC.r + (toC.r - fromC.r) * k, fromC.g + (toC.g - fromC.g) * k, fromC.b + (toC.b - fromC.b) * k, fromC.a + (toC.a - fromC.a) * k));
        if (f >= 1f) done = true;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;
    static bool hooked;

    static LTDescr Add(LTDescr d)
    {
        if (!hooked) { hooked = true; Engine.ResetHooks += () => { tweens.Clear(); runner = null; }; }
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            runner = go.AddComponent<LeanTween>();
            DontDestroyOnLoad(go);
        }
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray()) if (!d.done) d.Update(dt);
        tweens.RemoveAll(d => d.done);
    }

    /// <summary>
    /// This stub has only colour and local-Y tweens, unlike LeanTween, which also offers move,
    /// scale, rotate, alpha and value tweens and completion callbacks on LTDescr.
    /// </summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        var d = new LTDescr { trans = gameObject, time = time, toC = to };
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr != null) { d.getC = () => sr.color; d.setC = c => sr.color = c; }
        else
        {
            Renderer r = gameObject.GetComponent<Renderer>();
            if (r != null) { d.getC = () => r.material.color; d.setC = c => r.material.color = c; }
        }
        return Add(d);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        var d = new LTDescr { trans = gameObject, time = time, toF = to };
        d.getF = () => t.localPosition.y;
        d.setF = y => { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x, y, p.z); };
        return Add(d);
    }

    public static bool isTweening(GameObject gameObject = null)
    {
        foreach (var d in tweens)
            if (!d.done && (gameObject == null || d.trans == gameObject)) return true;
        return false;
    }
}
