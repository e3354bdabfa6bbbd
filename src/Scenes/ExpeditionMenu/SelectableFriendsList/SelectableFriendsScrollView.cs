/*
 * Feeds selectable friend rows to the table view; every row has the same height, set in the
 * inspector.
 */
namespace Scenes.ExpeditionMenu.SelectableFriendsList
{
    using Jalriren.UI;
    using Jalriren.VO;
    using UnityEngine;
    using System.Collections.Generic;

    public class SelectableFriendsScrollView : TableViewController<SelectableFriendsListItemVO>
    {
        [SerializeField]
        private float _cellHeightAtIndex = 118.0f;

        public void Init(List<SelectableFriendsListItemVO> vos)
        {
            // Replaces the data first, then refreshes through UpdateContents.
            tableData = vos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
