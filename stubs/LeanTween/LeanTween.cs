// Stand-in for LeanTween: tweens that run on the host's simulated clock, interpolate the value
// they were given (position, scale, alpha, colour or a plain float) and call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutSine, easeInSine, easeOutSine, easeInBack, easeOutBack, punch }

public class LTDescr
{
    internal GameObject target;
    internal Func<Vector4> getFrom;
    internal Action<Vector4> apply;
    internal Vector4 from, to;
    internal bool started;
    internal float time, elapsed;
    internal int loops;             // ping-pong legs left; -1 for ever
    internal bool pingPong;
    internal Action onComplete;
    internal Action<float> onUpdate;
    internal bool destroyOnComplete;

    public float delay;
    public LeanTweenType tweenType = LeanTweenType.linear;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setEase(LeanTweenType easeType) { tweenType = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; loops = -1; return this; }
    public LTDescr setLoopPingPong(int loops) { pingPong = true; this.loops = loops <= 0 ? -1 : loops * 2; return this; }
    public LTDescr setDestroyOnComplete(bool doesPersist) { destroyOnComplete = doesPersist; return this; }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1; return u * u * u + 1; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: { float u = t - 1; return 1 - u * u * u * u; }
            case LeanTweenType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
            case LeanTweenType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
            case LeanTweenType.easeOutBack: { const float s = 1.70158f; float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
            // punch has no case and runs as linear here, unlike LeanTween, whose punch follows a
            // curve that swings out and settles back at the start value.
            default: return t;
        }
    }
}

public class LeanTween
{
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();

    static LeanTween()
    {
        Host.FrameUpdate += Update;
        Host.Resetting += () => s_tweens.Clear();
    }

    static LTDescr Add(GameObject target, float time, Func<Vector4> getFrom, Vector4 to, Action<Vector4> apply)
    {
        var d = new LTDescr { target = target, time = time, getFrom = getFrom, to = to, apply = apply };
        s_tweens.Add(d);
        return d;
    }

    static Vector4 V(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0); }
    static Vector3 V3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    static Vector4 C(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }

    static void Update()
    {
        foreach (var d in s_tweens.ToArray())
        {
            if (!s_tweens.Contains(d)) continue;
            if (d.target != null && !d.target) { s_tweens.Remove(d); continue; }
            d.elapsed += Time.deltaTime;
            if (d.elapsed < d.delay) continue;
            if (!d.started) { d.started = true; d.from = d.getFrom(); }
            float p = d.time > 0 ? Mathf.Clamp01((d.elapsed - d.delay) / d.time) : 1f;
            float e = LTDescr.Ease(d.tweenType, p);
            var v = d.from + (d.to - d.from) * e;
            d.apply(v);
            if (d.onUpdate != null) d.onUpdate(v.x);
            if (p < 1f) continue;
            if (d.pingPong && d.loops != 0)
            {
                if (d.loops > 0) d.loops--;
                var swap = d.from; d.from = d.to; d.to = swap;
                d.elapsed = d.delay;
                continue;
            }
            s_tweens.Remove(d);
            if (d.onComplete != null) d.onComplete();
            if (d.destroyOnComplete && d.target != null) UnityEngine.Object.Destroy(d.target);
        }
    }

    public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (var d in s_tweens.ToArray())
        {
            if (!ReferenceEquals(d.target, gameObject)) continue;
            s_tweens.Remove(d);
            if (callOnComplete && d.onComplete != null) d.onComplete();
        }
    }

    public static bool isTweening(GameObject gameObject) { return s_tweens.Exists(d => ReferenceEquals(d.target, gameObject)); }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => V(t.localPosition), V(new Vector3(to, 0, 0)), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => new Vector4(t.localPosition.y, 0, 0, 0), new Vector4(to, 0, 0, 0), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z));
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => V(t.localPosition), V(to), v => t.localPosition = V3(v));
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Add(go, time, () => V(t.position), V(to), v => t.position = V3(v));
    }

    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, () => V(rt.anchoredPosition3D), V(to), v => rt.anchoredPosition3D = V3(v));
    }

    public static LTDescr moveX(RectTransform rt, float to, float time)
    {
        return Add(rt.gameObject, time, () => new Vector4(rt.anchoredPosition.x, 0, 0, 0), new Vector4(to, 0, 0, 0), v => rt.anchoredPosition = new Vector2(v.x, rt.anchoredPosition.y));
    }

    public static LTDescr moveY(RectTransform rt, float to, float time)
    {
        return Add(rt.gameObject, time, () => new Vector4(rt.anchoredPosition.y, 0, 0, 0), new Vector4(to, 0, 0, 0), v => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, v.x));
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, () => V(rt.localScale), V(to), v => rt.localScale = V3(v));
    }

    /// <summary>
    /// A GameObject whose transform is a plain Transform makes this cast throw
    /// InvalidCastException, unlike LeanTween.scale(GameObject, ...), which scales any object's
    /// localScale.
    /// </summary>
    public static LTDescr scale(GameObject go, Vector3 to, float time) { return scale((RectTransform)go.transform, to, time); }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, () => new Vector4(canvasGroup.alpha, 0, 0, 0), new Vector4(to, 0, 0, 0), v => canvasGroup.alpha = v.x);
    }

    /// <summary>The alpha of the object's graphics (UI graphic or sprite).</summary>
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        return Add(go, time, () => new Vector4(GetAlpha(go), 0, 0, 0), new Vector4(to, 0, 0, 0), v => SetAlpha(go, v.x));
    }

    public static LTDescr alpha(RectTransform rt, float to, float time) { return alpha(rt.gameObject, to, time); }

    static float GetAlpha(GameObject go)
    {
        var g = go.GetComponent<Graphic>();
        if (g != null) return g.color.a;
        var s = go.GetComponent<SpriteRenderer>();
        return s != null ? s.color.a : 1f;
    }

    static void SetAlpha(GameObject go, float a)
    {
        foreach (var g in go.GetComponents<Graphic>()) { var c = g.color; c.a = a; g.color = c; }
        foreach (var s in go.GetComponents<SpriteRenderer>()) { var c = s.color; c.a = a; s.color = c; }
    }

    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        var g = rt.GetComponent<Graphic>();
        return Add(rt.gameObject, time, () => C(g != null ? g.color : Color.white), C(to), v => { if (g != null) g.color = new Color(v.x, v.y, v.z, v.w); });
    }

    public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(go, time, () => new Vector4(from, 0, 0, 0), new Vector4(to, 0, 0, 0), v => { }).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, time, () => new Vector4(from, 0, 0, 0), new Vector4(to, 0, 0, 0), v => { });
    }
}
