// Stand-in for Unity's engine: UnityEngine.Events (UnityAction, UnityEvent). Only runtime listeners exist
// (there are no serialized persistent calls); a listener's exception goes to the caller, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);
	public delegate void UnityAction<T0, T1> (T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2> (T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase {
		internal readonly List<Delegate> listeners = new List<Delegate>();
		protected void Add (Delegate d) { listeners.Add(d); }
		/// <summary>
		/// Only the last equal delegate is removed here; Unity's RemoveListener drops every runtime
		/// call with the same target and method.
		/// </summary>
		protected void Remove (Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
		protected Delegate[] Snapshot () { return listeners.ToArray(); }
		public void RemoveAllListeners () { listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener (UnityAction call) { Add(call); }
		public void RemoveListener (UnityAction call) { Remove(call); }
		public void Invoke () { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		public void AddListener (UnityAction<T0> call) { Add(call); }
		public void RemoveListener (UnityAction<T0> call) { Remove(call); }
		public void Invoke (T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener (UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener (UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke (T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}
