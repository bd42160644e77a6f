// Stand-in for UniRx: its types and the operators the scripts use, handed on to System.Reactive;
// timers, next-frame work and coroutines run on the Unity stand-in's frame loop (one thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    /// <summary>Publishes its current value to each new subscriber, then every change.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> _changes = new System.Reactive.Subjects.Subject<T>();
        T _value;
        bool _hasValue;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { _value = initialValue; _hasValue = true; }

        public T Value
        {
            get => _value;
            set
            {
                if (_hasValue && EqualityComparer<T>.Default.Equals(_value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            _hasValue = true;
            _changes.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_hasValue) observer.OnNext(_value);
            return _changes.Subscribe(observer);
        }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public static class Observable
    {
        static IObservable<T> OnLoop<T>(Func<IObserver<T>, PlayerLoop.Timer> schedule) =>
            Rx.Create<T>(observer =>
            {
                var timer = schedule(observer);
                return Disposable.Create(() => timer.cancelled = true);
            });

        public static IObservable<long> Timer(TimeSpan dueTime) =>
            OnLoop<long>(o => PlayerLoop.Schedule(dueTime.TotalSeconds, 0, () => { o.OnNext(0); o.OnCompleted(); }));

        public static IObservable<long> Interval(TimeSpan period) =>
            OnLoop<long>(o =>
            {
                var count = 0L;
                return PlayerLoop.Schedule(period.TotalSeconds, period.TotalSeconds, () => o.OnNext(count++));
            });

        public static IObservable<Unit> NextFrame() =>
            OnLoop<Unit>(o => PlayerLoop.NextFrame(() => { o.OnNext(Unit.Default); o.OnCompleted(); }));

        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, ImmediateScheduler.Instance);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ImmediateScheduler.Instance);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);
        public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second) => Rx.Concat(first, second);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        /// <summary>
        /// Returns the source unchanged, so subscribing happens on whatever thread calls it; UniRx
        /// moves the subscription onto the main thread.
        /// </summary>
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => source;
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, ImmediateScheduler.Instance);

        /// <summary>Runs the coroutine on the frame loop, tied to no object; emits once it has ended.</summary>
        public static IObservable<Unit> ToObservable(this IEnumerator coroutine) =>
            Rx.Create<Unit>(observer =>
            {
                var cancelled = false;
                IEnumerator Run()
                {
                    yield return coroutine;
                    if (cancelled) yield break;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
                PlayerLoop.StartCoroutine(Run(), null);
                // Disposing only stops the notifications; the coroutine still runs to its end,
                // whereas UniRx stops the coroutine itself.
                return Disposable.Create(() => cancelled = true);
            });

        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation =>
            Rx.Return(asyncOperation, ImmediateScheduler.Instance);

        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return Disposable.Create(() => button.onClick.RemoveListener(call));
            });

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            Rx.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                UnityAction<bool> call = observer.OnNext;
                toggle.onValueChanged.AddListener(call);
                return Disposable.Create(() => toggle.onValueChanged.RemoveListener(call));
            });
    }

    public static class ObservableExtensions
    {
        static readonly Action<Exception> Rethrow = e => ExceptionDispatchInfo.Capture(e).Throw();

        public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source, _ => { }, Rethrow);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext, Rethrow);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            System.ObservableExtensions.Subscribe(source, onNext, onError);

        /// <summary>Disposed when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) disposable.Dispose();
            else component.gameObject.disposeOnDestroy.Add(disposable);
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>Every frame while the component's object lives.</summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Rx.Create<Unit>(observer =>
            {
                PlayerLoop.Timer timer = null;
                // Emits each frame while the component is not destroyed, even if its object is
                // inactive. It completes on the first frame after destruction. UniRx's trigger
                // relies on Update, which inactive objects don't get, and completes when the
                // object is destroyed.
                timer = PlayerLoop.NextFrame(() =>
                {
                    if (component == null) { timer.cancelled = true; observer.OnCompleted(); }
                    else observer.OnNext(Unit.Default);
                }, true);
                return Disposable.Create(() => timer.cancelled = true);
            });
    }
}
