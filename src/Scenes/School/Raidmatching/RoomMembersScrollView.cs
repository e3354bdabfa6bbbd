/*
 * Passes the room member items to the table view, which gives every row the same height: 136 by
 * default, and adjustable in the inspector.
 */
using System.Collections.Generic;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.UI;
using Jalriren.VO;

using UnityEngine;

namespace Scenes.School.Raidmatching
{
    public class RoomMembersScrollView : TableViewController<RoomMembersListItemVO>
    {
        [SerializeField]
        private float _cellHeightAtIndex = 136f;

        public void Init(List<RoomMembersListItemVO> vos)
        {
            tableData = vos;
            UpdateContents();
        }

        override protected float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
