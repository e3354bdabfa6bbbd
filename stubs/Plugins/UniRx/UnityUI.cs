// Stand-in for the UniRx plug-in: the uGUI extensions (UnityUIComponentExtensions) and ObservableWWW.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx {
	public static class UnityUIComponentExtensions {
		public static IObservable<Unit> OnClickAsObservable(this Button button) {
			return Observable.Create<Unit>(o => {
				UnityAction listener = () => o.OnNext(default(Unit));
				button.onClick.AddListener(listener);
				return Disposable.Create(() => button.onClick.RemoveListener(listener));
			});
		}

		// The current isOn first, then each change.
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) {
			return Observable.Create<bool>(o => {
				o.OnNext(toggle.isOn);
				UnityAction<bool> listener = o.OnNext;
				toggle.onValueChanged.AddListener(listener);
				return Disposable.Create(() => toggle.onValueChanged.RemoveListener(listener));
			});
		}

		// Each change of the text.
		public static IObservable<string> OnValueChangeAsObservable(this InputField inputField) {
			return Observable.Create<string>(o => {
				UnityAction<string> listener = o.OnNext;
				inputField.onValueChanged.AddListener(listener);
				return Disposable.Create(() => inputField.onValueChanged.RemoveListener(listener));
			});
		}

		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) {
			return source.Subscribe(x => text.text = x.ToString());
		}
	}

	public static class ObservableWWW {
		// Runs the request in a coroutine, reporting its progress, and sends the finished WWW
		// (then completes), or an error when the request failed. Disposing abandons it.
		public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null) {
			return Observable.Create<WWW>(o => {
				var cancel = new bool[1];
				MainThreadDispatcher.Instance.StartCoroutine(Fetch(new WWW(url, null, headers ?? new Dictionary<string, string>()), o, progress, cancel));
				return Disposable.Create(() => cancel[0] = true);
			});
		}

		static IEnumerator Fetch(WWW www, IObserver<WWW> observer, IProgress<float> progress, bool[] cancel) {
			while (!www.isDone) {
				if (cancel[0]) yield break;
				if (progress != null) progress.Report(www.progress);
				yield return null;
			}
			if (cancel[0]) yield break;
			if (progress != null) progress.Report(www.progress);
			if (!string.IsNullOrEmpty(www.error)) {
				observer.OnError(new Exception(www.error));
			} else {
				observer.OnNext(www);
				observer.OnCompleted();
			}
		}
	}
}
