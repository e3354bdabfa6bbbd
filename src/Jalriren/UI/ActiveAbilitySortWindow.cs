/*
 * A popup that lets the player choose one of three orderings for active abilities, plus a static
 * helper that applies a chosen ordering to a list. Build clones the prefab held by
 * ActiveAbilityChangeSceneController and stores the caller's callback. A click maps the chosen
 * type number to its display label, passes both to the callback and then closes the window with
 * its animation. SortBy can be called without any window, for example with the type number the
 * callback received.
 */
using System;
using UnityEngine;
using Jalriren.SceneController;
using Jalriren.VO;
using System.Collections.Generic;

namespace Jalriren.UI {
    public class ActiveAbilitySortWindow : WindowBase {

        public static int SORT_TYPE_DEFAULT = 0;
        public static string SORT_TYPE_DEFAULT_LABEL = "標準";
        public static int SORT_TYPE_LEVEL_DECENDING = 1;
        public static string SORT_TYPE_LEVEL_DECENDING_LABEL = "レベル高";
        public static int SORT_TYPE_LEVEL_ASCENDING = 2;
        public static string SORT_TYPE_LEVEL_ASCENDING_LABEL = "レベル低";

        private Action<int, string> _callback;

        /// <summary>
        /// The only path that sets _callback, so a window reaches OnClickSortType safely only when
        /// it was created here.
        /// </summary>
        public static ActiveAbilitySortWindow Build(Action<int, string> callback)
        {
            var menu = ((GameObject)UnityEngine.Object.Instantiate(ActiveAbilityChangeSceneController.activeAbilitySortWindowPrefab))
                .GetComponent<ActiveAbilitySortWindow>();

            menu.Initialize(callback);
            return menu;
        }

        private void Initialize(Action<int, string> callback)
        {
            _callback = callback;
        }

        public void OnClickSortType(int type)
        {
            // A type outside the three constants keeps an empty label, yet the callback still runs
            // and the window still closes.
            var typeText = string.Empty;
            if(type == SORT_TYPE_DEFAULT)
            {
                typeText = SORT_TYPE_DEFAULT_LABEL;
            }
            else if (type == SORT_TYPE_LEVEL_ASCENDING)
            {
                typeText = SORT_TYPE_LEVEL_ASCENDING_LABEL;
            }
            else if(type == SORT_TYPE_LEVEL_DECENDING)
            {
                typeText = SORT_TYPE_LEVEL_DECENDING_LABEL;
            }
            _callback(type, typeText);
            this.AnimationClose();
        }

        public static List<ActiveAbilityVO> SortBy(int sortType, List<ActiveAbilityVO> activeAbilityVOs)
        {
            // Sorting a copy leaves the caller's list untouched; an unknown sortType returns the
            // copy in its original order.
            var result = new List<ActiveAbilityVO>();
            result.AddRange(activeAbilityVOs);
            if (sortType == SORT_TYPE_DEFAULT)
            {
                // A subtraction comparator: ids 3 and 7 give -4, so 3 comes first. List.Sort is
                // unstable, so equal keys may swap places.
                result.Sort((vo1, vo2) => (vo1.id - vo2.id));
            }
            else if (sortType == SORT_TYPE_LEVEL_ASCENDING)
            {
                result.Sort((vo1, vo2) => (vo1.level - vo2.level));
            }
            else if (sortType == SORT_TYPE_LEVEL_DECENDING)
            {
                // Operands are swapped for descending order: levels 5 and 2 give 2 - 5 = -3, so
                // level 5 comes first.
                result.Sort((vo1, vo2) => (vo2.level - vo1.level));
            }
            return result;
        } // SortBy

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(this.gameObject);
        }
    } // ActiveAbilitySortWindow
} // UI
