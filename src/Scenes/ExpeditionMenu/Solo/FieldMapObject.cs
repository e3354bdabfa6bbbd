/*
 * Drives a map object's Animator through four named states and reports when the Arrived or Clear
 * animation finishes. Each Play method restarts the animator in the state named after the enum
 * value. PlayArrived and PlayClear also wait, through the controller's
 * ObservableStateMachineTrigger, for the first update that reaches the end, then forward it to a
 * lazily created Subject. Dispose stops the animator and releases both subjects.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Scenes.ExpeditionMenu.Solo
{
	[RequireComponent( typeof(Animator) )]
	[DisallowMultipleComponent]
	public class FieldMapObject : MonoBehaviour, System.IDisposable
	{
		/// <summary>
		/// These member names are passed to Animator.Play as state names, so renaming one means
		/// renaming the matching controller state.
		/// </summary>
		public enum State
		{
			Idle,
			Arrived,
			Clear,
			ClearedIdle,
		}

		Animator _animator;
		private Animator animator{ get { return _animator; } }

		void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		public void PlayIdle()
		{
			PlayAnimation( State.Idle );
		}

		public void PlayArrived()
		{
			PlayAnimation( State.Arrived );
			OnAnimationFinishAsObservable()
				.Subscribe( (info) => 
				{
					// The finish watch fires on the first update past the end of whatever state is
					// running. This check drops that update unless the state is Arrived, and it is
					// also lost when nothing has requested the subject yet.
					if( info.StateInfo.IsName( State.Arrived.ToString() ) && onArrivedAnimationFinish != null )
					{
						onArrivedAnimationFinish.OnNext( info );
					}
				});
		}

		public void PlayClear()
		{
			PlayAnimation( State.Clear);
			OnAnimationFinishAsObservable()
				.Subscribe( (info) => 
				{
					if( info.StateInfo.IsName( State.Clear.ToString() ) && onClearAnimationFinish != null )
					{
						onClearAnimationFinish.OnNext( info );
					}
				});
		}

		public void PlayClearedIdle()
		{
			PlayAnimation( State.ClearedIdle );
		}

		void PlayAnimation( State state )
		{
			animator.SetTime( 0f );
			animator.Play( state.ToString() );
		}

		IObservable<ObservableStateMachineTrigger.OnStateInfo> OnAnimationFinishAsObservable()
		{
			return animator.GetBehaviour<ObservableStateMachineTrigger>()
					.OnStateUpdateAsObservable()
					.Where( ( info )=>
					{
						// A normalizedTime of 1.0 marks the end of a state's first play; First()
						// then ends the stream, so each Play call reacts only once.
						return info.StateInfo.normalizedTime >= 1.0f;
					})
					.First();
		}

		Subject<ObservableStateMachineTrigger.OnStateInfo> onArrivedAnimationFinish;
		public IObservable<ObservableStateMachineTrigger.OnStateInfo> OnArrivedFinishAsObservable()
		{
			return onArrivedAnimationFinish ?? (onArrivedAnimationFinish = new Subject<ObservableStateMachineTrigger.OnStateInfo>());
		}

		Subject<ObservableStateMachineTrigger.OnStateInfo> onClearAnimationFinish;
		public IObservable<ObservableStateMachineTrigger.OnStateInfo> OnClearAnimationFinishAsObservable()
		{
			return onClearAnimationFinish ?? (onClearAnimationFinish = new Subject<ObservableStateMachineTrigger.OnStateInfo>());
		}

		public void Dispose()
		{
			_animator.Stop();
			if( onArrivedAnimationFinish != null )
			{
				onArrivedAnimationFinish.Dispose();
				onArrivedAnimationFinish = null;
			}
			if( onClearAnimationFinish != null )
			{
				onClearAnimationFinish.Dispose();
				onClearAnimationFinish = null;
			}
			_animator = null;
		}
	}
}
