// Stand-in for GoKit's tween collections: GoTweenChain runs its parts one after another (appendDelay leaves a
// gap), GoTweenFlow runs each part from its own start time; a collection drives its parts itself, is
// started with play()/goToAndPlay(), and may repeat (GoTweenCollectionConfig.setIterations).
using System;
using System.Collections.Generic;

public abstract class AbstractGoTweenCollection : AbstractGoTween {
	private readonly List<KeyValuePair<float, AbstractGoTween>> parts = new List<KeyValuePair<float, AbstractGoTween>>();

	protected AbstractGoTweenCollection(GoTweenCollectionConfig config) {
		state = GoTweenState.Paused;
		if (config != null) {
			iterations = config.iterations;
			onInit = config.onInitHandler;
			onComplete = config.onCompleteHandler;
		}
	}

	// A part is driven by its collection only, no longer by Go.
	protected void add(float startTime, AbstractGoTween tween) {
		Go.unregister(tween);
		tween.owner = this;
		int index = parts.FindLastIndex(part => part.Key <= startTime) + 1;
		parts.Insert(index, new KeyValuePair<float, AbstractGoTween>(startTime, tween));
		duration = Math.Max(duration, startTime + tween.totalDuration);
	}

	protected void addDelay(float delay) {
		duration += delay;
	}

	protected override void apply(float from, float to, bool events) {
		int fromRound = roundAt(from), toRound = roundAt(to);
		if (toRound > fromRound) {
			// A new round: finish this one, put every part back to its start, run on.
			moveParts(from - fromRound * duration, duration, events);
			for (int i = parts.Count - 1; i >= 0; i--) {
				parts[i].Value.moveBack(0f);
			}
			moveParts(0f, to - toRound * duration, events);
		} else {
			moveParts(from - fromRound * duration, to - toRound * duration, events);
		}
	}

	private int roundAt(float time) {
		if (duration <= 0f || time >= totalDuration) {
			return Math.Max(iterations - 1, 0);
		}
		return (int)(time / duration);
	}

	// Parts whose time changes are moved in the direction of travel, so the part active at `to` is shown last.
	private void moveParts(float from, float to, bool events) {
		bool forward = to >= from;
		for (int n = 0; n < parts.Count; n++) {
			var part = parts[forward ? n : parts.Count - 1 - n];
			var tween = part.Value;
			float local = Math.Min(Math.Max(to - part.Key, 0f), tween.totalDuration);
			if (!forward) {
				if (local != tween.totalElapsedTime) {
					tween.moveBack(local);
				}
				continue;
			}
			bool atEnd = local >= tween.totalDuration;
			if (to < part.Key || (tween.didInit && local == tween.totalElapsedTime && (!atEnd || tween.state == GoTweenState.Complete))) {
				continue;
			}
			tween.step(local, events, events && atEnd);
		}
	}
}

public class GoTweenChain : AbstractGoTweenCollection {
	public GoTweenChain() : base(null) {}

	public GoTweenChain(GoTweenCollectionConfig config) : base(config) {}

	public GoTweenChain append(AbstractGoTween tween) {
		add(duration, tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay) {
		addDelay(delay);
		return this;
	}
}

public class GoTweenFlow : AbstractGoTweenCollection {
	public GoTweenFlow() : base(null) {}

	public GoTweenFlow insert(float startTime, AbstractGoTween tween) {
		add(startTime, tween);
		return this;
	}
}

public class GoTweenCollectionConfig {
	internal int iterations = 1;
	internal Action<AbstractGoTween> onInitHandler, onCompleteHandler;

	public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning) {
		this.iterations = iterations;
		return this;
	}

	public GoTweenCollectionConfig onInit(Action<AbstractGoTween> handler) { onInitHandler = handler; return this; }
	public GoTweenCollectionConfig onComplete(Action<AbstractGoTween> handler) { onCompleteHandler = handler; return this; }
}
