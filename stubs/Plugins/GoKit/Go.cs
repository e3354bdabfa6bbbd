// Stand-in for GoKit's Go: starts tweens and keeps the live ones, which a hidden driver component (on a
// DontDestroyOnLoad GameObject made on first use) steps by Time.deltaTime in every frame's Update. While a
// tween that ends is running (and time runs), the engine does not count as idle.
using System.Collections.Generic;
using UnityEngine;

public static class Go {
	private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
	private static GameObject driver;

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	/// <summary>Plays from the config's values to the target's current ones.</summary>
	public static GoTween from(object target, float duration, GoTweenConfig config) {
		var tween = new GoTween(target, duration, config, null, true);
		addTween(tween);
		return tween;
	}

	/// <summary>Stops the tween for good; false when it was not live.</summary>
	public static bool removeTween(AbstractGoTween tween) {
		if (tween == null) {
			return false;
		}
		tween.state = GoTweenState.Destroyed;
		return tweens.Remove(tween);
	}

	/// <summary>Stops every live tween whose tag equals `tag` (null: the untagged ones).</summary>
	public static void removeTweenWithTag(string tag) {
		foreach (var tween in tweens.ToArray()) {
			if (tween.tag == tag) {
				removeTween(tween);
			}
		}
	}

	internal static void addTween(AbstractGoTween tween) {
		if (driver == null) {
			// First use, or the engine was reset (which destroyed the driver and its world's tweens).
			tweens.Clear();
			driver = new GameObject("GoKit");
			driver.AddComponent<GoKitDriver>();
			Object.DontDestroyOnLoad(driver);
			// The engine is not idle while a tween that ends is still running.
			Engine.AddBusyCheck(() => Time.timeScale > 0 && tweens.Exists(t => t.state == GoTweenState.Running && !float.IsInfinity(t.totalDuration)));
		}
		if (!tweens.Contains(tween)) {
			tweens.Add(tween);
		}
	}

	internal static void unregister(AbstractGoTween tween) {
		tweens.Remove(tween);
	}

	internal static void update(float deltaTime) {
		foreach (var tween in tweens.ToArray()) {
			if (tween.state != GoTweenState.Running || !tweens.Contains(tween)) {
				continue;
			}
			// A tween whose Unity target was destroyed goes with it.
			var goTween = tween as GoTween;
			if (goTween != null && goTween.target is Object && (Object)goTween.target == null) {
				removeTween(tween);
				continue;
			}
			tween.update(deltaTime);
		}
	}
}

internal class GoKitDriver : MonoBehaviour {
	void Update() {
		Go.update(Time.deltaTime);
	}
}

public static class GoKitTweenExtensions {
	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false) {
		return scaleTo(self, duration, new Vector3(endValue, endValue, endValue), isRelative);
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) {
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) {
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1) {
		return Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, shakeType, frameMod));
	}
}
