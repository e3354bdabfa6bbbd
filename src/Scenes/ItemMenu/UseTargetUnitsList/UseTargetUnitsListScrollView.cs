/*
 * Table view listing the units an item can target. Init replaces the table data and refreshes the
 * contents, and every row has a fixed height of 115.
 */
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.UnitMenu.UseTargetUnitsList;

namespace Scenes.ItemMenu.UseTargetUnitsList
{
    public class UseTargetUnitsListScrollView : TableViewController<UseTargetUnitsListItemVO>
    {
        public void Init(List<UseTargetUnitsListItemVO> vos)
        {
            tableData = vos;
            UpdateContents();
        }

        override protected float CellHeightAtIndex(int index)
        {
            return 115;
        }
    }
}
