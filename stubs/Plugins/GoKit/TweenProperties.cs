// Stand-in for GoKit's tween properties: each one reads its start value from the target when the tween
// starts and writes the eased value on every step.
using System;
using System.Reflection;
using UnityEngine;

public enum GoShakeType { Position }

public abstract class AbstractTweenProperty {
	protected readonly bool isRelative;

	protected AbstractTweenProperty(bool isRelative) {
		this.isRelative = isRelative;
	}

	// Configs are shared between tweens, so each tween works on its own copy.
	internal AbstractTweenProperty copy() {
		return (AbstractTweenProperty)MemberwiseClone();
	}

	internal abstract void prepare(object target, bool isFrom);

	// eased: the eased progress (may overshoot 0..1); time: the linear progress.
	internal abstract void apply(float eased, float time);
}

// A public property or field of the target found by name (a Transform's "localScale", a CanvasGroup's
// "alpha", a ReactiveProperty's "Value" ...), read and written by reflection.
public class NamedTweenProperty<T> : AbstractTweenProperty {
	private readonly string propertyName;
	private readonly T value;
	private readonly Func<T, T, T> add;
	private readonly Func<T, T, float, T> lerp;
	private Func<object> get;
	private Action<object> set;
	private T start, end;

	internal NamedTweenProperty(string propertyName, T value, bool isRelative, Func<T, T, T> add, Func<T, T, float, T> lerp) : base(isRelative) {
		this.propertyName = propertyName;
		this.value = value;
		this.add = add;
		this.lerp = lerp;
	}

	internal override void prepare(object target, bool isFrom) {
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		for (var type = target.GetType(); type != null && get == null; type = type.BaseType) {
			var property = type.GetProperty(propertyName, flags);
			var field = type.GetField(propertyName, flags);
			if (property != null) {
				get = () => property.GetValue(target, null);
				set = v => property.SetValue(target, v, null);
			} else if (field != null) {
				get = () => field.GetValue(target);
				set = v => field.SetValue(target, v);
			}
		}
		if (get == null) {
			throw new MissingMemberException(target.GetType().Name, propertyName);
		}
		T current = (T)get();
		T configured = isRelative ? add(current, value) : value;
		start = isFrom ? configured : current;
		end = isFrom ? current : configured;
	}

	internal override void apply(float eased, float time) {
		set(lerp(start, end, eased));
	}
}

public class FloatTweenProperty : NamedTweenProperty<float> {
	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false)
		: base(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t) {}
}

public class Vector3TweenProperty : NamedTweenProperty<Vector3> {
	public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false)
		: base(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t) {}
}

// A named colour ("_Color") of a Material, or of the material of a Renderer or of the Renderer beside a
// component (a Transform, say).
internal class MaterialColorTweenProperty : AbstractTweenProperty {
	private readonly Color value;
	private readonly string colorName;
	private Material material;
	private Color start, end;

	internal MaterialColorTweenProperty(Color value, string colorName, bool isRelative) : base(isRelative) {
		this.value = value;
		this.colorName = colorName;
	}

	internal override void prepare(object target, bool isFrom) {
		material = target as Material ?? (target as Renderer ?? ((Component)target).GetComponent<Renderer>()).material;
		Color current = material.GetColor(colorName);
		Color configured = isRelative ? current + value : value;
		start = isFrom ? configured : current;
		end = isFrom ? current : configured;
	}

	internal override void apply(float eased, float time) {
		material.SetColor(colorName, start + (end - start) * eased);
	}
}

// Shakes a Transform's position around where it was, every frameMod frames, by up to the magnitude on each
// axis, dying away with the eased progress; at the end it is back where it was.
internal class ShakeTweenProperty : AbstractTweenProperty {
	private readonly Vector3 magnitude;
	private readonly int frameMod;
	private Transform transform;
	private Vector3 origin;

	internal ShakeTweenProperty(Vector3 magnitude, int frameMod) : base(false) {
		this.magnitude = magnitude;
		this.frameMod = Math.Max(frameMod, 1);
	}

	internal override void prepare(object target, bool isFrom) {
		transform = (Transform)target;
		origin = transform.position;
	}

	internal override void apply(float eased, float time) {
		if (time >= 1f) {
			transform.position = origin;
		} else if (Time.frameCount % frameMod == 0) {
			var offset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * magnitude.x, UnityEngine.Random.Range(-1f, 1f) * magnitude.y, UnityEngine.Random.Range(-1f, 1f) * magnitude.z);
			transform.position = origin + offset * (1f - eased);
		}
	}
}
