/*
 * Feeds the list item data into the table view and gives every row the same height, 110 unless
 * changed in the Inspector; Init replaces the data and redraws.
 */
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;

namespace Scenes.EquipmentMenu.ProducableEquipmentsList {
	public class ProducableEquipmentsListScrollView : TableViewController<ProducableEquipmentsListItemVO> {

		[SerializeField]
		private float _cellHeightAtIndex = 110;

		public void Init(List<ProducableEquipmentsListItemVO> vos) {
			this.tableData = vos;
			this.UpdateContents();
		}

		protected override float CellHeightAtIndex(int index) {
			return _cellHeightAtIndex;
		}
	}
}
