// Stand-in for Unity's UniLinq (its own LINQ to objects): the members the game calls, forwarded to
// System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq {
	public static class Enumerable {
		public static bool Contains<T>(this IEnumerable<T> source, T value) { return L.Contains(source, value); }
		public static int Count<T>(this IEnumerable<T> source) { return L.Count(source); }
		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Count(source, predicate); }
		public static T First<T>(this IEnumerable<T> source) { return L.First(source); }
		public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.First(source, predicate); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source) { return L.FirstOrDefault(source); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static int Max(this IEnumerable<int> source) { return L.Max(source); }
		public static float Max<T>(this IEnumerable<T> source, Func<T, float> selector) { return L.Max(source, selector); }
		public static float Min<T>(this IEnumerable<T> source, Func<T, float> selector) { return L.Min(source, selector); }
		public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) { return L.OrderBy(source, keySelector); }
		public static IOrderedEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) { return L.OrderByDescending(source, keySelector); }
		public static IEnumerable<TR> Select<T, TR>(this IEnumerable<T> source, Func<T, TR> selector) { return L.Select(source, selector); }
		public static int Sum(this IEnumerable<int> source) { return L.Sum(source); }
		public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) { return L.Sum(source, selector); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
		public static List<T> ToList<T>(this IEnumerable<T> source) { return L.ToList(source); }
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Where(source, predicate); }
	}
}
