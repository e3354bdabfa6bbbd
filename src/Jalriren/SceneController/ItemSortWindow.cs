/*
 * Offers three item sort orders, each named by one of the integer constants below, and sorts item
 * lists by them. A window instance is set up with Initialize. When a sort option is clicked, it
 * sends the matching label and then the sort type to the two stored callbacks, and then closes
 * itself. SortBy is static and needs no window, so list scenes call it directly whenever they
 * rebuild their lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.ItemMenu.ItemsList;
using Scenes.ItemMenu;

namespace Jalriren.SceneController {

    public class ItemSortWindow : WindowBase {

        /// <summary>
        /// Sort type ids are shared with the list scenes, which store one and pass it back into
        /// SortBy; each id pairs with the label constant that follows it.
        /// </summary>
        public static int SORT_TYPE_DEFAULT = 0;
        public static string SORT_TYPE_DEFAULT_LABEL = "標準";
        public static int SORT_TYPE_EXP_DECENDING = 1;
        public static string SORT_TYPE_EXP_DECENDING_LABEL = "経験値:高";
        public static int SORT_TYPE_SELL_PRICE_DECENDING = 2;
        public static string SORT_TYPE_SELL_PRICE_DECENDING_LABEL = "売却値:高";

        private Action<int> _sortTypeChangeCallBack;
        private Action<string> _buttonLabelChangeCallBack;

    	public void Initialize(Action<int> sortTypeChangeCallBack, Action<string> buttonLabelChangeCallBack) {
            _sortTypeChangeCallBack = sortTypeChangeCallBack;
            _buttonLabelChangeCallBack = buttonLabelChangeCallBack;
        }

        public void OnClickSortType(int sortType) {

            // An id outside the three constants leaves the label empty, but the sort type is still
            // forwarded unchanged.
            string tmpButtonLabel = string.Empty;

            if (sortType == SORT_TYPE_DEFAULT) {
                tmpButtonLabel = SORT_TYPE_DEFAULT_LABEL;
            } else if (sortType == SORT_TYPE_EXP_DECENDING) {
                tmpButtonLabel = SORT_TYPE_EXP_DECENDING_LABEL;
            } else if (sortType == SORT_TYPE_SELL_PRICE_DECENDING) {
                tmpButtonLabel = SORT_TYPE_SELL_PRICE_DECENDING_LABEL;
            }

            if (_buttonLabelChangeCallBack != null) {
                _buttonLabelChangeCallBack(tmpButtonLabel);
            }

            if (_sortTypeChangeCallBack != null) {
                _sortTypeChangeCallBack(sortType);
            }

            this.AnimationClose();
    	}

        public static List<ItemVO> SortBy(int sortType, List<ItemVO> itemVOs) {
    		// Sorting a copy leaves the caller's list order untouched; an unknown sort type
    		// returns the copy in input order.
    		var tmpItemVOs = new List<ItemVO>();
    		tmpItemVOs.AddRange(itemVOs);

            if (sortType == SORT_TYPE_DEFAULT) {
                tmpItemVOs.Sort((ItemVO vo1, ItemVO vo2) => vo1.so - vo2.so);
            } else if (sortType == SORT_TYPE_EXP_DECENDING) {
                // The comparers sort descending by subtracting in reverse: with exp_value 30 and
                // 50, vo2 - vo1 gives 20 > 0, so the 50 item comes first. List.Sort is not stable,
                // so items with equal keys may change their relative order.
                tmpItemVOs.Sort((ItemVO vo1, ItemVO vo2) => vo2.exp_value - vo1.exp_value);
            } else if (sortType == SORT_TYPE_SELL_PRICE_DECENDING) {
                tmpItemVOs.Sort((ItemVO vo1, ItemVO vo2) => vo2.sell_price - vo1.sell_price);
            }

            return tmpItemVOs;
        }

        protected override void Dispose() {
            base.Dispose();
            GameObject.Destroy(gameObject);
        }
    }
}
