// Stand-in for the UniRx plug-in: its MainThreadDispatcher, a hidden MonoBehaviour (on a
// DontDestroyOnLoad GameObject made on first use) whose Update drives the time-based operators
// and which runs the plug-in's coroutines. A pending one-shot wait (Timer, Delay, DelaySubscription)
// holds the engine's Idle off while time runs; repeating ones (Interval, ObserveEveryValueChanged) do not.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx {
	internal class MainThreadDispatcher : MonoBehaviour {
		static MainThreadDispatcher instance;
		static bool busyCheckAdded;
		readonly List<FrameAction> actions = new List<FrameAction>();

		internal static MainThreadDispatcher Instance {
			get {
				if (instance == null) {
					if (!busyCheckAdded) {
						busyCheckAdded = true;
						Engine.AddBusyCheck(() => instance != null && instance.actions.Exists(a => a.Busy));
					}
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		// Calls tick once a frame until it returns false or the result is disposed; while busy
		// (if given) says true, the engine is not idle.
		internal static IDisposable OnUpdate(Func<bool> tick, Func<bool> busy = null) {
			var action = new FrameAction(Instance.actions, tick, busy);
			Instance.actions.Add(action);
			return action;
		}

		void Update() {
			foreach (FrameAction action in actions.ToArray()) {
				action.Run();
			}
		}

		class FrameAction : IDisposable {
			readonly List<FrameAction> owner;
			readonly Func<bool> busy;
			Func<bool> tick;

			public FrameAction(List<FrameAction> owner, Func<bool> tick, Func<bool> busy) {
				this.owner = owner;
				this.tick = tick;
				this.busy = busy;
			}

			public bool Busy {
				get { return tick != null && busy != null && busy(); }
			}

			// A tick that throws is logged and dropped, so the others still run this frame.
			public void Run() {
				try {
					if (tick != null && !tick()) Dispose();
				} catch (Exception e) {
					Dispose();
					Debug.logger.LogException(e);
				}
			}

			public void Dispose() {
				tick = null;
				owner.Remove(this);
			}
		}
	}
}
