// Stand-in for GoKit's AbstractGoTween, the base of GoTween, GoTweenChain and GoTweenFlow: a timeline of
// `duration` seconds run `iterations` times (-1: forever), stepped forward or backward by Go's frame driver.
// onInit fires on the first move (before start values are read), onBegin when playing starts, onUpdate on
// every step, onComplete at the end (the start when playing backwards).
using System;

public enum GoTweenState { Running, Paused, Complete, Destroyed }

public enum GoLoopType { RestartFromBeginning }

public abstract class AbstractGoTween {
	public GoTweenState state { get; internal set; }
	public bool autoRemoveOnComplete { get; set; }
	public bool isReversed { get; private set; }
	public string tag { get; set; }

	protected float duration;
	protected int iterations = 1;
	protected Action<AbstractGoTween> onInit, onBegin, onUpdate, onComplete;
	internal float totalElapsedTime;
	internal bool didInit;
	internal AbstractGoTweenCollection owner;
	private bool didBegin;

	internal float totalDuration {
		get { return iterations < 0 ? float.PositiveInfinity : duration * iterations; }
	}

	public void setOnInitHandler(Action<AbstractGoTween> handler) { onInit = handler; }
	public void setOnBeginHandler(Action<AbstractGoTween> handler) { onBegin = handler; }
	public void setOnUpdateHandler(Action<AbstractGoTween> handler) { onUpdate = handler; }
	public void setOnCompleteHandler(Action<AbstractGoTween> handler) { onComplete = handler; }

	public void play() {
		if (state == GoTweenState.Destroyed) {
			return;
		}
		state = GoTweenState.Running;
		if (owner == null) {
			Go.addTween(this);
		}
	}

	public void pause() {
		if (state != GoTweenState.Destroyed) {
			state = GoTweenState.Paused;
		}
	}

	public void playForward() {
		isReversed = false;
		play();
	}

	public void playBackwards() {
		isReversed = true;
		play();
	}

	/// <summary>Seeks to `time` (values are applied, no events but onInit); the next step begins anew.</summary>
	public void goTo(float time, bool skipDelay = true) {
		step(time, false, false);
		didBegin = false;
	}

	public void goToAndPlay(float time, bool skipDelay = true) {
		goTo(time, skipDelay);
		play();
	}

	/// <summary>Jumps to the end (the start when reversed; the end of this round when looping forever) and completes.</summary>
	public void complete() {
		if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) {
			return;
		}
		float end = totalDuration;
		if (iterations < 0) {
			end = duration > 0f ? ((int)(totalElapsedTime / duration) + 1) * duration : 0f;
		}
		step(isReversed ? 0f : end, true, true);
	}

	public void destroy() {
		Go.removeTween(this);
	}

	// One frame of the Go driver.
	internal void update(float deltaTime) {
		float time = totalElapsedTime + (isReversed ? -deltaTime : deltaTime);
		step(time, true, isReversed ? time <= 0f : time >= totalDuration);
	}

	// Moves the timeline to `time`; `done` completes the tween there.
	internal void step(float time, bool events, bool done) {
		time = Math.Min(Math.Max(time, 0f), totalDuration);
		if (!didInit) {
			didInit = true;
			fire(onInit);
			prepare();
		}
		if (events && !didBegin) {
			didBegin = true;
			fire(onBegin);
		}
		float from = totalElapsedTime;
		totalElapsedTime = time;
		apply(from, time, events);
		if (events) {
			fire(onUpdate);
		}
		if (done) {
			state = GoTweenState.Complete;
			didBegin = false;
			fire(onComplete);
			if (autoRemoveOnComplete && owner == null && state == GoTweenState.Complete) {
				Go.unregister(this);
			}
		}
	}

	// Moves a collection's part back (to `time`, or to its start on a new round) so it can play again.
	internal void moveBack(float time) {
		if (!didInit) {
			return;
		}
		step(time, false, false);
		if (state == GoTweenState.Complete) {
			state = GoTweenState.Running;
		}
		didBegin = false;
	}

	private void fire(Action<AbstractGoTween> handler) {
		if (handler != null) {
			handler(this);
		}
	}

	// Reads whatever the timeline starts from; called once, right after onInit.
	protected virtual void prepare() {}

	// Shows the timeline at `to` (coming from `from`).
	protected abstract void apply(float from, float to, bool events);
}
