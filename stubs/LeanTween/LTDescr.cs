// Stand-in for the third-party LeanTween library: the description of one running tween, with the
// setters the project chains on it. LeanTween.Advance moves it on every frame.
using System;
using TMPro;
using UnityEngine;

public class LTDescr
{
    private static int lastId;

    /// <summary>The transform whose values the tween drives (the target GameObject's).</summary>
    public Transform trans;

    /// <summary>What the tween drives; read on every frame, so changing it changes what is applied.</summary>
    public TweenAction type;

    /// <summary>Number of this tween, unique for the run; LeanTween.cancel(int) takes it.</summary>
    public int uniqueId { get; private set; }

    /// <summary>Same number as uniqueId.</summary>
    public int id { get { return uniqueId; } }

    internal GameObject target;
    internal float time;
    internal float delay;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Vector3 from;
    internal Vector3 to;
    internal Color fromColor;
    internal Color toColor;
    internal Vector3 axis;
    internal bool hasFrom;
    internal bool stopped;

    private bool started;
    private float passed;
    private Quaternion startRotation;
    private Action onComplete;
    private Action<float> onUpdateFloat;
    private Action<Color> onUpdateColor;
    private Action<float, object> onUpdateObject;
    private object onUpdateParam;

    internal LTDescr(GameObject target, TweenAction type, float time)
    {
        if (target == null)
            throw new ArgumentNullException("gameObject", "LeanTween: no GameObject to tween");
        this.target = target;
        this.trans = target.transform;
        this.type = type;
        this.time = time;
        uniqueId = ++lastId;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    /// <summary>Seconds to wait before the tween starts; its start values are read only then.</summary>
    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>Fixes the start value instead of reading it from the target when the tween starts.</summary>
    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        hasFrom = true;
        return this;
    }

    /// <summary>Called once, after the last value has been applied. A cancelled tween never calls it.</summary>
    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>Called on every frame of the running tween with the current value (from.x → to.x) and the given object.</summary>
    public LTDescr setOnUpdate(Action<float, object> onUpdate, object onUpdateParam = null)
    {
        onUpdateObject = onUpdate;
        this.onUpdateParam = onUpdateParam;
        return this;
    }

    internal void SetOnUpdateFloat(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
    }

    internal void SetOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
    }

    /// <summary>
    /// Moves the tween on by dt seconds. Returns true when it has ended (finished, or its target
    /// is gone); the caller then removes it and, for a finished one, calls Complete.
    /// </summary>
    internal bool Advance(float dt, out bool finished)
    {
        finished = false;
        if (stopped)
            return true;
        if (target == null || trans == null)
        {
            // The GameObject was destroyed: the tween stops without completing.
            stopped = true;
            return true;
        }

        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 1e-5f)
                return false;
            dt = Math.Max(0f, -delay);
            delay = 0f;
        }

        if (!started)
        {
            started = true;
            ReadStart();
        }

        passed += dt;
        float ratio;
        if (time <= 0f || passed >= time - 1e-5f)
        {
            ratio = 1f;
            finished = true;
        }
        else
        {
            ratio = passed / time;
        }

        Apply(Ease(ease, ratio));
        if (finished)
            stopped = true;
        return finished || stopped;
    }

    internal void Complete()
    {
        if (onComplete != null)
            onComplete();
    }

    /// <summary>Reads the start values from the target at the moment the tween starts.</summary>
    private void ReadStart()
    {
        switch (type)
        {
            case TweenAction.ALPHA:
                if (!hasFrom)
                    from = new Vector3(TweenTarget.ReadColor(trans).a, 0f, 0f);
                break;
            case TweenAction.COLOR:
                fromColor = TweenTarget.ReadColor(trans);
                break;
            case TweenAction.MOVE_LOCAL_X:
                if (!hasFrom)
                    from = new Vector3(trans.localPosition.x, 0f, 0f);
                break;
            case TweenAction.MOVE_LOCAL_Y:
                if (!hasFrom)
                    from = new Vector3(trans.localPosition.y, 0f, 0f);
                break;
            case TweenAction.SCALE:
                if (!hasFrom)
                    from = trans.localScale;
                break;
            case TweenAction.ROTATE_LOCAL:
                if (!hasFrom)
                    from = trans.localEulerAngles;
                break;
            case TweenAction.ROTATE_AROUND:
                startRotation = trans.rotation;
                break;
            case TweenAction.ROTATE_AROUND_LOCAL:
                startRotation = trans.localRotation;
                break;
        }
    }

    private void Apply(float e)
    {
        float value = from.x + (to.x - from.x) * e;
        switch (type)
        {
            case TweenAction.ALPHA:
                TweenTarget.WriteAlpha(trans, value);
                break;
            case TweenAction.COLOR:
                TweenTarget.WriteColor(trans, LerpColor(fromColor, toColor, e));
                break;
            case TweenAction.CALLBACK_COLOR:
                if (onUpdateColor != null)
                    onUpdateColor(LerpColor(fromColor, toColor, e));
                break;
            case TweenAction.MOVE_LOCAL_X:
            {
                Vector3 p = trans.localPosition;
                trans.localPosition = new Vector3(value, p.y, p.z);
                break;
            }
            case TweenAction.MOVE_LOCAL_Y:
            {
                Vector3 p = trans.localPosition;
                trans.localPosition = new Vector3(p.x, value, p.z);
                break;
            }
            case TweenAction.SCALE:
                trans.localScale = LerpVector(from, to, e);
                break;
            case TweenAction.ROTATE_LOCAL:
                trans.localEulerAngles = LerpVector(from, to, e);
                break;
            case TweenAction.ROTATE_AROUND:
                // `to.x` degrees in all about a world axis, on top of the rotation at the start.
                trans.rotation = Quaternion.AngleAxis(to.x * e, axis) * startRotation;
                break;
            case TweenAction.ROTATE_AROUND_LOCAL:
                // `to.x` degrees in all about the object's own axis.
                trans.localRotation = startRotation * Quaternion.AngleAxis(to.x * e, axis);
                break;
        }

        if (type == TweenAction.CALLBACK && onUpdateFloat != null)
            onUpdateFloat(value);
        if (onUpdateObject != null)
            onUpdateObject(value, onUpdateParam);
    }

    /// <summary>Ease curves, t in [0,1] → progress in [0,1].</summary>
    internal static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            default:
                return t;
        }
    }

    private static Vector3 LerpVector(Vector3 a, Vector3 b, float e)
    {
        return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
    }

    private static Color LerpColor(Color a, Color b, float e)
    {
        return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
    }
}

/// <summary>
/// Where a colour or alpha tween lands: the target's SpriteRenderer, else its TextMeshPro, else its
/// Renderer's material. A target with none of them (a plain container) passes the value to each
/// descendant that has one. Components are looked up without GetComponent, so looking never adds
/// one to an object.
/// </summary>
internal static class TweenTarget
{
    private static T Find<T>(Transform t) where T : Component
    {
        T[] found = t.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    internal static Color ReadColor(Transform t)
    {
        Color c;
        if (TryRead(t, out c))
            return c;
        for (int i = 0; i < t.childCount; i++)
        {
            if (TryReadDeep(t.GetChild(i), out c))
                return c;
        }
        return new Color(1f, 1f, 1f, 1f);
    }

    internal static void WriteAlpha(Transform t, float alpha)
    {
        if (!TryWrite(t, alpha, null))
        {
            for (int i = 0; i < t.childCount; i++)
                WriteDeep(t.GetChild(i), alpha, null);
        }
    }

    internal static void WriteColor(Transform t, Color color)
    {
        if (!TryWrite(t, 0f, color))
        {
            for (int i = 0; i < t.childCount; i++)
                WriteDeep(t.GetChild(i), 0f, color);
        }
    }

    private static bool TryReadDeep(Transform t, out Color c)
    {
        if (TryRead(t, out c))
            return true;
        for (int i = 0; i < t.childCount; i++)
        {
            if (TryReadDeep(t.GetChild(i), out c))
                return true;
        }
        return false;
    }

    private static void WriteDeep(Transform t, float alpha, Color? color)
    {
        TryWrite(t, alpha, color);
        for (int i = 0; i < t.childCount; i++)
            WriteDeep(t.GetChild(i), alpha, color);
    }

    private static bool TryRead(Transform t, out Color c)
    {
        SpriteRenderer sprite = Find<SpriteRenderer>(t);
        if (sprite != null)
        {
            c = sprite.color;
            return true;
        }
        TextMeshPro text = Find<TextMeshPro>(t);
        if (text != null)
        {
            c = text.color;
            return true;
        }
        Renderer renderer = Find<Renderer>(t);
        if (renderer != null && renderer.material != null)
        {
            c = renderer.material.color;
            return true;
        }
        c = new Color(1f, 1f, 1f, 1f);
        return false;
    }

    /// <summary>Sets the whole colour when one is given, else only the alpha.</summary>
    private static bool TryWrite(Transform t, float alpha, Color? color)
    {
        SpriteRenderer sprite = Find<SpriteRenderer>(t);
        if (sprite != null)
        {
            sprite.color = Mix(sprite.color, alpha, color);
            return true;
        }
        TextMeshPro text = Find<TextMeshPro>(t);
        if (text != null)
        {
            text.color = Mix(text.color, alpha, color);
            return true;
        }
        Renderer renderer = Find<Renderer>(t);
        if (renderer != null && renderer.material != null)
        {
            renderer.material.color = Mix(renderer.material.color, alpha, color);
            return true;
        }
        return false;
    }

    private static Color Mix(Color current, float alpha, Color? color)
    {
        if (color.HasValue)
            return color.Value;
        current.a = alpha;
        return current;
    }
}
