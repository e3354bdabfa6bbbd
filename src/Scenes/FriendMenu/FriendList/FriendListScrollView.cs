/*
 * Scroll view for the friend list. Init replaces the table data and redraws it, and every row is
 * 118 units tall.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.UI;
using System.Collections.Generic;

namespace Scenes.FriendMenu.FriendList
{
    public class FriendListScrollView : TableViewController<FriendVO>
    {

        public void Init(List<FriendVO> vos)
        {
            tableData = vos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 118f;
        }
    }
}
