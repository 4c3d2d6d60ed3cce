// Stand-in for the LeanTween tweening library: a small working replacement driven by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeSpring
}

/// <summary>
/// One running tween. The setters chain in any order.
/// </summary>
public class LTDescr
{
    internal GameObject gameObject;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool useEstimatedTime;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onComplete;
    internal bool started;
    internal bool done;

    /// <summary>Called once when the delay is over, to read the start value.</summary>
    internal Action onStart;
    /// <summary>Called each step with the eased progress (0 to 1, may overshoot).</summary>
    internal Action<float> onStep;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setUseEstimatedTime(bool useEstimatedTime)
    {
        this.useEstimatedTime = useEstimatedTime;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    internal float Eased(float t)
    {
        if (ease == LeanTweenType.easeSpring)
        {
            // Rises past the end value, swings back under it, and settles on it at t = 1.
            float rest = 1f - t;
            return 1f - rest * rest * rest * (float)Math.Cos(3.0 * Math.PI * t);
        }
        return t;
    }

    /// <summary>Advances by dt seconds; returns true when the tween has finished.</summary>
    internal bool Step(float dt)
    {
        passed += dt;
        if (passed < delay)
            return false;
        if (!started)
        {
            started = true;
            if (onStart != null)
                onStart();
        }
        float t = time > 0f ? (passed - delay) / time : 1f;
        if (t >= 1f)
        {
            if (onStep != null)
                onStep(1f);
            return true;
        }
        if (onStep != null)
            onStep(Eased(t));
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenUpdater updater;

    static LeanTween()
    {
        Engine.Resetting += () => tweens.Clear();
    }

    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time);
        d.onStep = t => callback(Lerp(from, to, t));
        return d;
    }

    /// <summary>A timer: the values go nowhere.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, time);
        Vector3 from = Vector3.zero;
        d.onStart = () => from = gameObject.transform.localScale;
        d.onStep = t => gameObject.transform.localScale = new Vector3(
            Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
        return d;
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(gameObject, time);
        float from = 0f;
        d.onStart = () => from = gameObject.transform.localPosition.y;
        d.onStep = t =>
        {
            Vector3 p = gameObject.transform.localPosition;
            p.y = Lerp(from, to, t);
            gameObject.transform.localPosition = p;
        };
        return d;
    }

    /// <summary>Fades the colour alpha of the object's Image, Text or SpriteRenderer.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        LTDescr d = Add(gameObject, time);
        Func<Color> get = null;
        Action<Color> set = null;
        UnityEngine.UI.Image image = gameObject.GetComponent<UnityEngine.UI.Image>();
        UnityEngine.UI.Text text = gameObject.GetComponent<UnityEngine.UI.Text>();
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        if (image != null)
        {
            get = () => image.color;
            set = c => image.color = c;
        }
        else if (text != null)
        {
            get = () => text.color;
            set = c => text.color = c;
        }
        else if (sprite != null)
        {
            get = () => sprite.color;
            set = c => sprite.color = c;
        }
        if (get == null)
            return d;
        float from = 0f;
        d.onStart = () => from = get().a;
        d.onStep = t =>
        {
            Color c = get();
            c.a = Lerp(from, to, t);
            set(c);
        };
        return d;
    }

    /// <summary>True while the object has a tween, delayed ones included.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
        {
            if (!d.done && d.gameObject == gameObject)
                return true;
        }
        return false;
    }

    /// <summary>Drops the object's tweens without running their completions.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
        {
            if (d.gameObject == gameObject)
                d.done = true;
        }
        tweens.RemoveAll(d => d.done);
    }

    /// <summary>The last step (t exactly 1) gives the end value exactly.</summary>
    static float Lerp(float from, float to, float t)
    {
        return t == 1f ? to : from + (to - from) * t;
    }

    static LTDescr Add(GameObject gameObject, float time)
    {
        if (updater == null)
        {
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            updater = host.AddComponent<LeanTweenUpdater>();
        }
        LTDescr d = new LTDescr();
        d.gameObject = gameObject;
        d.time = time;
        tweens.Add(d);
        return d;
    }

    internal static void Update(LeanTweenUpdater caller)
    {
        // A second updater (one left over from before a reset) must not step the tweens twice.
        if (caller != updater)
            return;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done)
                continue;
            if (d.gameObject == null)
            {
                d.done = true;
                continue;
            }
            if (d.Step(d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime))
            {
                d.done = true;
                if (d.onComplete != null)
                    d.onComplete();
            }
        }
        tweens.RemoveAll(d => d.done);
    }
}

/// <summary>The hidden object that steps the tweens once a frame.</summary>
class LeanTweenUpdater : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update(this);
    }
}
