// Stand-in for GoKit's GoTween: tweens the properties a GoTweenConfig names on one target object, with the
// config's ease; Go.from plays it from the configured values to the target's current ones.
using System;
using System.Collections.Generic;

/// <summary>
/// Copies the config's ease, iteration count, handlers and property copies into the tween; each
/// step turns the elapsed time into progress through the current round (1 once the whole timeline
/// has run), eases it, and applies it to every property.
/// </summary>
public class GoTween : AbstractGoTween {
	internal readonly object target;
	private readonly GoEaseType easeType;
	private readonly bool isFrom;
	private readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
		: this(target, duration, config, onComplete, false) {}

	internal GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete, bool isFrom) {
		this.target = target;
		this.duration = duration;
		this.isFrom = isFrom;
		autoRemoveOnComplete = true;
		easeType = config.easeType;
		iterations = config.iterations;
		foreach (var property in config.properties) {
			properties.Add(property.copy());
		}
		onInit = config.onInitHandler;
		onBegin = config.onBeginHandler;
		onUpdate = config.onUpdateHandler;
		this.onComplete = onComplete ?? config.onCompleteHandler;
	}

	protected override void prepare() {
		foreach (var property in properties) {
			property.prepare(target, isFrom);
		}
	}

	protected override void apply(float from, float to, bool events) {
		float time = 1f;
		if (duration > 0f && to < totalDuration) {
			time = (to % duration) / duration;
		}
		float eased = GoEase.apply(easeType, time);
		foreach (var property in properties) {
			property.apply(eased, time);
		}
	}
}

public class GoTweenConfig {
	public GoEaseType easeType = GoEaseType.Linear;
	internal int iterations = 1;
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal Action<AbstractGoTween> onInitHandler, onBeginHandler, onUpdateHandler, onCompleteHandler;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty property) {
		properties.Add(property);
		return this;
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) {
		return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) {
		return addTweenProperty(new NamedTweenProperty<int>(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
	}

	public GoTweenConfig vector2Prop(string propertyName, UnityEngine.Vector2 endValue, bool isRelative = false) {
		return addTweenProperty(new NamedTweenProperty<UnityEngine.Vector2>(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t));
	}

	public GoTweenConfig vector3Prop(string propertyName, UnityEngine.Vector3 endValue, bool isRelative = false) {
		return addTweenProperty(new Vector3TweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig colorProp(string propertyName, UnityEngine.Color endValue, bool isRelative = false) {
		return addTweenProperty(new NamedTweenProperty<UnityEngine.Color>(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t));
	}

	public GoTweenConfig position(UnityEngine.Vector3 endValue, bool isRelative = false) {
		return vector3Prop("position", endValue, isRelative);
	}

	public GoTweenConfig localPosition(UnityEngine.Vector3 endValue, bool isRelative = false) {
		return vector3Prop("localPosition", endValue, isRelative);
	}

	public GoTweenConfig scale(UnityEngine.Vector3 endValue, bool isRelative = false) {
		return vector3Prop("localScale", endValue, isRelative);
	}

	public GoTweenConfig anchoredPosition(UnityEngine.Vector2 endValue, bool isRelative = false) {
		return vector2Prop("anchoredPosition", endValue, isRelative);
	}

	public GoTweenConfig sizeDelta(UnityEngine.Vector2 endValue, bool isRelative = false) {
		return vector2Prop("sizeDelta", endValue, isRelative);
	}

	public GoTweenConfig materialColor(UnityEngine.Color endValue, string colorName = "_Color", bool isRelative = false) {
		return addTweenProperty(new MaterialColorTweenProperty(endValue, colorName, isRelative));
	}

	/// <summary>
	/// The shakeType argument is dropped here, so every shake behaves the same, unlike GoKit, which
	/// passes the shake type on to its ShakeTweenProperty.
	/// </summary>
	public GoTweenConfig shake(UnityEngine.Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1) {
		return addTweenProperty(new ShakeTweenProperty(shakeMagnitude, frameMod));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) {
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning) {
		this.iterations = iterations;
		return this;
	}

	public GoTweenConfig onInit(Action<AbstractGoTween> handler) { onInitHandler = handler; return this; }
	public GoTweenConfig onBegin(Action<AbstractGoTween> handler) { onBeginHandler = handler; return this; }
	public GoTweenConfig onUpdate(Action<AbstractGoTween> handler) { onUpdateHandler = handler; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> handler) { onCompleteHandler = handler; return this; }

	public GoTweenConfig clearEvents() {
		onInitHandler = onBeginHandler = onUpdateHandler = onCompleteHandler = null;
		return this;
	}
}

public enum GoEaseType { Linear, QuadOut, CubicIn, CubicOut, QuartOut, QuintIn, QuintOut, ExpoIn, BackIn, ElasticOut }

internal static class GoEase {
	// Maps the linear progress t (0..1) through the ease curve.
	internal static float apply(GoEaseType type, float t) {
		float u = 1f - t;
		switch (type) {
		case GoEaseType.QuadOut: return 1f - u * u;
		case GoEaseType.CubicIn: return t * t * t;
		case GoEaseType.CubicOut: return 1f - u * u * u;
		case GoEaseType.QuartOut: return 1f - u * u * u * u;
		case GoEaseType.QuintIn: return t * t * t * t * t;
		case GoEaseType.QuintOut: return 1f - u * u * u * u * u;
		case GoEaseType.ExpoIn: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
		case GoEaseType.BackIn: return t * t * (2.70158f * t - 1.70158f);
		case GoEaseType.ElasticOut:
			if (t <= 0f || t >= 1f) {
				return t;
			}
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1f;
		default: return t;
		}
	}
}
