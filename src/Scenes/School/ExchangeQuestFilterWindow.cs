/*
 * Provides the filter dialog for exchange quests and the static helper that applies a filter type
 * to the rows. Build instantiates the prefab, takes its ExchangeQuestFilterWindow component and
 * stores the callback through Init. OnClickSortType turns an int into a FilterType and its label,
 * calls the callback and closes the window. Dispose destroys the window's GameObject.
 */
using Jalriren.SceneController;
using System;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.School
{
    public class ExchangeQuestFilterWindow : WindowBase
    {
        public enum FilterType
        {
            DEFAULT,
            CUT,
            PIERCE,
            CRUSH,
            SHOOT,
            MAGIC,
            HEAL,
            ALL_PURPUSE
        }

        /// <summary>
        /// Indexed by the FilterType value, so the entries must stay in the same order as the enum.
        /// OnClickSortType and the filter button both look labels up this way.
        /// </summary>
        public static readonly string[] filterTypeLabel = {
            "霊珠:全て", "霊珠:刀", "霊珠:槍", "霊珠:斧", "霊珠:弓", "霊珠:術", "霊珠:癒", "霊寿:万能",
        };

        /// <summary>
        /// Set by Init, which Build always calls before returning the window.
        /// </summary>
        private Action<FilterType, string> _callback;

        public static ExchangeQuestFilterWindow Build(GameObject prefab, Action<FilterType, string> onClicked)
        {
            var go = Instantiate<GameObject>(prefab);
            var c = go.GetComponent<ExchangeQuestFilterWindow>();
            c.Init(onClicked);
            return c;
        }

        public void Init(Action<FilterType, string> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// type serves as both the array index and the enum value. Any value outside 0 to 7 throws
        /// from the array lookup before the callback runs.
        /// </summary>
        public void OnClickSortType(int type)
        {
            var label = filterTypeLabel[type];
            _callback(((FilterType)type), label);
            AnimationClose();
        }

        public static List<QuestsListItemVO> FilterBy(FilterType filterType, List<QuestsListItemVO> vos)
        {
            switch (filterType)
            {
                case FilterType.DEFAULT:
                default:
                    return vos;
            }
        }

        protected override void Dispose()
        {
            // Base cleanup runs first. The window's object is then destroyed, since Build created
            // it as a new instance of the prefab.
            base.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
