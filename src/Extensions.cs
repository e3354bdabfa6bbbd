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
}
