// Stand-in for the UniRx plug-in: a thin layer over R3 whose timers run on the engine's frame time.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    // R3's ReactiveProperty already behaves as UniRx's: the current value on Subscribe, no repeat of equal values.
    public class ReactiveProperty<T> : R3.ReactiveProperty<T>
    {
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) : base(initialValue) { }
    }

    public static class Observable
    {
        public static R3.Observable<R3.Unit> Timer(TimeSpan dueTime)
        {
            return R3.Observable.Timer(dueTime, FrameTimeProvider.Current);
        }

        public static R3.Observable<R3.Unit> Interval(TimeSpan period)
        {
            return R3.Observable.Interval(period, FrameTimeProvider.Current);
        }
    }

    public static class ObservableExtensions
    {
        // Errors thrown by callbacks are logged, as Unity does.
        static ObservableExtensions() { R3.ObservableSystem.RegisterUnhandledExceptionHandler(Debug.LogException); }

        public static IDisposable Subscribe<T>(this R3.Observable<T> source, Action<T> onNext)
        {
            return R3.ObservableSubscribeExtensions.Subscribe(source, onNext);
        }

        public static R3.Observable<T> Where<T>(this R3.Observable<T> source, Func<T, bool> predicate)
        {
            return R3.ObservableExtensions.Where(source, predicate);
        }
    }

    public static class DisposableExtensions
    {
        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            var d = component.GetComponent<DisposeOnDestroy>();
            if (d == null) d = component.gameObject.AddComponent<DisposeOnDestroy>();
            d.list.Add(disposable);
            return disposable;
        }
    }

    class DisposeOnDestroy : MonoBehaviour
    {
        internal readonly List<IDisposable> list = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (var d in list.ToArray()) d.Dispose();
            list.Clear();
        }
    }

    // A clock that moves only with the engine's frames; its timers fire inside the frame that reaches them.
    sealed class FrameTimeProvider : TimeProvider
    {
        static Ticker ticker;
        readonly DateTimeOffset origin = DateTimeOffset.UtcNow;
        internal readonly List<FrameTimer> timers = new List<FrameTimer>();
        internal double now;

        // The provider of the current run (a new one after an engine reset), also R3's default.
        internal static FrameTimeProvider Current
        {
            get
            {
                if (ticker == null)
                {
                    var go = new GameObject("[UniRx]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    ticker = go.AddComponent<Ticker>();
                    R3.ObservableSystem.DefaultTimeProvider = ticker.provider;
                }
                return ticker.provider;
            }
        }

        /// <summary>
        /// The clock is the wall time at creation plus the summed frame deltas, so it stands still
        /// between frames, unlike TimeProvider.System, which reads the system clock.
        /// </summary>
        public override DateTimeOffset GetUtcNow() { return origin.AddSeconds(now); }
        public override long TimestampFrequency => TimeSpan.TicksPerSecond;
        public override long GetTimestamp() { return (long)(now * TimeSpan.TicksPerSecond); }

        public override ITimer CreateTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
        {
            var t = new FrameTimer { owner = this, callback = callback, state = state };
            t.Change(dueTime, period);
            return t;
        }

        void Advance(float dt)
        {
            now += dt;
            foreach (var t in timers.ToArray())
            {
                if (t.due > now) continue;
                if (t.period > 0) t.due += t.period; else timers.Remove(t);
                t.callback(t.state);
            }
        }

        class Ticker : MonoBehaviour
        {
            internal readonly FrameTimeProvider provider = new FrameTimeProvider();
            void Update() { provider.Advance(Time.deltaTime); }
        }
    }

    sealed class FrameTimer : ITimer
    {
        internal FrameTimeProvider owner;
        internal TimerCallback callback;
        internal object state;
        internal double due, period;

        public bool Change(TimeSpan dueTime, TimeSpan period)
        {
            owner.timers.Remove(this);
            this.period = period > TimeSpan.Zero ? period.TotalSeconds : 0;
            due = owner.now + dueTime.TotalSeconds;
            // Any negative due time leaves the timer stopped; the .NET timer does so only for
            // Timeout.InfiniteTimeSpan and throws for other negative values.
            if (dueTime >= TimeSpan.Zero) owner.timers.Add(this);
            return true;
        }

        public void Dispose() { owner.timers.Remove(this); }
        public ValueTask DisposeAsync() { Dispose(); return default; }
    }
}
