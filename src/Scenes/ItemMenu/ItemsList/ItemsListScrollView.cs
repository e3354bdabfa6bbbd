/*
 * Scroll view for one item tab. Init replaces its data with the given rows and redraws them. Every
 * row has the same height, 95 by default, which can be changed in the inspector.
 */
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ItemMenu.ItemsList
{
    public class ItemsListScrollView : TableViewController<ItemsListItemVO>
    {
        [SerializeField]
        private float _cellHeightAtIndex = 95;
        
        public void Init(List<ItemsListItemVO> vos)
        {
            // The list is stored as given, not copied.
            tableData = vos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
