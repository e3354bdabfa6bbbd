/*
 * Detail view of one equipment picked from a list, with a button that closes it and moves to the
 * enchant selection scene.
 */
using UnityEngine;
using Jalriren.VO;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
	public class EnchantTargetDetailWindow : EquipmentDetailWindowBase
	{
		protected int _selectedIndex;

		public void Initialize(List<EquipmentsListItemVO> equipmentListItemVOs, int selectedIndex)
		{
			// selectedIndex must lie inside the list, or the List indexer throws
			// ArgumentOutOfRangeException.
			SetData(equipmentListItemVOs[selectedIndex].equipmentVO, 
			        equipmentListItemVOs[selectedIndex].equipmentIconTexture, 
			        equipmentListItemVOs[selectedIndex].equippingUnitTexture);
			_selectedIndex = selectedIndex;
		}

		public void OnClickEnchantButton()
		{
			AnimationClose();
			EnchantSelectSceneController.Load(_equipmentVO);
		}
	}
}
