using System;
using System.Collections.Generic;

internal static class Extensions
{
	/// <summary>
	/// Runs the action on each element in order, forcing evaluation.
	/// </summary>
	public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
	{
		foreach (var i in ie)
		{
			action(i);
		}
	}

	/// <summary>
	/// One element picked at random (UnityEngine.Random); default when there is none.
	/// </summary>
	public static T RandomAt<T>(this IEnumerable<T> ie)
	{
		var list = new List<T>(ie);
		return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
	}
}
