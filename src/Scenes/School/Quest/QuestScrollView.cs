/*
 * A quest scroll view that gives every row the same height, set in the inspector, and redraws
 * whenever new items are set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.School.Quest
{
    public class QuestScrollView : TableViewController<QuestsListItemVO>
    {
        [SerializeField]
        float _cellHeightAtIndex = 108f;

        // 表示データを設定して更新する
        public void Init(List<QuestsListItemVO> vos)
        {
            // Init replaces the items and redraws at once.
            tableData = vos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
