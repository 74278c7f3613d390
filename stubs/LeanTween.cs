// Stand-in for the LeanTween tweening library (global namespace): a small replacement of its own
// with delayed calls and float value tweens, eases, cancelling, and unscaled time. It is ticked once
// a frame from Engine.onUpdate; a tween tied to a GameObject stops when that object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal float delay, duration, from, to, passed;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal Func<float, float> ease = t => t;
    internal bool unscaled;
    internal int createdFrame;
    internal bool done;

    /// <summary>A unique id, for LeanTween.cancel(int).</summary>
    public int id { get; internal set; }

    /// <summary>Runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { unscaled = useEstimatedTime; return this; }
    public LTDescr setEaseInQuad() { ease = t => t * t; return this; }
    public LTDescr setEaseOutQuad() { ease = t => 1f - (1f - t) * (1f - t); return this; }
    public LTDescr setEaseOutBack()
    {
        const float s = 1.70158f;
        ease = t => { float u = t - 1f; return 1f + u * u * ((s + 1f) * u + s); };
        return this;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween() { Engine.onUpdate += Update; }

    /// <summary>Sets the capacity; there is no limit here.</summary>
    public static void init(int maxSimultaneousTweens) { }

    static LTDescr Add(LTDescr d)
    {
        d.id = ++lastId;
        d.createdFrame = Time.frameCount;
        tweens.Add(d);
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
        => Add(new LTDescr { delay = delayTime, onComplete = callback });

    /// <summary>Calls callOnUpdate with values from→to over time seconds (eased), every frame, the last one exactly to.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
        => Add(new LTDescr { target = gameObject, hasTarget = true, onUpdate = callOnUpdate, from = from, to = to, duration = time });

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens) if (d.hasTarget && ReferenceEquals(d.target, gameObject)) d.done = true;
        tweens.RemoveAll(d => d.done);
    }

    public static void cancel(int uniqueId)
    {
        foreach (LTDescr d in tweens) if (d.id == uniqueId) d.done = true;
        tweens.RemoveAll(d => d.done);
    }

    public static void cancelAll()
    {
        foreach (LTDescr d in tweens) d.done = true;
        tweens.Clear();
    }

    /// <summary>The tweens still running.</summary>
    public static int tweensRunning => tweens.Count;

    static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done) continue;
            if (d.hasTarget && d.target == null) { d.done = true; continue; } // its object was destroyed
            if (d.createdFrame == Time.frameCount) continue; // started during this frame: runs from the next
            d.passed += d.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            try
            {
                if (d.passed < d.delay) continue;
                float elapsed = d.passed - d.delay;
                bool finished = elapsed >= d.duration;
                if (d.onUpdate != null)
                {
                    float t = finished || d.duration <= 0f ? 1f : elapsed / d.duration;
                    d.onUpdate(finished ? d.to : d.from + (d.to - d.from) * d.ease(t));
                }
                if (finished)
                {
                    d.done = true;
                    d.onComplete?.Invoke();
                }
            }
            catch (Exception e)
            {
                d.done = true;
                Debug.LogException(e);
            }
        }
        tweens.RemoveAll(d => d.done);
    }
}
