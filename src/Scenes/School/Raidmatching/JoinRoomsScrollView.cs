/*
 * Feeds the rows into the table view and redraws them. Every row has the same height, which
 * defaults to 136 and can be set in the inspector.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.School.Raidmatching
{
	public class JoinRoomsScrollView : TableViewController<JoinRoomsListItemVO>
	{
		[SerializeField] private float _cellHeightAtIndex = 136;

		public void Init(List<JoinRoomsListItemVO> vos)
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
