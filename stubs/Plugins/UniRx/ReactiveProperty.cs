// Stand-in for the UniRx plug-in: Subject, ReactiveProperty, ReadOnlyReactiveProperty,
// ReactiveCollection and ScheduledNotifier as the game uses them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx {
	public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable {
		List<IObserver<T>> observers = new List<IObserver<T>>();
		bool stopped;
		Exception error;

		public void OnNext(T value) {
			if (stopped) return;
			foreach (IObserver<T> o in observers.ToArray()) o.OnNext(value);
		}

		public void OnError(Exception e) {
			if (stopped) return;
			stopped = true;
			error = e;
			IObserver<T>[] os = observers.ToArray();
			observers.Clear();
			foreach (IObserver<T> o in os) o.OnError(e);
		}

		public void OnCompleted() {
			if (stopped) return;
			stopped = true;
			IObserver<T>[] os = observers.ToArray();
			observers.Clear();
			foreach (IObserver<T> o in os) o.OnCompleted();
		}

		// A subscriber that comes after the end gets the end at once.
		public IDisposable Subscribe(IObserver<T> observer) {
			if (stopped) {
				if (error != null) observer.OnError(error); else observer.OnCompleted();
				return Disposable.Empty;
			}
			observers.Add(observer);
			return Disposable.Create(() => observers.Remove(observer));
		}

		// Drops all subscribers without telling them.
		public void Dispose() {
			stopped = true;
			observers.Clear();
		}
	}

	// A value that tells its subscribers the current value when they subscribe and then every
	// change (setting an equal value tells nobody).
	public class ReactiveProperty<T> : IObservable<T> {
		readonly Subject<T> changes = new Subject<T>();
		T value;
		bool hasValue;

		public ReactiveProperty() : this(default(T)) {
		}

		public ReactiveProperty(T initialValue) {
			value = initialValue;
			hasValue = true;
		}

		// Follows source, with no value until source sends its first.
		internal ReactiveProperty(IObservable<T> source) {
			source.Subscribe(x => Value = x, changes.OnError, changes.OnCompleted);
		}

		public T Value {
			get { return value; }
			set {
				if (hasValue && EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				hasValue = true;
				changes.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			if (hasValue) observer.OnNext(value);
			return changes.Subscribe(observer);
		}

		// The value's text (a count put into a message reads as the number).
		public override string ToString() {
			return value == null ? "(null)" : value.ToString();
		}
	}

	public class ReadOnlyReactiveProperty<T> : IObservable<T> {
		readonly ReactiveProperty<T> property;

		internal ReadOnlyReactiveProperty(IObservable<T> source) {
			property = new ReactiveProperty<T>(source);
		}

		public T Value {
			get { return property.Value; }
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			return property.Subscribe(observer);
		}
	}

	public static class ReactivePropertyExtensions {
		public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) {
			return new ReactiveProperty<T>(source);
		}

		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) {
			return new ReadOnlyReactiveProperty<T>(source);
		}
	}

	public struct CollectionAddEvent<T> {
		public CollectionAddEvent(T value) : this() {
			Value = value;
		}

		public T Value { get; private set; }
	}

	// A list that reports each added item and each change of its Count.
	public class ReactiveCollection<T> : Collection<T> {
		readonly Subject<CollectionAddEvent<T>> adds = new Subject<CollectionAddEvent<T>>();
		readonly Subject<int> counts = new Subject<int>();

		public IObservable<CollectionAddEvent<T>> ObserveAdd() {
			return adds;
		}

		public IObservable<int> ObserveCountChanged() {
			return counts;
		}

		protected override void InsertItem(int index, T item) {
			base.InsertItem(index, item);
			adds.OnNext(new CollectionAddEvent<T>(item));
			counts.OnNext(Count);
		}

		protected override void RemoveItem(int index) {
			base.RemoveItem(index);
			counts.OnNext(Count);
		}

		protected override void ClearItems() {
			int before = Count;
			base.ClearItems();
			if (before > 0) counts.OnNext(Count);
		}
	}

	// Progress reports (e.g. of a download) passed on to its subscribers.
	public class ScheduledNotifier<T> : IProgress<T>, IObservable<T> {
		readonly Subject<T> reports = new Subject<T>();

		public void Report(T value) {
			reports.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			return reports.Subscribe(observer);
		}
	}
}
