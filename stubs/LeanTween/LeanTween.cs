// Stand-in for the third-party LeanTween library: the static entry points the project calls. Each
// call makes a tween (LTDescr) that really runs over the following frames, driven by a hidden
// LeanTweenRunner on a DontDestroyOnLoad GameObject made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenRunner runner;

    /// <summary>Fades the object's alpha (sprite, text or material colour) to `to`.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.ALPHA, time));
        d.to = new Vector3(to, 0f, 0f);
        return d;
    }

    /// <summary>Tweens the object's colour (sprite, text or material) to `to`, alpha included.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.COLOR, time));
        d.toColor = to;
        return d;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.MOVE_LOCAL_X, time));
        d.to = new Vector3(to, 0f, 0f);
        return d;
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.MOVE_LOCAL_Y, time));
        d.to = new Vector3(to, 0f, 0f);
        return d;
    }

    /// <summary>Tweens localScale to `to`.</summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.SCALE, time));
        d.to = to;
        return d;
    }

    /// <summary>Tweens localEulerAngles to `to`, component by component.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.ROTATE_LOCAL, time));
        d.to = to;
        return d;
    }

    /// <summary>Turns the object by `add` degrees in all about a world-space axis.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.ROTATE_AROUND, time));
        d.axis = axis;
        d.to = new Vector3(add, 0f, 0f);
        return d;
    }

    /// <summary>Turns the object by `add` degrees in all about its own (local) axis.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.ROTATE_AROUND_LOCAL, time));
        d.axis = axis;
        d.to = new Vector3(add, 0f, 0f);
        return d;
    }

    /// <summary>Calls onUpdate every frame with a float going from `from` to `to`.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.CALLBACK, time));
        d.setFrom(new Vector3(from, 0f, 0f));
        d.to = new Vector3(to, 0f, 0f);
        d.SetOnUpdateFloat(callOnUpdate);
        return d;
    }

    /// <summary>Calls onUpdate every frame with a colour going from `from` to `to`.</summary>
    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(new LTDescr(gameObject, TweenAction.CALLBACK_COLOR, time));
        d.fromColor = from;
        d.toColor = to;
        d.SetOnUpdateColor(callOnUpdate);
        return d;
    }

    /// <summary>Stops every tween on the object, where it is; no onComplete is called.</summary>
    public static void cancel(GameObject gameObject)
    {
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            LTDescr d = tweens[i];
            if (ReferenceEquals(d.target, gameObject))
            {
                d.stopped = true;
                tweens.RemoveAt(i);
            }
        }
    }

    /// <summary>Stops the tween with this uniqueId; no onComplete is called.</summary>
    public static void cancel(int uniqueId)
    {
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            LTDescr d = tweens[i];
            if (d.uniqueId == uniqueId)
            {
                d.stopped = true;
                tweens.RemoveAt(i);
            }
        }
    }

    /// <summary>Stops every tween of every object; no onComplete is called.</summary>
    public static void cancelAll()
    {
        foreach (LTDescr d in tweens)
            d.stopped = true;
        tweens.Clear();
    }

    private static LTDescr Add(LTDescr d)
    {
        if (runner == null)
        {
            // No runner, or the engine's world was reset (which destroyed it): tweens of that
            // world are dropped.
            foreach (LTDescr stale in tweens)
                stale.stopped = true;
            tweens.Clear();
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<LeanTweenRunner>();
        }
        tweens.Add(d);
        return d;
    }

    /// <summary>
    /// One frame: every tween that was running when the frame began moves on by dt. Tweens made
    /// during the frame (by an onComplete, say) start on the next one; tweens cancelled during
    /// it are skipped.
    /// </summary>
    internal static void Advance(float dt)
    {
        if (tweens.Count == 0)
            return;
        LTDescr[] running = tweens.ToArray();
        foreach (LTDescr d in running)
        {
            if (d.stopped)
                continue;
            try
            {
                bool finished;
                if (!d.Advance(dt, out finished))
                    continue;
                tweens.Remove(d);
                if (finished)
                    d.Complete();
            }
            catch (Exception e)
            {
                // A throwing callback ends its own tween and is logged as the engine logs a
                // script's error; the other tweens still move on this frame.
                d.stopped = true;
                tweens.Remove(d);
                Debug.LogException(e);
            }
        }
    }
}

/// <summary>Hidden component that moves every tween on by Time.deltaTime each frame.</summary>
public sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Advance(Time.deltaTime);
    }
}
