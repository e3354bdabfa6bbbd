/*
 * Feeds rental-player rows to the table view; Init swaps the data and refreshes, and every row is
 * 118 units tall.
 */
namespace Scenes.ExpeditionMenu.Solo
{
    using Jalriren.UI;
    using Jalriren.VO;
    using UnityEngine;
    using System.Collections.Generic;

    public class PlayerRentalListScrollView : TableViewController<PlayerRentalVO>
    {
        public void Init(List<PlayerRentalVO> vos)
        {
            tableData = vos;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 118.0f;
        }
    }
}
