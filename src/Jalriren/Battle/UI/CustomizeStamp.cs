/*
 * Keeps three public lists of eight integer codes each on one shared instance derived from
 * SavableSingleton, with these values as defaults.
 */
using Jalriren.Core;
using System.Collections.Generic;

namespace Jalriren.Battle.UI
{
	public class CustomizeStamp : SavableSingleton<CustomizeStamp>
	{
		public List<int> stampList1 = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7 };
		public List<int> stampList2 = new List<int>() { 8, 9, 10, 11, 12, 13, 14, 15 };
		public List<int> stampList3 = new List<int>() { 16, 17, 18, 19, 23, 24, 25, 26 };
	}
}
