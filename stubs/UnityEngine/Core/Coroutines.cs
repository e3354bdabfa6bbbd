// Stand-in for Unity's engine: yield instructions, Coroutine and AsyncOperation (stepped by Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Yield instructions, coroutine records and pollable operations; an AsyncOperation completes
	/// on its first poll.
	/// </summary>
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal int yieldFrame;
		internal float until;
		internal int timeWaits;
		internal bool finished;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine () { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public void Reset () { }
	}

	// Something the frame loop polls until done (scene loads, asset requests, WWW).
	internal interface IPending {
		bool Poll ();
		bool InFlight { get; }
	}

	public class AsyncOperation : YieldInstruction, IPending {
		readonly Action complete;
		internal bool done;

		internal AsyncOperation (Action complete) { this.complete = complete; }

		public bool isDone { get { return done; } }
		/// <summary>
		/// Fixed at 0.9 until done, unlike Unity's rising load progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0.9f; } }
		public int priority { get; set; }

		bool IPending.InFlight { get { return false; } }
		bool IPending.Poll () {
			if (done) return true;
			done = true;
			if (complete != null) complete();
			return true;
		}
	}
}
