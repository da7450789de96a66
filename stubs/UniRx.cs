// Replacement for UniRx (an outside library NuGet does not serve): only the members the game's
// scripts use; Subject, Where, Empty and Subscribe hand on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using RxSubject = System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default;
    }

    public class Subject<T> : IObservable<T>
    {
        readonly RxSubject.Subject<T> subject = new RxSubject.Subject<T>();
        /// <summary>
        /// Unlike UniRx's Subject, this one has no OnError.
        /// </summary>
        public void OnNext(T value) => subject.OnNext(value);
        public void OnCompleted() => subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    // Gives its current value on subscribe, then each change.
    public class ReactiveProperty<T> : IObservable<T>, ICloneable
    {
        readonly BehaviorSubject<T> subject;
        public ReactiveProperty(T value) => subject = new BehaviorSubject<T>(value);

        public T Value
        {
            get => subject.Value;
            set { if (!EqualityComparer<T>.Default.Equals(value, subject.Value)) subject.OnNext(value); }
        }

        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
        /// <summary>
        /// UniRx's ReactiveProperty is not ICloneable. Here Clone gives a new property of the same
        /// type holding the current value, which the stub Instantiate uses to give each clone its
        /// own.
        /// </summary>
        public object Clone() => Activator.CreateInstance(GetType(), Value);
    }

    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() : base(0) { }
        public FloatReactiveProperty(float value) : base(value) { }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() : base(false) { }
        public BoolReactiveProperty(bool value) : base(value) { }
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => System.Reactive.Linq.Observable.Where(source, predicate);
        public static IObservable<T> Empty<T>() => System.Reactive.Linq.Observable.Empty<T>();
    }

    public static class DisposableExtensions
    {
        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.gameObject.disposables.Add(disposable);
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        protected abstract void RaiseOnCompletedOnDestroy();
        void OnDestroy() => RaiseOnCompletedOnDestroy();
    }
}
