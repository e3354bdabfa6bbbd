/*
 * Scroll table of enchant item entries. Init replaces the table data and redraws it, and every row
 * uses the same serialized height, 70 by default.
 */
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;
using Jalriren.UI;
using Jalriren.VO;
using LitJson;
using UnityEngine.UI;

namespace Scenes.EquipmentMenu.EnchantItemsList
{
	public class EnchantItemsListScrollView : TableViewController<EnchantItemsListItemVO>
	{
		[SerializeField]
		private float _cellHeightAtIndex = 70;

		public void Init(List<EnchantItemsListItemVO> vos)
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
