/*
 * Lets the player pick one of three unit sort orders and reports the choice through two callbacks
 * set by Initialize, while the static SortBy applies an order to a copy of a unit list. Tapping a
 * sort type sends its label and its number to the callbacks and then closes the window with its
 * animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class UnitSortWindow : WindowBase
	{
		public const int SORT_TYPE_DEFAULT = 0;
		public const string SORT_TYPE_DEFAULT_LABEL = "標準";

		public const int SORT_TYPE_LEVEL_DECENDING = 1;
		public const string SORT_TYPE_LEVEL_DECENDING_LABEL = "レベル:高";

		public const int SORT_TYPE_HP_DECENDING = 2;
		public const string SORT_TYPE_HP_DECENDING_LABEL = "HP:高";

		private Action<int> _sortTypeChangeCallBack;
		private Action<string> _buttonLabelChangeCallBack;

		public UnitSortWindow()
		{
		}

		/// <summary>
		/// Initialize the specified updateListCallBack and buttonLabelChangeCallBack.
		/// </summary>
		/// <param name="updateListCallBack">Update list call back.</param>
		/// <param name="buttonLabelChangeCallBack">Button label change call back.</param>
		public void Initialize(Action<int> updateListCallBack, Action<string> buttonLabelChangeCallBack)
		{
			_sortTypeChangeCallBack = updateListCallBack;
			_buttonLabelChangeCallBack = buttonLabelChangeCallBack;
		}

		/// <summary>
		/// Raises the click sort type event.
		/// </summary>
		/// <param name="sortType">Sort type.</param>
		public void OnClickSortType(int sortType)
		{
			// A sort type that matches none of the checks below gets no label chosen.
			string buttonLabel = string.Empty;
			if(sortType == SORT_TYPE_DEFAULT)
			{
				buttonLabel = SORT_TYPE_DEFAULT_LABEL;
			}	

			if(sortType == SORT_TYPE_LEVEL_DECENDING)
			{
				buttonLabel = SORT_TYPE_LEVEL_DECENDING_LABEL;
			}

			if(sortType == SORT_TYPE_HP_DECENDING)
			{
				buttonLabel = SORT_TYPE_HP_DECENDING_LABEL;
			}

			// Each callback is optional; the label is sent before the sort type.
			if (_buttonLabelChangeCallBack != null)
			{
				_buttonLabelChangeCallBack(buttonLabel);
			}

			if (_sortTypeChangeCallBack != null)
			{
				_sortTypeChangeCallBack(sortType);
			}

			AnimationClose();
		}
		
		/// <summary>
		/// Sorts the by.
		/// </summary>
		/// <returns>The by.</returns>
		/// <param name="sortType">Sort type.</param>
		/// <param name="unitVOs">Unit v os.</param>
		public static List<UnitVO> SortBy(int sortType, List<UnitVO> unitVOs)
		{
			// Works on a copy so the caller's list keeps its order; an unknown sortType returns
			// the copy unsorted.
			var sortedUnitVOs = new List<UnitVO>();
			sortedUnitVOs.AddRange(unitVOs);
			if(sortType == SORT_TYPE_DEFAULT)
			{
				// Ascending job_code; List.Sort is not stable, so units with equal job codes may
				// come out in any order.
				sortedUnitVOs.Sort(delegate(UnitVO vo1, UnitVO vo2) 
				{
					return (vo1.job_code - vo2.job_code);
				});
			}

			if(sortType == SORT_TYPE_LEVEL_DECENDING)
			{
				sortedUnitVOs.Sort(delegate(UnitVO vo1, UnitVO vo2) 
				{
					// Higher job_level first, ties broken by ascending job_code; e.g. levels 10
					// and 12 give 12 first, and two level-10 units with job codes 3 and 1 give
					// code 1 first.
					if(vo2.job_level - vo1.job_level == 0)
					{
						return (vo1.job_code - vo2.job_code);
					}
					return (vo2.job_level - vo1.job_level);
				});
			}

			if(sortType == SORT_TYPE_HP_DECENDING)
			{
				sortedUnitVOs.Sort(delegate(UnitVO vo1, UnitVO vo2) 
				{
					// Higher max_hp first with the same tie rule: for 500 against 300 the comparer
					// returns -200, so 500 comes first.
					if(vo1.max_hp - vo2.max_hp == 0)
					{
						return (vo1.job_code - vo2.job_code);
					}
					return (vo2.max_hp - vo1.max_hp);
				});
			}
			
			return sortedUnitVOs;
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		protected override void Dispose()
		{
			base.Dispose();
			// Destroys the window's own GameObject after base cleanup.
			Destroy(this.gameObject);
		}
	}
}
