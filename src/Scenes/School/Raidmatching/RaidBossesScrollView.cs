/*
 * Table view of PopBossesListItemVO rows with one fixed, inspector-set row height. Init replaces
 * the data and refreshes the displayed cells.
 */
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.School.Raidmatching
{
	public class RaidBossesScrollView : TableViewController<PopBossesListItemVO>
	{
		[SerializeField] private float _cellHeightAtIndex = 136.0f;

		public void Init(List<PopBossesListItemVO> vos)
		{
			tableData = vos;
			UpdateContents();
		}

		protected override float CellHeightAtIndex(int index)
		{
			return _cellHeightAtIndex;
		}
	}
}
