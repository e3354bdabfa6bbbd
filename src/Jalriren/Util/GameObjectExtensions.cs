using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lookups by name in a GameObject's tree and small casts used all over the UI code.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Finds a direct child with the given name (inactive ones too, as Transform.Find does), else
	/// self or the first descendant in depth-first order, inactive ones only with includeInactive.
	/// When no existing object holds the name, Transform.Find on self is tried last. Returns null
	/// when nothing is found; isErrorCheck logs that as an error, otherwise a warning is logged
	/// unless hideLog is set.
	/// </summary>
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false, bool isErrorCheck = false, bool hideLog = false)
	{
		foreach (Transform child in self.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		foreach (Transform descendant in self.GetComponentsInChildren<Transform>(includeInactive))
		{
			if (descendant.name == name)
			{
				return descendant.gameObject;
			}
		}

		Transform found = self.transform.Find(name);
		if (found != null)
		{
			return found.gameObject;
		}

		if (isErrorCheck)
		{
			if (!hideLog) Debug.LogError("FindDeep: " + name + " not found in " + self.name);
		}
		else if (!hideLog)
		{
			Debug.LogWarning("FindDeep: " + name + " not found in " + self.name);
		}
		return null;
	}

	public static GameObject FindDeep(this Component self, string name, bool includeInactive = false, bool isErrorCheck = false, bool hideLog = false)
	{
		return self.gameObject.FindDeep(name, includeInactive, isErrorCheck, hideLog);
	}

	/// <summary>
	/// The T component of the object FindDeep finds, or null when there is no such object.
	/// </summary>
	public static T FindDeep<T>(this GameObject self, string name, bool includeInactive = false) where T : Component
	{
		GameObject go = self.FindDeep(name, includeInactive);
		return go == null ? null : go.GetComponent<T>();
	}

	public static T FindDeep<T>(this Component self, string name, bool includeInactive = false) where T : Component
	{
		return self.gameObject.FindDeep<T>(name, includeInactive);
	}

	public static RectTransform GetRectTransform(this GameObject self)
	{
		return self.transform as RectTransform;
	}

	public static RectTransform GetRectTransform(this Component self)
	{
		return self.transform as RectTransform;
	}

	public static T As<T>(this Component self) where T : Component
	{
		return self as T;
	}

	/// <summary>
	/// Hands an event on to the nearest ancestor that handles T: the action runs for every T
	/// handler on that ancestor, and objects further up are not reached.
	/// </summary>
	public static void DoParentEventSystemHandler<T>(this Transform self, Action<T> action) where T : IEventSystemHandler
	{
		for (Transform parent = self.parent; parent != null; parent = parent.parent)
		{
			T[] handlers = parent.GetComponents<T>();
			if (handlers.Length == 0)
			{
				continue;
			}
			foreach (T handler in handlers)
			{
				action(handler);
			}
			return;
		}
	}
}
