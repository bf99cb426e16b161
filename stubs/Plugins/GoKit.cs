// Stands in for GoKit (global namespace): tweens of transform, rect and material properties, run each frame by the Go runner on a DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only two ease types exist in this stub. GoKit defines many more, such as the quad, cubic,
/// elastic and bounce families.
/// </summary>
public enum GoEaseType
{
    Linear,
    SineInOut
}

public abstract class AbstractTweenProperty
{
    protected readonly bool isRelative;

    protected AbstractTweenProperty(bool isRelative)
    {
        this.isRelative = isRelative;
    }

    // Reads the start value from the target and returns the setter for an eased fraction 0..1.
    internal abstract Action<float> Prepare(object target);
}

public class PositionTweenProperty : AbstractTweenProperty
{
    readonly Vector3 end;
    readonly bool local;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(isRelative)
    {
        end = endValue;
        local = useLocalPosition;
    }

    internal override Action<float> Prepare(object target)
    {
        var t = (Transform)target;
        Vector3 s = local ? t.localPosition : t.position, e = isRelative ? s + end : end;
        return f => { if (local) t.localPosition = s + (e - s) * f; else t.position = s + (e - s) * f; };
    }
}

// Tweens localEulerAngles: the game only tweens local rotation (useLocalRotation = true).
public class RotationTweenProperty : AbstractTweenProperty
{
    readonly Vector3 end;

    public RotationTweenProperty(Vector3 endValue, bool isRelative, bool useLocalRotation) : base(isRelative)
    {
        end = endValue;
    }

    internal override Action<float> Prepare(object target)
    {
        var t = (Transform)target;
        Vector3 s = t.localEulerAngles, e = isRelative ? s + end : end;
        return f => t.localEulerAngles = s + (e - s) * f;
    }
}

public class ScaleTweenProperty : AbstractTweenProperty
{
    readonly Vector3 end;

    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(isRelative)
    {
        end = endValue;
    }

    internal override Action<float> Prepare(object target)
    {
        var t = (Transform)target;
        Vector3 s = t.localScale, e = isRelative ? s + end : end;
        return f => t.localScale = s + (e - s) * f;
    }
}

public class AnchoredPositionTweenProperty : AbstractTweenProperty
{
    readonly Vector2 end;

    public AnchoredPositionTweenProperty(Vector2 endValue, bool isRelative = false) : base(isRelative)
    {
        end = endValue;
    }

    internal override Action<float> Prepare(object target)
    {
        var t = (RectTransform)target;
        Vector2 s = t.anchoredPosition, e = isRelative ? s + end : end;
        return f => t.anchoredPosition = s + (e - s) * f;
    }
}

public class SizeDeltaTweenProperty : AbstractTweenProperty
{
    readonly Vector2 end;

    public SizeDeltaTweenProperty(Vector2 endValue, bool isRelative = false) : base(isRelative)
    {
        end = endValue;
    }

    internal override Action<float> Prepare(object target)
    {
        var t = (RectTransform)target;
        Vector2 s = t.sizeDelta, e = isRelative ? s + end : end;
        return f => t.sizeDelta = s + (e - s) * f;
    }
}

public class MaterialFloatTweenProperty : AbstractTweenProperty
{
    readonly float end;
    readonly string name;

    public MaterialFloatTweenProperty(float endValue, string propertyName, bool isRelative = false) : base(isRelative)
    {
        end = endValue;
        name = propertyName;
    }

    internal override Action<float> Prepare(object target)
    {
        var m = (Material)target;
        float s = m.GetFloat(name), e = isRelative ? s + end : end;
        return f => m.SetFloat(name, s + (e - s) * f);
    }
}

public class MaterialColorTweenProperty : AbstractTweenProperty
{
    readonly Color end;
    readonly string name;

    public MaterialColorTweenProperty(Color endValue, string colorName = "_Color", bool isRelative = false) : base(isRelative)
    {
        end = endValue;
        name = colorName;
    }

    internal override Action<float> Prepare(object target)
    {
        var m = (Material)target;
        Color s = m.GetColor(name), e = isRelative ? new Color(s.r + end.r, s.g + end.g, s.b + end.b, s.a + end.a) : end;
        return f => m.SetColor(name, Color.Lerp(s, e, f));
    }
}

public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    public float delay;

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
    {
        properties.Add(tweenProp);
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
    }
}

public abstract class AbstractGoTween
{
    /// <summary>
    /// This stub ignores the flag: Go.Update drops every tween once Tick reports it finished. GoKit
    /// keeps a completed tween whose flag is false so it can be played again.
    /// </summary>
    public bool autoRemoveOnComplete = true;
    protected Action<AbstractGoTween> onComplete;

    public void play()
    {
        Go.addTween(this);
    }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        this.onComplete = onComplete;
    }

    internal virtual bool TargetDestroyed => false;

    // Advances by dt seconds; returns true when finished (onComplete has run).
    internal abstract bool Tick(float dt);
}

public class GoTween : AbstractGoTween
{
    readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    readonly List<Action<float>> setters = new List<Action<float>>();
    float elapsed;
    bool prepared;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        this.onComplete = onComplete;
    }

    internal override bool TargetDestroyed => target is UnityEngine.Object o && o == null;

    /// <summary>
    /// Each tween plays once and is driven by Time.deltaTime in Update. There are none of the
    /// iterations, loop types, time scale or other update types that GoKit tweens offer.
    /// </summary>
    internal override bool Tick(float dt)
    {
        elapsed += dt;
        float t = elapsed - config.delay;
        if (t < 0f)
            return false;
        if (!prepared)
        {
            prepared = true;
            foreach (var p in config.properties)
                setters.Add(p.Prepare(target));
        }
        float f = duration <= 0f ? 1f : Mathf.Clamp01(t / duration);
        if (config.easeType == GoEaseType.SineInOut)
            f = (float)(-0.5 * (Math.Cos(Math.PI * f) - 1.0));
        foreach (var s in setters)
            s(f);
        if (t < duration)
            return false;
        onComplete?.Invoke(this);
        return true;
    }
}

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
    protected readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
}

public class GoTweenChain : AbstractGoTweenCollection
{
    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.removeTween(tween);
        tweens.Add(tween);
        return this;
    }

    internal override bool TargetDestroyed => tweens.Count > 0 && tweens[0].TargetDestroyed;

    internal override bool Tick(float dt)
    {
        if (tweens.Count > 0 && tweens[0].Tick(dt))
            tweens.RemoveAt(0);
        if (tweens.Count > 0)
            return false;
        onComplete?.Invoke(this);
        return true;
    }
}

public class Go : MonoBehaviour
{
    static Go instance;
    readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    static Go Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("GoKit");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Go>();
            }
            return instance;
        }
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (!Instance.tweens.Contains(tween))
            instance.tweens.Add(tween);
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        if (instance != null)
            instance.tweens.Remove(tween);
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    void Update()
    {
        foreach (var t in tweens.ToArray())
            if (t.TargetDestroyed || t.Tick(Time.deltaTime))
                tweens.Remove(t);
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().addTweenProperty(new PositionTweenProperty(endValue, isRelative, true)));
    }
}
