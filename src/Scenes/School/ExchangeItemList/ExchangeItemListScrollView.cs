/*
 * A table view of exchange offers in which every row uses the same serialized height; Init
 * replaces the data and redraws the rows.
 */
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.ExchangeItemList
{
	public class ExchangeItemListScrollView : TableViewController<ExchangeItemVO>
	{
		[SerializeField]
		private float _cellHeightAtIndex = 108f;

		public void Init(List<ExchangeItemVO> vos)
		{
			this.tableData = vos;
			this.UpdateContents();
		}

		protected override float CellHeightAtIndex(int index)
		{
			return this._cellHeightAtIndex;
		}
	}
}
