/*
 * Feeds the training item list into the table and redraws it, with every row a fixed 110 units
 * high.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using Jalriren.VO;
using Jalriren.UI;

namespace Scenes.UnitMenu.TravelUnitsList
{
    public class TravelUnitsListScrollView : TableViewController<UnitsListItemVO>
    {
		public void Init(List<UnitsListItemVO> vos)
		{
			tableData = vos;
			this.UpdateContents();
		}

		protected override float CellHeightAtIndex(int index)
		{
			return 110.0f;
        }
    }
}
