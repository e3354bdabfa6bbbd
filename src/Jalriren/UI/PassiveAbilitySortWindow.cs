/*
 * A popup that lets the player choose one of three orderings for passive abilities, and a static
 * helper that applies an ordering to a list. Build clones the prefab held by
 * PassiveAbilityChangeSceneController and stores the caller's callback. A click turns the type
 * number into its label, hands both to the callback and closes the window with its animation. The
 * type numbers match those in ActiveAbilitySortWindow, but each class keeps its own copies of
 * them.
 */
using System;
using UnityEngine;
using Jalriren.SceneController;
using Jalriren.VO;
using System.Collections.Generic;

namespace Jalriren.UI {
    public class PassiveAbilitySortWindow : WindowBase {

        public static int SORT_TYPE_DEFAULT = 0;
        public static string SORT_TYPE_DEFAULT_LABEL = "標準";
        public static int SORT_TYPE_LEVEL_DECENDING = 1;
        public static string SORT_TYPE_LEVEL_DECENDING_LABEL = "レベル高";
        public static int SORT_TYPE_LEVEL_ASCENDING = 2;
        public static string SORT_TYPE_LEVEL_ASCENDING_LABEL = "レベル低";

        private Action<int, string> _callback;

        /// <summary>
        /// _callback is set only here, so OnClickSortType relies on the window having been made by
        /// Build.
        /// </summary>
        public static PassiveAbilitySortWindow Build(Action<int, string> callback)
        {
            var menu = ((GameObject)UnityEngine.Object.Instantiate(PassiveAbilityChangeSceneController.passiveAbilitySortWindowPrefab))
                .GetComponent<PassiveAbilitySortWindow>();

            menu.Initialize(callback);
            return menu;
        }

        private void Initialize(Action<int, string> callback)
        {
            _callback = callback;
        }

        public void OnClickSortType(int type)
        {
            // If the type matches none of the constants, the label stays empty, but the callback
            // and the close still run.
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

        public static List<PassiveAbilityVO> SortBy(int sortType, List<PassiveAbilityVO> passiveAbilityVOs)
        {
            // Results go into a new list so the input order is kept; with an unrecognised sortType
            // the copy keeps its input order.
            var result = new List<PassiveAbilityVO>();
            result.AddRange(passiveAbilityVOs);
            if (sortType == SORT_TYPE_DEFAULT)
            {
                // Negative, zero or positive differences drive List.Sort, which is unstable, so
                // abilities with equal keys can end up in either order.
                result.Sort((vo1, vo2) => (vo1.id - vo2.id));
            }
            else if (sortType == SORT_TYPE_LEVEL_ASCENDING)
            {
                result.Sort((vo1, vo2) => (vo1.level - vo2.level));
            }
            else if (sortType == SORT_TYPE_LEVEL_DECENDING)
            {
                // Reversed operands give descending order: levels 1 and 4 yield 4 - 1 = 3, so
                // level 4 sorts ahead of level 1.
                result.Sort((vo1, vo2) => (vo2.level - vo1.level));
            }
            return result;
        } // SortBy

        protected override void Dispose()
        {
            base.Dispose();
            // After the base cleanup the whole window object is destroyed, not just this
            // component.
            UnityEngine.Object.Destroy(this.gameObject);
        }
    } // PassiveAbilitySortWindow
} // UI
