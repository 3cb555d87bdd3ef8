// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences run by frames with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T x);
    public delegate void TweenCallback();
    /// <summary>
    /// Only three eases exist here, whereas DOTween defines many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutBack }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration, delay, time;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onUpdate, onComplete;
        internal UnityEngine.Object target;
        internal bool active = true, playing = true, started;

        protected Tween() { DOTween.Ticker.tweens.Add(this); }

        // True when the animated object has been destroyed.
        internal bool Gone => (object)target != null && target == null;
        internal float Full => delay + duration;

        // Moves to time t (delay included) and applies the value; true once the end is reached.
        internal virtual bool Goto(float t)
        {
            time = t;
            if (t < delay) return false;
            float p = duration <= 0 || t - delay >= duration - 1e-4f ? 1 : (t - delay) / duration;
            Apply(Eval(p));
            onUpdate?.Invoke();
            return p >= 1;
        }

        internal abstract void Apply(float p);

        float Eval(float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutBack: p -= 1; return p * p * (2.70158f * p + 1.70158f) + 1;
                default: return -p * (p - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup; // reads the start value, gives the setter for progress 0..1
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override void Apply(float p)
        {
            if (!started) { started = true; set = startup(); }
            set(p);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Ticker.tweens.Remove(t);
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            return Insert(atPosition, new Tweener(null, 0, () => p => callback()));
        }

        internal override bool Goto(float t)
        {
            time = t;
            float now = t - delay;
            if (now < 0) return false;
            for (int i = 0; i < items.Count; i++)
            {
                var (at, c) = items[i];
                if (!c.active || now < at) continue;
                if (c.Gone) c.active = false; // a nested tween whose target died is skipped
                else if (c.Goto(now - at)) { c.active = false; c.onComplete?.Invoke(); }
            }
            onUpdate?.Invoke();
            return now >= duration - 1e-4f;
        }

        internal override void Apply(float p) { }
    }

    public static class DOTween
    {
        static DOTweenTicker ticker;

        internal static DOTweenTicker Ticker
        {
            get
            {
                if (ticker == null)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    ticker = go.AddComponent<DOTweenTicker>();
                }
                return ticker;
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () => { float a = getter(); return p => setter(a + (endValue - a) * p); });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(null, duration, () => { int a = getter(); return p => setter((int)Math.Round(a + (endValue - a) * p)); });
        }

        public static Sequence Sequence() { return new Sequence(); }
    }

    // Runs the live tweens each frame; lives on a hidden object that survives scene loads.
    class DOTweenTicker : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.Gone) { t.active = false; continue; }
                try
                {
                    if (t.Goto(t.time + dt)) { t.active = false; t.onComplete?.Invoke(); }
                }
                catch (Exception e)
                {
                    t.active = false; // as DOTween's safe mode: log and kill the failing tween
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete) t.Goto(t.Full);
            t.active = false;
            if (complete) t.onComplete?.Invoke();
        }

        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static bool IsPlaying(this Tween t) { return t.active && t.playing; }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (changeDelayTo >= 0) t.delay = changeDelayTo;
            t.time = includeDelay ? 0 : t.delay;
            t.playing = true;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vec(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return new Tweener(target, duration, () => { Vector3 a = get(); return p => set(a + (end - a) * p); });
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            // snapping is ignored here. In DOTween, true rounds the values to integers.
            return Vec(t, duration, () => t.position, v => t.position = v, endValue);
        }

        /// <summary>
        /// mode is ignored. With Fast, DOTween takes the shortest way, but here the Euler numbers
        /// are interpolated, so going from 350 to 10 turns 340 degrees backwards.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Euler angles are tweened as numbers, so FastBeyond360 turns the whole way.
            return Vec(t, duration, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue);
        }

        // Catmull-Rom spline from the current position through the points, travelled at even speed.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new Tweener(t, duration, () =>
            {
                var w = new List<Vector3> { t.position };
                w.AddRange(path);
                int n = w.Count - 1, steps = pathType == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
                var pts = new List<Vector3> { w[0] };
                var len = new List<float> { 0 };
                for (int i = 0; i < n; i++)
                    for (int s = 1; s <= steps; s++)
                    {
                        float u = (float)s / steps;
                        Vector3 p0 = w[Math.Max(i - 1, 0)], p1 = w[i], p2 = w[i + 1], p3 = w[Math.Min(i + 2, n)];
                        Vector3 q = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
                        len.Add(len[len.Count - 1] + (q - pts[pts.Count - 1]).magnitude);
                        pts.Add(q);
                    }
                return p =>
                {
                    float d = p * len[len.Count - 1];
                    int k = 1;
                    while (k < pts.Count - 1 && len[k] < d) k++;
                    float seg = len[k] - len[k - 1];
                    t.position = pts[k - 1] + (pts[k] - pts[k - 1]) * (seg > 0 ? (d - len[k - 1]) / seg : 1);
                };
            });
        }

        // A rotation shake that fades out and ends at the starting rotation.
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            // randomness and fadeOut are ignored: the shake is a fixed sine along strength that
            // always fades. In DOTween, randomness varies the direction, and fadeOut false keeps
            // the full strength.
            return new Tweener(t, duration, () =>
            {
                Quaternion a = t.localRotation;
                return p => t.localRotation = a * Quaternion.Euler(strength * ((1 - p) * Mathf.Sin(p * vibrato * Mathf.PI * 2)));
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return new Tweener(r, duration, () =>
            {
                Color a = r.color;
                return p => { Color c = a; c.a = a.a + (endValue - a.a) * p; r.color = c; };
            });
        }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            return new Tweener(r, duration, () =>
            {
                Color a = r.color, e = endValue;
                return p => r.color = new Color(a.r + (e.r - a.r) * p, a.g + (e.g - a.g) * p, a.b + (e.b - a.b) * p, a.a + (e.a - a.a) * p);
            });
        }

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration)
        {
            return new Tweener(c, duration, () => { float a = c.orthographicSize; return p => c.orthographicSize = a + (endValue - a) * p; });
        }
    }
}
