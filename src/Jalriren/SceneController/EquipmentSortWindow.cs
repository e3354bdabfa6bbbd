/*
 * Lets the player pick one of three equipment sort orders, and sorts equipment lists by that
 * order. OnClickSortType maps the chosen code to a button label and passes the label, then the
 * code, to the two callbacks stored by Initialize. It then closes the window. The static SortBy
 * and SortByInShop apply the same three orders to plain equipment and to shop entries (through
 * their equipmentVO), and always return a new list.
 */
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class EquipmentSortWindow : WindowBase {
		/// <summary>
		/// Has no initializer, so the default order code is 0.
		/// </summary>
		public static int SORT_TYPE_DEFAULT;
		public static string SORT_TYPE_DEFAULT_LABEL = "標準";

		public static int SORT_TYPE_ATTR1_DECENDING = 1;
		public static string SORT_TYPE_ATTR1_DECENDING_LABEL = "打撃:高";

		public static int SORT_TYPE_ATTR2_DECENDING = 2;
		public static string SORT_TYPE_ATTR2_DECENDING_LABEL = "斬撃:高";

		private System.Action <int> _sortTypeChangeCallBack;
		private System.Action <string> _buttonLabelChangeCallBack;

		public EquipmentSortWindow() {}

		public void Initialize(System.Action<int> sortTypeChangeCallBack, System.Action<string> buttonLabelChangeCallBack) {
			_sortTypeChangeCallBack = sortTypeChangeCallBack;
			_buttonLabelChangeCallBack = buttonLabelChangeCallBack;
		}

		public void OnClickSortType(int sortType) {
			string buttonLabel = string.Empty;

			// A code matching none of the three branches leaves the label as string.Empty, and
			// that is still passed to the label callback.
			if (sortType == SORT_TYPE_DEFAULT) {
				buttonLabel = SORT_TYPE_DEFAULT_LABEL;

			} else if (sortType == SORT_TYPE_ATTR1_DECENDING) {
				buttonLabel = SORT_TYPE_ATTR1_DECENDING_LABEL;

			} else if (sortType == SORT_TYPE_ATTR2_DECENDING) {
				buttonLabel = SORT_TYPE_ATTR2_DECENDING_LABEL;

			}

			if (_buttonLabelChangeCallBack != null) {
				_buttonLabelChangeCallBack(buttonLabel);
			}

			if (_sortTypeChangeCallBack != null) {
				_sortTypeChangeCallBack(sortType);
			}

			// Both callbacks are called before AnimationClose, label first.
			this.AnimationClose();
		}

		public static List<EquipmentVO> SortBy(int sortType, List<EquipmentVO> equipmentVOs) {
			List<EquipmentVO> equipmentVOsTmp = new List<EquipmentVO>();
			// Copying the input means sorting never reorders the caller's list; an unknown
			// sortType returns this copy in input order.
			equipmentVOsTmp.AddRange(equipmentVOs);

			if (sortType == EquipmentSortWindow.SORT_TYPE_DEFAULT) {
				equipmentVOsTmp.Sort((vo1, vo2) => vo1.sort_order - vo2.sort_order);

			} else if (sortType == SORT_TYPE_ATTR1_DECENDING) {
				// The comparer is vo2 minus vo1, which gives descending order: values 5, 9, 7 come
				// out as 9, 7, 5. List.Sort is not stable, so equal values may come out in any
				// order.
				equipmentVOsTmp.Sort((vo1, vo2) => vo2.offense_attr1 - vo1.offense_attr1);

			} else if (sortType == SORT_TYPE_ATTR2_DECENDING) {
				equipmentVOsTmp.Sort((vo1, vo2) => vo2.offense_attr2 - vo1.offense_attr2);

			}

			return equipmentVOsTmp;
		}

		public static List<ItemShopItemVO> SortByInShop(int sortType, List<ItemShopItemVO> itemShopItemVOs) {
			List<ItemShopItemVO> ItemShopItemVOsTmp = new List<ItemShopItemVO>();
			ItemShopItemVOsTmp.AddRange(itemShopItemVOs);

			if (sortType == EquipmentSortWindow.SORT_TYPE_DEFAULT) {
				ItemShopItemVOsTmp.Sort((vo1, vo2) => vo1.equipmentVO.sort_order - vo2.equipmentVO.sort_order);

			} else if (sortType == SORT_TYPE_ATTR1_DECENDING) {
				ItemShopItemVOsTmp.Sort((vo1, vo2) => vo2.equipmentVO.offense_attr1 - vo1.equipmentVO.offense_attr1);

			} else if (sortType == SORT_TYPE_ATTR2_DECENDING) {
				ItemShopItemVOsTmp.Sort((vo1, vo2) => vo2.equipmentVO.offense_attr2 - vo1.equipmentVO.offense_attr2);

			}

			return ItemShopItemVOsTmp;
		}

		protected override void Dispose() {
			base.Dispose();

			GameObject.Destroy(this.gameObject);
		}
	}
}
