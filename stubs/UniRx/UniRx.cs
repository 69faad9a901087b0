// Replacement for UniRx and UniRx.Triggers: the operators the game uses, handed on to System.Reactive; Interval and UpdateAsObservable run on the engine's frames.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// This Unit has no Default member, unlike UniRx's Unit, which offers Unit.Default.
    /// </summary>
    public struct Unit { }

    public static class Observable
    {
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();

        // A timer on scaled game time (Time.time), checked once per frame: emits 0, 1, 2... each time period has passed.
        public static IObservable<long> Interval(TimeSpan period) => Rx.Create<long>(o => FrameTimer.Add(period.TotalSeconds, o));

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.SkipWhile(source, predicate);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        // The factory runs at each subscription.
        public static IObservable<T> StartWith<T>(this IObservable<T> source, Func<T> valueFactory) =>
            Rx.Defer(() => Rx.StartWith(source, valueFactory()));
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            global::System.ObservableExtensions.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            global::System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
    }

    // The hidden dispatcher of Interval timers: one per world, on a DontDestroyOnLoad object.
    internal sealed class FrameTimer : MonoBehaviour
    {
        sealed class Timer { public double Due, Period; public long Count; public IObserver<long> Observer; }

        static FrameTimer current;
        [NonSerialized] readonly List<Timer> timers = new List<Timer>();

        internal static IDisposable Add(double period, IObserver<long> observer)
        {
            if (current == null)
            {
                var go = new GameObject("UniRx FrameTimer");
                DontDestroyOnLoad(go);
                current = go.AddComponent<FrameTimer>();
            }
            var owner = current;
            var timer = new Timer { Due = Time.time + period, Period = period, Observer = observer };
            owner.timers.Add(timer);
            return Disposable.Create(() => owner.timers.Remove(timer));
        }

        void Update()
        {
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.Due) continue;
                t.Due += t.Period;
                t.Observer.OnNext(t.Count++);
            }
        }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        // One Unit per Update of the component's GameObject while it is active; completes when it is destroyed.
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            // A null component throws here when gameObject is read, where UniRx returns an empty
            // sequence.
            var trigger = component.gameObject.GetComponent<ObservableUpdateTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableUpdateTrigger>();
            return trigger.Updates;
        }
    }

    internal sealed class ObservableUpdateTrigger : MonoBehaviour
    {
        [NonSerialized] internal readonly Subject<Unit> Updates = new Subject<Unit>();
        void Update() => Updates.OnNext(default);
        void OnDestroy() => Updates.OnCompleted();
    }
}
