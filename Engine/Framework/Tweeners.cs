using UnityEngine;

/// <summary>Ready-made LeanTween tweens: widget and sprite fades, pulses, shakes, pausing a hierarchy.</summary>
public static class Tweeners
{
    public static LTDescr TweenUIWidgetAlpha(this UIWidget w, float to, float time)
    {
        return LeanTween.alphaWidget(w, to, time);
    }

    public static LTDescr TweenUIWidgetAlpha(this UIWidget w, float from, float to, float time)
    {
        w.alpha = from;
        return LeanTween.alphaWidget(w, to, time);
    }

    public static LTDescr TweenSpriteAlpha(this tk2dBaseSprite s, float to, float time)
    {
        return TweenSpriteAlpha(s, s.color.a, to, time);
    }

    public static LTDescr TweenSpriteAlpha(this tk2dBaseSprite s, float from, float to, float time)
    {
        s.SetAlpha(from);
        return LeanTween.value(s.gameObject, a => { if (s != null) s.SetAlpha(a); }, from, to, time);
    }

    /// <summary>Fades the tk2d sprite on the object (an object without one only waits).</summary>
    public static LTDescr TweenSpriteAlpha(GameObject go, float to, float time)
    {
        var s = go.Sprite();
        if (s == null)
            return LeanTween.value(go, a => { }, 0f, 1f, time);
        return TweenSpriteAlpha(s, to, time);
    }

    public static LTDescr TweenSpriteScale(tk2dBaseSprite s, Vector3 from, Vector3 to, float time)
    {
        s.scale = from;
        return LeanTween.value(s.gameObject, k => { if (s != null) s.scale = Vector3.Lerp(from, to, k); }, 0f, 1f, time);
    }

    /// <summary>Scales the object up by the factor and back, endlessly; returns the tween's id for LeanTween.cancel.</summary>
    public static int PulseOn(GameObject go, float scale, float time)
    {
        return LeanTween.scale(go, go.transform.localScale * scale, time).setLoopPingPong().uniqueId;
    }

    /// <summary>Shakes the camera around its place by up to the amplitude, fading out over the time.</summary>
    public static LTDescr Shake(Camera cam, float amplitude, float time)
    {
        Transform t = cam.transform;
        Vector3 org = t.localPosition;
        return LeanTween.value(cam.gameObject, k =>
        {
            float a = amplitude * (1f - k);
            t.localPosition = org + new Vector3(Randomizer.GetRandValue(-a, a), Randomizer.GetRandValue(-a, a), 0f);
        }, 0f, 1f, time).setOnComplete(() => t.localPosition = org);
    }

    /// <summary>Pauses every LeanTween on the object and everything below it.</summary>
    public static void PauseTweens(this GameObject go)
    {
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
            LeanTween.pause(t.gameObject);
    }

    public static void ResumeTweens(this GameObject go)
    {
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
            LeanTween.resume(t.gameObject);
    }
}
