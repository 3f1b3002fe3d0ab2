// Stand-in for the LeanTween tween engine (the game's modified copy): tweens run on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, once, clamp, pingPong, linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic,
    easeOutQuart, easeOutCirc, easeInSine, easeInOutSine, easeOutExpo, easeOutBack, easeOutBounce, easeShake
}

/// <summary>One tween: set up with the set... calls, stepped by LeanTween on every frame.</summary>
public class LTDescr
{
    internal GameObject target;
    internal float time, delay, passed, direction = 1f;
    internal int loopCount, frameCreated;
    internal LeanTweenType loopType = LeanTweenType.once, ease = LeanTweenType.linear;
    internal bool unscaled, paused, started, done, completeOnRepeat;
    internal Func<Func<float, float>> init; // called when the delay ends: captures the start, returns apply(eased) -> value
    internal Func<float, float> apply;
    internal Action onComplete;
    internal Action<float> onUpdate;

    /// <summary>
    /// Ids here are a running count from 1. LeanTween packs a slot index and a reuse counter into
    /// each unique id, so the numbers differ, though each still names one tween.
    /// </summary>
    public int uniqueId { get; internal set; }
    public int id { get { return uniqueId; } }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnCompleteOnRepeat(bool isOn) { completeOnRepeat = isOn; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setEaseOutExpo() { return setEase(LeanTweenType.easeOutExpo); }
    public LTDescr setEaseInSine() { return setEase(LeanTweenType.easeInSine); }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setEaseOutCubic() { return setEase(LeanTweenType.easeOutCubic); }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { unscaled = useUnScaledTime; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime = true) { unscaled = useEstimatedTime; return this; }
    // Nothing here clears all tweens at once, so the flag has nothing to guard.
    public LTDescr setDontDestroyOnClearAll() { return this; }

    /// <summary>Goes there and back: loops round trips (-1 or none: for ever).</summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        loopType = LeanTweenType.pingPong;
        loopCount = loops <= 0 ? -1 : loops * 2;
        return this;
    }

    public LTDescr setLoopClamp()
    {
        loopType = LeanTweenType.clamp;
        if (loopCount == 0) loopCount = -1;
        return this;
    }

    /// <summary>Runs repeat times in all (-1: for ever), restarting from the start unless ping-ponging.</summary>
    public LTDescr setRepeat(int repeat)
    {
        loopCount = repeat;
        if (loopType == LeanTweenType.once && (repeat > 1 || repeat < 0)) loopType = LeanTweenType.clamp;
        return this;
    }

    /// <summary>Advances by one frame; returns false once the tween is over.</summary>
    internal bool Step(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 1e-5f) return true;
            started = true;
            apply = init != null ? init() : null;
            dt = Mathf.Max(0f, -delay); // what is left of this frame after the delay
        }
        passed += dt * direction;
        bool legEnd = direction > 0 ? passed >= time - 1e-5f : passed <= 1e-5f;
        if (legEnd) passed = direction > 0 ? time : 0f;
        Apply();
        if (!legEnd) return true;
        if (loopCount != 0 && loopType != LeanTweenType.once)
        {
            if (loopCount > 0) loopCount--;
            if (loopCount != 0)
            {
                if (loopType == LeanTweenType.pingPong) direction = -direction; else passed = 0f;
                if (completeOnRepeat && onComplete != null) onComplete();
                return true;
            }
        }
        LeanTween.Drop(this);
        if (onComplete != null) onComplete();
        return false;
    }

    void Apply()
    {
        if (apply == null) return;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : (direction > 0 ? 1f : 0f);
        float value = apply(Ease(ease, ratio));
        if (onUpdate != null) onUpdate(value);
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
            case LeanTweenType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(Mathf.Max(0f, 1f - u * u)); }
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeOutBack: { float s = 1.70158f, u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            case LeanTweenType.easeShake: // out to +1, across to -1, back to the start
                return t < 0.25f ? 4f * t : t < 0.75f ? 2f - 4f * t : 4f * t - 4f;
            default: return t;
        }
    }
}

/// <summary>A chain of tweens that run one after the other.</summary>
public class LTSeq
{
    float total;

    public LTSeq append(LTDescr tween)
    {
        tween.delay += total;
        total = tween.delay + tween.time;
        return this;
    }
}

/// <summary>Cubic bezier curves given as groups of four points: start, end control, start control, end.</summary>
public class LTBezierPath
{
    public Vector3[] pts;

    public LTBezierPath(Vector3[] pts) { this.pts = pts; }

    /// <summary>
    /// Here every curve gets an equal share of the ratio, and the point moves along each curve at
    /// parameter speed. LeanTween's LTBezierPath shares the ratio out by each curve's approximate
    /// length, so the speed along the path differs.
    /// </summary>
    public Vector3 point(float ratio)
    {
        int curves = pts.Length / 4;
        if (curves == 0) return pts.Length > 0 ? pts[0] : Vector3.zero;
        float f = Mathf.Clamp01(ratio) * curves;
        int i = Mathf.Min((int)f, curves - 1);
        float t = f - i, u = 1f - t;
        Vector3 a = pts[i * 4], c2 = pts[i * 4 + 1], c1 = pts[i * 4 + 2], b = pts[i * 4 + 3];
        float ka = u * u * u, k1 = 3f * u * u * t, k2 = 3f * u * t * t, kb = t * t * t;
        return new Vector3(ka * a.x + k1 * c1.x + k2 * c2.x + kb * b.x,
            ka * a.y + k1 * c1.y + k2 * c2.y + kb * b.y,
            ka * a.z + k1 * c1.z + k2 * c2.z + kb * b.z);
    }
}

/// <summary>The hidden object whose Update steps every tween.</summary>
public class LeanTweenRunner : MonoBehaviour
{
    void Update() { LeanTween.Step(); }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;
    static int lastId;

    static LeanTween() { EngineHost.OnReset += () => { tweens.Clear(); runner = null; }; } // tweens go with the world

    internal static void Step()
    {
        var now = tweens.ToArray();
        foreach (var t in now)
        {
            if (t.done || t.paused || t.frameCreated == Time.frameCount) continue;
            if (!ReferenceEquals(t.target, null) && t.target == null) { Drop(t); continue; } // its object was destroyed
            t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }

    internal static void Drop(LTDescr t) { t.done = true; tweens.Remove(t); }

    static LTDescr Add(GameObject go, float time, Func<Func<float, float>> init)
    {
        if (runner == null)
        {
            var host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<LeanTweenRunner>();
        }
        var d = new LTDescr { target = go, time = time, init = init, uniqueId = ++lastId, frameCreated = Time.frameCount };
        tweens.Add(d);
        return d;
    }

    static float Lerp(float a, float b, float e) { return a + (b - a) * e; }
    static Vector3 Lerp(Vector3 a, Vector3 b, float e) { return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e)); }

    static float ClosestRot(float from, float to)
    {
        float d = Mathf.Repeat(to - from + 180f, 360f) - 180f;
        return from + d;
    }

    // Tweens one coordinate of a position: get reads it, set writes it back.
    static LTDescr Axis(GameObject go, float to, float time, Func<Transform, float> get, Action<Transform, float> set)
    {
        Transform tr = go.transform;
        return Add(go, time, () =>
        {
            float a = get(tr);
            return e => { float v = Lerp(a, to, e); set(tr, v); return v; };
        });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 a = tr.position; return e => { tr.position = Lerp(a, to, e); return tr.position.x; }; });
    }

    public static LTDescr move(GameObject gameObject, Vector3[] to, float time)
    {
        Transform tr = gameObject.transform;
        var path = new LTBezierPath(to);
        return Add(gameObject, time, () => e => { tr.position = path.point(e); return tr.position.x; });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 a = tr.localPosition; return e => { tr.localPosition = Lerp(a, to, e); return tr.localPosition.x; }; });
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.position.x, (t, v) => { var p = t.position; p.x = v; t.position = p; });
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.position.y, (t, v) => { var p = t.position; p.y = v; t.position = p; });
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.localPosition.x, (t, v) => { var p = t.localPosition; p.x = v; t.localPosition = p; });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.localPosition.y, (t, v) => { var p = t.localPosition; p.y = v; t.localPosition = p; });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 a = tr.localScale; return e => { tr.localScale = Lerp(a, to, e); return tr.localScale.x; }; });
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.localScale.x, (t, v) => { var s = t.localScale; s.x = v; t.localScale = s; });
    }

    /// <summary>Turns the world euler angles to the given ones, each the short way round.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            Vector3 a = tr.eulerAngles;
            Vector3 b = new Vector3(ClosestRot(a.x, to.x), ClosestRot(a.y, to.y), ClosestRot(a.z, to.z));
            return e => { tr.eulerAngles = Lerp(a, b, e); return Lerp(a.z, b.z, e); };
        });
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, to, time, t => t.eulerAngles.y,
            (t, v) => { var r = t.eulerAngles; r.y = v; t.eulerAngles = r; });
    }

    /// <summary>Turns by add degrees about a world axis through the object's own position.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            Quaternion a = tr.rotation;
            return e => { float deg = add * e; tr.rotation = Quaternion.AngleAxis(deg, axis) * a; return deg; };
        });
    }

    /// <summary>Turns by add degrees about an axis of the object's own space.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            Quaternion a = tr.localRotation;
            return e => { float deg = add * e; tr.localRotation = a * Quaternion.AngleAxis(deg, axis); return deg; };
        });
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, () => e => { float v = Lerp(from, to, e); callOnUpdate(v); return v; });
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        return Add(gameObject, time, () => e => { callOnUpdate(new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e))); return Lerp(from.x, to.x, e); });
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return Add(gameObject, time, () => e =>
        {
            callOnUpdate(new Color(Lerp(from.r, to.r, e), Lerp(from.g, to.g, e), Lerp(from.b, to.b, e), Lerp(from.a, to.a, e)));
            return Lerp(from.a, to.a, e);
        });
    }

    /// <summary>Fades an NGUI widget's alpha from its current value (the game's addition to LeanTween).</summary>
    public static LTDescr alphaWidget(UIWidget widget, float to, float time)
    {
        return Add(widget.gameObject, time, () =>
        {
            float a = widget.alpha;
            return e => { float v = Lerp(a, to, e); if (widget != null) widget.alpha = v; return v; };
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return Add(null, delayTime, null).setOnComplete(callback); }
    public static LTDescr delayedCall(Action callback, float delayTime) { return delayedCall(delayTime, callback); }
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) { return Add(gameObject, delayTime, null).setOnComplete(callback); }
    public static LTDescr delayedCall(GameObject gameObject, Action callback, float delayTime) { return delayedCall(gameObject, delayTime, callback); }
    /// <summary>Calls back on the next frame.</summary>
    public static LTDescr delayedCall(GameObject gameObject, Action callback) { return delayedCall(gameObject, 0f, callback); }

    public static LTSeq sequence(bool initSequence) { return new LTSeq(); }

    /// <summary>Stops every tween of the object; none of them calls anything after this.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null)) return;
        foreach (var t in tweens.ToArray()) if (ReferenceEquals(t.target, gameObject)) Drop(t);
    }

    public static void cancel(int uniqueId)
    {
        var t = descr(uniqueId);
        if (t != null) Drop(t);
    }

    public static LTDescr descr(int uniqueId) { return tweens.Find(t => t.uniqueId == uniqueId); }

    public static bool isTweening(GameObject gameObject) { return tweens.Exists(t => ReferenceEquals(t.target, gameObject)); }

    public static void pause(GameObject gameObject) { foreach (var t in tweens) if (ReferenceEquals(t.target, gameObject)) t.paused = true; }

    public static void resume(GameObject gameObject) { foreach (var t in tweens) if (ReferenceEquals(t.target, gameObject)) t.paused = false; }
}
