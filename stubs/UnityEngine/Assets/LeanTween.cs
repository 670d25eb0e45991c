// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): plain replacement written from the app's calls; tweens a GameObject's local x or y scale on the player loop through a hidden runner object named "LeanTween".
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    /// <summary>Straight from the start value to the target (the default).</summary>
    linear,
    /// <summary>Out to the target and back: the value reaches the target halfway and ends at the start value.</summary>
    punch,
}

/// <summary>One running tween of one axis of a GameObject's local scale.</summary>
public class LTDescr
{
    internal GameObject target;
    internal bool yAxis;
    internal float from, to, time, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Moves the tween on by dt seconds; true when it has ended.
    internal bool Advance(float dt)
    {
        passed += dt;
        float t = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        float k = ease == LeanTweenType.punch ? Mathf.Sin(Mathf.PI * t) : t;
        if (ease == LeanTweenType.punch && t >= 1f) k = 0f;
        Vector3 s = target.transform.localScale;
        if (yAxis) s.y = from + (to - from) * k; else s.x = from + (to - from) * k;
        target.transform.localScale = s;
        return t >= 1f;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    /// <summary>True while a tween of this object runs.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
            if (d.target == gameObject) return true;
        return false;
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time) => Add(gameObject, false, to, time);

    public static LTDescr scaleY(GameObject gameObject, float to, float time) => Add(gameObject, true, to, time);

    static LTDescr Add(GameObject gameObject, bool yAxis, float to, float time)
    {
        if (runner == null) runner = new GameObject("LeanTween").AddComponent<LeanTweenRunner>();
        Vector3 s = gameObject.transform.localScale;
        var d = new LTDescr { target = gameObject, yAxis = yAxis, from = yAxis ? s.y : s.x, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    // Called once a frame by the runner.
    internal static void Step(float dt)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.target == null) { tweens.Remove(d); continue; }
            if (!d.Advance(dt)) continue;
            tweens.Remove(d);
            d.onComplete?.Invoke();
        }
    }
}

internal sealed class LeanTweenRunner : MonoBehaviour
{
    void Update() => LeanTween.Step(Time.deltaTime);
}
