// Stands in for DOTween (DG.Tweening): tweens, sequences and the shortcuts the game calls, run each frame by a hidden DontDestroyOnLoad runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenRunner>();
            }
            instance.tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            if (instance != null)
                instance.tweens.Remove(t);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.killed || ((object)t.target != null && t.target == null) || t.Goto(t.elapsed += Time.deltaTime))
                    tweens.Remove(t);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct QuaternionOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these two curves exist, and only they are applied, where DOTween offers many more;
    /// OutQuad is DOTween's default too.
    /// </summary>
    public enum Ease { Linear, OutQuad }

    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool started, done, killed;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;

        // Moves to time t (loops included, -1 = endless); returns true once complete.
        internal virtual bool Goto(float t)
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            done = loops >= 0 && t >= duration * loops;
            float p = duration <= 0f || done ? 1f : t % duration / duration;
            apply?.Invoke(ease == Ease.Linear ? p : p * (2f - p));
            if (done)
                onComplete?.Invoke();
            return done;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        internal readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
        internal float lastAt;

        internal void Insert(float at, Tween t)
        {
            DOTweenRunner.Remove(t);
            items.Add((t, at));
            lastAt = at;
            duration = Math.Max(duration, at + t.duration * t.loops);
        }

        /// <summary>
        /// The sequence's own loops and ease are not applied, so it plays once and linearly, where
        /// DOTween would repeat and ease the whole sequence.
        /// </summary>
        internal override bool Goto(float t)
        {
            foreach (var (tween, at) in items)
                if (!tween.done && t > at)
                    tween.Goto(t - at);
            done = t >= duration;
            if (done)
                onComplete?.Invoke();
            return done;
        }
    }

    public class TweenParams
    {
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;

        public TweenParams SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public TweenParams SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return Start(new Sequence(), null, 0f, null, null);
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float s = 0f;
            return Start(new TweenerCore<float, float, FloatOptions>(), null, duration, () => s = getter(), f => setter(s + (endValue - s) * f));
        }

        internal static T Start<T>(T t, UnityEngine.Object target, float duration, Action begin, Action<float> apply) where T : Tween
        {
            t.target = target;
            t.duration = duration;
            t.begin = begin;
            t.apply = apply;
            DOTweenRunner.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 2, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        // Euler angles are interpolated value by value, as FastBeyond360 does.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // The rotate mode is ignored, so Fast does not take the shortest way round as it does
            // in DOTween.
            Vector3 s = Vector3.zero;
            return DOTween.Start(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(), target, duration, () => s = target.localEulerAngles,
                f => target.localEulerAngles = s + (endValue - s) * f);
        }

        // Only the one axis is written, so tweens of other axes run alongside.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration)
        {
            float s = 0f;
            return DOTween.Start(new TweenerCore<Vector3, Vector3, VectorOptions>(), target, duration, () => s = Pick(get(), axis), f =>
            {
                Vector3 v = get();
                float x = s + (endValue - s) * f;
                if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x;
                set(v);
            });
        }

        static float Pick(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastAt, t);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.loops = tweenParams.loops;
            t.ease = tweenParams.ease;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t != null)
                t.killed = true;
        }
    }
}
