// Stand-in for the UniRx plug-in: the Observable factories and operators, Subscribe, Disposable and
// AddTo that the game calls. Everything runs on the engine's one thread; the time-based operators
// are driven frame by frame by MainThreadDispatcher and measure time with Time.time.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx {
	/// <summary>
	/// Builds observable chains from one piece: Observable.Create wraps a subscribe function, and
	/// every subscription runs that function with a Sink placed between it and the subscriber. The
	/// Sink lets a completed, failed or disposed chain drop later messages and release its
	/// upstream. Each operator is a Create call that subscribes to its source with lambdas. The
	/// timed operators register per-frame callbacks with MainThreadDispatcher, and those callbacks
	/// return false once their work is done. Unit here is an empty struct, without the Default
	/// value and equality members that UniRx gives it.
	/// </summary>
	public struct Unit {
	}

	/// <summary>
	/// Only Update is declared here, while UniRx also has FixedUpdate and EndOfFrame.
	/// </summary>
	public enum FrameCountType {
		Update
	}

	public static class Disposable {
		public static readonly IDisposable Empty = new AnonymousDisposable(null);

		/// <summary>
		/// This method is internal here, while UniRx makes Disposable.Create public to game code.
		/// </summary>
		internal static IDisposable Create(Action dispose) {
			return new AnonymousDisposable(dispose);
		}

		class AnonymousDisposable : IDisposable {
			Action dispose;

			public AnonymousDisposable(Action dispose) {
				this.dispose = dispose;
			}

			public void Dispose() {
				Action a = dispose;
				dispose = null;
				if (a != null) a();
			}
		}
	}

	public static class DisposableExtensions {
		// Disposes when the component's GameObject is destroyed.
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable {
			component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
			return disposable;
		}
	}

	// Observer handed to an operator's subscribe function: it passes at most one terminal message
	// on and then unsubscribes from upstream; disposing it stops all further messages.
	class Sink<T> : IObserver<T>, IDisposable {
		IObserver<T> observer;
		IDisposable upstream;

		public Sink(IObserver<T> observer) {
			this.observer = observer;
		}

		public void SetUpstream(IDisposable d) {
			if (observer == null) {
				d.Dispose();
			} else {
				upstream = d;
			}
		}

		public void OnNext(T value) {
			if (observer != null) observer.OnNext(value);
		}

		public void OnError(Exception error) {
			IObserver<T> o = observer;
			if (o == null) return;
			Dispose();
			o.OnError(error);
		}

		public void OnCompleted() {
			IObserver<T> o = observer;
			if (o == null) return;
			Dispose();
			o.OnCompleted();
		}

		public void Dispose() {
			observer = null;
			IDisposable d = upstream;
			upstream = null;
			if (d != null) d.Dispose();
		}
	}

	class AnonymousObservable<T> : IObservable<T> {
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) {
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			var sink = new Sink<T>(observer);
			sink.SetUpstream(subscribe(sink) ?? Disposable.Empty);
			return sink;
		}
	}

	class AnonymousObserver<T> : IObserver<T> {
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value) { onNext(value); }
		public void OnError(Exception error) { onError(error); }
		public void OnCompleted() { onCompleted(); }
	}

	public static class ObservableExtensions {
		static readonly Action<Exception> rethrow = e => ExceptionDispatchInfo.Capture(e).Throw();
		static readonly Action nop = () => { };

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, rethrow, nop));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, nop));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, rethrow, onCompleted));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}
	}

	public static class Observable {
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) {
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Empty<T>() {
			return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });
		}

		/// <summary>
		/// This method is internal here, while UniRx makes Observable.Return public.
		/// </summary>
		internal static IObservable<T> Return<T>(T value) {
			return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
		}

		// One value (0) after dueTime, then completion.
		public static IObservable<long> Timer(TimeSpan dueTime) {
			return Create<long>(o => {
				float at = Time.time + (float)dueTime.TotalSeconds;
				return MainThreadDispatcher.OnUpdate(() => {
					if (Time.time < at) return true;
					o.OnNext(0);
					o.OnCompleted();
					return false;
				}, () => true);
			});
		}

		// 0, 1, 2, ... once every period, never completing.
		public static IObservable<long> Interval(TimeSpan period) {
			return Create<long>(o => {
				float step = (float)period.TotalSeconds;
				float at = Time.time + step;
				long n = 0;
				return MainThreadDispatcher.OnUpdate(() => {
					if (Time.time < at) return true;
					at += step;
					o.OnNext(n++);
					return true;
				});
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(o => source.Subscribe(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted));
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) {
			return Create<TR>(o => source.Subscribe(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted));
		}

		public static IObservable<T> First<T>(this IObservable<T> source) {
			return Create<T>(o => source.Subscribe(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
				() => o.OnError(new InvalidOperationException("sequence is empty"))));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count) {
			return Create<T>(o => {
				if (count <= 0) { o.OnCompleted(); return Disposable.Empty; }
				int left = count;
				return source.Subscribe(x => { o.OnNext(x); if (--left == 0) o.OnCompleted(); }, o.OnError, o.OnCompleted);
			});
		}

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(o => source.Subscribe(x => { if (predicate(x)) o.OnNext(x); else o.OnCompleted(); }, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) {
			return Create<T>(o => { o.OnNext(value); return source.Subscribe(o); });
		}

		// At most one value per interval: a value is let through, then others are dropped until
		// the interval has passed.
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(o => {
				float openAt = float.MinValue;
				return source.Subscribe(x => {
					if (Time.time < openAt) return;
					openAt = Time.time + (float)dueTime.TotalSeconds;
					o.OnNext(x);
				}, o.OnError, o.OnCompleted);
			});
		}

		// Each value (and the completion, after the last value) arrives dueTime later; an error
		// is passed on at once.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(o => {
				float delay = (float)dueTime.TotalSeconds;
				var queue = new Queue<KeyValuePair<float, T>>();
				bool completed = false;
				IDisposable ticker = MainThreadDispatcher.OnUpdate(() => {
					while (queue.Count > 0 && queue.Peek().Key <= Time.time) o.OnNext(queue.Dequeue().Value);
					if (completed && queue.Count == 0) { o.OnCompleted(); return false; }
					return true;
				}, () => queue.Count > 0 && Time.timeScale > 0);
				IDisposable subscription = source.Subscribe(x => queue.Enqueue(new KeyValuePair<float, T>(Time.time + delay, x)),
					o.OnError, () => completed = true);
				return Disposable.Create(() => { ticker.Dispose(); subscription.Dispose(); });
			});
		}

		public static IObservable<T> DelaySubscription<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(o => {
				float at = Time.time + (float)dueTime.TotalSeconds;
				IDisposable subscription = null;
				IDisposable ticker = MainThreadDispatcher.OnUpdate(() => {
					if (Time.time < at) return true;
					subscription = source.Subscribe(o);
					return false;
				}, () => true);
				return Disposable.Create(() => { ticker.Dispose(); if (subscription != null) subscription.Dispose(); });
			});
		}

		// Subscribes again after an error, retryCount subscriptions in all; the last error is
		// passed on.
		public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) {
			return Create<T>(o => {
				int attempts = 0;
				IDisposable current = null;
				bool disposed = false;
				Action subscribe = null;
				subscribe = () => {
					int attempt = ++attempts;
					IDisposable d = source.Subscribe(o.OnNext, e => {
						if (attempts < retryCount && !disposed) subscribe(); else o.OnError(e);
					}, o.OnCompleted);
					if (attempt == attempts) current = d; // else a retry made during Subscribe holds current
				};
				subscribe();
				return Disposable.Create(() => { disposed = true; current.Dispose(); });
			});
		}

		// On an error of type TException, continues with the sequence the handler returns.
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception {
			return Create<T>(o => {
				IDisposable current = null;
				bool caught = false;
				IDisposable first = source.Subscribe(o.OnNext, e => {
					TException ex = e as TException;
					if (ex == null) { o.OnError(e); return; }
					caught = true;
					current = errorHandler(ex).Subscribe(o);
				}, o.OnCompleted);
				if (!caught) current = first;
				return Disposable.Create(() => { if (current != null) current.Dispose(); });
			});
		}

		// A coroutine (on the dispatcher) that ends when the sequence completes; an error is thrown
		// from it.
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source) {
			return MainThreadDispatcher.Instance.StartCoroutine(WaitFor(source));
		}

		static System.Collections.IEnumerator WaitFor<T>(IObservable<T> source) {
			bool done = false;
			Exception error = null;
			IDisposable subscription = source.Subscribe(_ => { }, e => { error = e; done = true; }, () => done = true);
			while (!done) yield return null;
			subscription.Dispose();
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}
	}

	public static class AotSafeExtensions {
		// The same items, read through the non-generic enumerator.
		public static IEnumerable<T> AsSafeEnumerable<T>(this IEnumerable<T> source) {
			foreach (object item in (System.Collections.IEnumerable)source) yield return (T)item;
		}
	}

	public static class ObserveExtensions {
		// Sends the selected value at once and then on every frame where it differs from the last
		// one sent; completes when source is a destroyed Unity object.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update) where TSource : class {
			// frameCountType is ignored, so every check runs on the dispatcher's update callback,
			// whereas UniRx polls at the frame kind the argument names.
			return Observable.Create<TProperty>(o => {
				var comparer = EqualityComparer<TProperty>.Default;
				TProperty last = propertySelector(source);
				o.OnNext(last);
				return MainThreadDispatcher.OnUpdate(() => {
					UnityEngine.Object unityObject = source as UnityEngine.Object;
					if (source is UnityEngine.Object && unityObject == null) {
						o.OnCompleted();
						return false;
					}
					TProperty current = propertySelector(source);
					if (!comparer.Equals(current, last)) {
						last = current;
						o.OnNext(current);
					}
					return true;
				});
			});
		}
	}
}
