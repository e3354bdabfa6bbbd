/*
 * Scrollable list of exchange rows; Init stores the data and rebuilds the cells.
 */
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.School.Quest
{
    public class EventExchangeScrollView : TableViewController<EventExchangeListItemVO>
    {
        [SerializeField]
        private float _cellHeightAtIndex = 134.0f;

        // Entry point for Initialize.
        public void Init(List<EventExchangeListItemVO> vos)
        {
            tableData = vos;
            UpdateContents();
        }

        /// <summary>
        /// Every row uses the same serialized height, 134 by default, whatever the index.
        /// </summary>
        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
