// Stand-in for the RSG promise library (namespace RSG.Utils): a promise is resolved with a value or rejected
// with an exception once; handlers run synchronously when it settles (at once if it already has). Then
// chains a promise-returning step, Done runs an action on the value, Catch sees a rejection from anywhere
// earlier in the chain (including an exception thrown by a Then or Done handler).
using System;
using System.Collections.Generic;

namespace RSG.Utils {
	public interface IPromise<PromisedT> {
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
		IPromise<PromisedT> Done(Action<PromisedT> onResolved);
		IPromise<PromisedT> Catch(Action<Exception> onRejected);
	}

	public class Promise<PromisedT> : IPromise<PromisedT> {
		private enum State { Pending, Resolved, Rejected }

		private State state = State.Pending;
		private PromisedT value;
		private Exception error;
		private List<Action> handlers = new List<Action>();

		public void Resolve(PromisedT value) {
			this.value = value;
			Settle(State.Resolved);
		}

		public void Reject(Exception ex) {
			error = ex;
			Settle(State.Rejected);
		}

		private void Settle(State newState) {
			if (state != State.Pending) {
				throw new InvalidOperationException("Attempt to settle a promise that is already " + state + "; a promise can only be settled while Pending.");
			}
			state = newState;
			var pending = handlers;
			handlers = null;
			pending.ForEach(handler => handler());
		}

		private void WhenSettled(Action handler) {
			if (state == State.Pending) {
				handlers.Add(handler);
			} else {
				handler();
			}
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved) {
			var result = new Promise<ConvertedT>();
			WhenSettled(() => {
				if (state == State.Rejected) {
					result.Reject(error);
					return;
				}
				IPromise<ConvertedT> next;
				try {
					next = onResolved(value);
				} catch (Exception ex) {
					result.Reject(ex);
					return;
				}
				next.Done(result.Resolve).Catch(result.Reject);
			});
			return result;
		}

		public IPromise<PromisedT> Done(Action<PromisedT> onResolved) {
			var result = new Promise<PromisedT>();
			WhenSettled(() => {
				if (state == State.Rejected) {
					result.Reject(error);
					return;
				}
				try {
					onResolved(value);
				} catch (Exception ex) {
					result.Reject(ex);
					return;
				}
				result.Resolve(value);
			});
			return result;
		}

		public IPromise<PromisedT> Catch(Action<Exception> onRejected) {
			WhenSettled(() => {
				if (state == State.Rejected) {
					onRejected(error);
				}
			});
			return this;
		}

		/// <summary>Resolves with all the values, in order, once every promise has resolved; rejects with the first rejection.</summary>
		public static IPromise<IEnumerable<PromisedT>> All(IEnumerable<IPromise<PromisedT>> promises) {
			var list = new List<IPromise<PromisedT>>(promises);
			var values = new PromisedT[list.Count];
			var result = new Promise<IEnumerable<PromisedT>>();
			int remaining = list.Count;
			bool settled = false;
			if (remaining == 0) {
				result.Resolve(values);
			}
			for (int i = 0; i < list.Count; i++) {
				int index = i;
				list[i].Done(v => {
					values[index] = v;
					if (--remaining == 0 && !settled) {
						settled = true;
						result.Resolve(values);
					}
				}).Catch(ex => {
					if (!settled) {
						settled = true;
						result.Reject(ex);
					}
				});
			}
			return result;
		}
	}
}
