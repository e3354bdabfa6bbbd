// Stand-in for the UniRx plug-in: UniRx.Triggers, MonoBehaviours that turn Unity's messages
// (Update, LateUpdate, OnDestroy, begin-drag, animator state updates) into observables. The
// Update/LateUpdate streams complete when their GameObject is destroyed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers {
	public static class ObservableTriggerExtensions {
		public static IObservable<Unit> UpdateAsObservable(this Component component) {
			if (component == null) return Observable.Empty<Unit>();
			return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).subject;
		}

		public static IObservable<Unit> LateUpdateAsObservable(this GameObject gameObject) {
			if (gameObject == null) return Observable.Empty<Unit>();
			return GetOrAdd<ObservableLateUpdateTrigger>(gameObject).subject;
		}

		public static IObservable<Unit> OnDestroyAsObservable(this Component component) {
			if (component == null) return Observable.Return(default(Unit));
			return GetOrAdd<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
		}

		static T GetOrAdd<T>(GameObject gameObject) where T : Component {
			T trigger = gameObject.GetComponent<T>();
			if (trigger == null) trigger = gameObject.AddComponent<T>();
			return trigger;
		}
	}

	public class ObservableUpdateTrigger : MonoBehaviour {
		internal readonly Subject<Unit> subject = new Subject<Unit>();

		void Update() {
			subject.OnNext(default(Unit));
		}

		void OnDestroy() {
			subject.OnCompleted();
		}
	}

	public class ObservableLateUpdateTrigger : MonoBehaviour {
		internal readonly Subject<Unit> subject = new Subject<Unit>();

		void LateUpdate() {
			subject.OnNext(default(Unit));
		}

		void OnDestroy() {
			subject.OnCompleted();
		}
	}

	// Sends one Unit and completes when the GameObject is destroyed (at once if it already was).
	public class ObservableDestroyTrigger : MonoBehaviour {
		readonly Subject<Unit> subject = new Subject<Unit>();
		bool destroyed;

		public IObservable<Unit> OnDestroyAsObservable() {
			if (destroyed) return Observable.Return(default(Unit));
			return subject;
		}

		void OnDestroy() {
			destroyed = true;
			subject.OnNext(default(Unit));
			subject.OnCompleted();
		}
	}

	public class ObservableBeginDragTrigger : MonoBehaviour, IBeginDragHandler {
		readonly Subject<PointerEventData> subject = new Subject<PointerEventData>();

		public void OnBeginDrag(PointerEventData eventData) {
			subject.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnBeginDragAsObservable() {
			return subject;
		}

		void OnDestroy() {
			subject.OnCompleted();
		}
	}

	// Its only job in the game is to be a drag handler on the GameObject, so that the event
	// system sends drags (and begin-drag) to it.
	public class ObservableDragTrigger : MonoBehaviour, IDragHandler {
		public void OnDrag(PointerEventData eventData) {
		}
	}

	// Put on an animator state; reports every state update of the animator it runs in.
	public class ObservableStateMachineTrigger : StateMachineBehaviour {
		public class OnStateInfo {
			public OnStateInfo(AnimatorStateInfo stateInfo) {
				StateInfo = stateInfo;
			}

			public AnimatorStateInfo StateInfo { get; private set; }
		}

		readonly Subject<OnStateInfo> stateUpdates = new Subject<OnStateInfo>();

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			stateUpdates.OnNext(new OnStateInfo(stateInfo));
		}

		public IObservable<OnStateInfo> OnStateUpdateAsObservable() {
			return stateUpdates;
		}
	}
}
