// Stand-in for FairyGUI's tween engine (GTween, GTweener, TweenValue, EaseType): tweens run by frames with Time.deltaTime.
using System;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Only six curves here; FairyGUI's EaseType also has the sine, cubic, quart, quint, expo,
    /// circ, elastic and bounce families and Custom.
    /// </summary>
    public enum EaseType
    {
        Linear,
        QuadIn, QuadOut, QuadInOut,
        BackIn, BackOut
    }

    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    /// <summary>
    /// Only x, y and d here; FairyGUI's TweenValue also has z and w, with vec3, vec4 and color
    /// views over them.
    /// </summary>
    public class TweenValue
    {
        public float x, y;
        public double d;

        public Vector2 vec2
        {
            get { return new Vector2(x, y); }
            set { x = value.x; y = value.y; }
        }

        internal void Lerp(TweenValue a, TweenValue b, float k)
        {
            x = a.x + (b.x - a.x) * k;
            y = a.y + (b.y - a.y) * k;
            d = a.d + (b.d - a.d) * k;
        }
    }

    /// <summary>
    /// Only float, Vector2 and double tweens can be started here; FairyGUI's GTween also has
    /// Vector3, Vector4 and Color overloads.
    /// </summary>
    public static class GTween
    {
        public static GTweener To(float startValue, float endValue, float duration)
        {
            GTweener t = new GTweener(duration);
            t.startValue.x = startValue;
            t.endValue.x = endValue;
            return t.Begin();
        }

        public static GTweener To(Vector2 startValue, Vector2 endValue, float duration)
        {
            GTweener t = new GTweener(duration);
            t.startValue.vec2 = startValue;
            t.endValue.vec2 = endValue;
            return t.Begin();
        }

        public static GTweener ToDouble(double startValue, double endValue, float duration)
        {
            GTweener t = new GTweener(duration);
            t.startValue.d = startValue;
            t.endValue.d = endValue;
            return t.Begin();
        }
    }

    public class GTweener
    {
        readonly float _duration;
        float _delay, _elapsed;
        EaseType _ease = EaseType.QuadOut;
        Action<GTweener> _apply;
        GTweenCallback _onUpdate, _onComplete;
        GTweenCallback1 _onUpdate1;

        public TweenValue startValue { get; } = new TweenValue();
        public TweenValue endValue { get; } = new TweenValue();
        public TweenValue value { get; } = new TweenValue();
        public object target { get; private set; }
        /// <summary>Finished or killed; it runs no more.</summary>
        public bool killed { get; private set; }

        internal GTweener(float duration)
        {
            _duration = duration;
        }

        internal GTweener Begin()
        {
            value.Lerp(startValue, endValue, 0);
            StageEngine.inst.Add(this);
            return this;
        }

        // The property the tween drives on its target, set before the user's OnUpdate each frame.
        internal GTweener Bind(object target, Action<GTweener> apply)
        {
            this.target = target;
            _apply = apply;
            return this;
        }

        public GTweener SetEase(EaseType ease) { _ease = ease; return this; }
        public GTweener SetDelay(float delay) { _delay = delay; return this; }
        public GTweener OnUpdate(GTweenCallback callback) { _onUpdate = callback; return this; }
        public GTweener OnUpdate(GTweenCallback1 callback) { _onUpdate1 = callback; return this; }
        public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }

        /// <summary>Stops it; with complete, it first jumps to the end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed)
                return;
            if (complete)
                Finish();
            else
                killed = true;
        }

        internal void Tick(float dt)
        {
            if (killed)
                return;
            // A tween on a disposed object is dropped, as in FairyGUI.
            GObject g = target as GObject;
            if (g != null && g.isDisposed)
            {
                killed = true;
                return;
            }
            _elapsed += dt;
            if (_elapsed < _delay)
                return;
            float t = _elapsed - _delay;
            if (t >= _duration)
                Finish();
            else
                Set(Ease(_ease, t / _duration));
        }

        void Finish()
        {
            killed = true;
            Set(1);
            if (_onComplete != null)
                _onComplete();
        }

        void Set(float k)
        {
            value.Lerp(startValue, endValue, k);
            if (_apply != null)
                _apply(this);
            if (_onUpdate1 != null)
                _onUpdate1(this);
            if (_onUpdate != null)
                _onUpdate();
        }

        static float Ease(EaseType ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case EaseType.Linear: return t;
                case EaseType.QuadIn: return t * t;
                case EaseType.QuadInOut: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case EaseType.BackIn: return t * t * ((s + 1) * t - s);
                case EaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return t * (2 - t); // QuadOut, FairyGUI's default
            }
        }
    }
}
