/*
 * One selectable row in the slot item list. A click shows its cursor and reports its index and
 * slot item to the owner, which hides the cursors of the other rows.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.UI;
using System;
using UnityEngine.UI;

namespace Scenes.EquipmentMenu.OpenEnchantSlot
{
	public class OpenSlotListItem : MonoBehaviour
	{
		private EnchantSlotVO _enchantSlotVO;
		private bool _isSelected;

		[SerializeField]
		private ItemInfoGameObject _itemInfo;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private GameObject _selectedCursorGO;

		public void SetData(EnchantSlotVO enchantSlotVO, int index, Action<int, EnchantSlotVO> onClickCallBack)
		{
			_enchantSlotVO = enchantSlotVO;
			_itemInfo.SetData(_enchantSlotVO.itemVO);
			_button.onClick.AddListener(()=>
				{
					// The cursor is shown before the owner is told, and index is the value that
					// was given to SetData.
					OnClickButton();
					onClickCallBack(index, _enchantSlotVO);
				});
		}

		private void OnClickButton()
		{
			_selectedCursorGO.SetActive(true);
		}

		public void OnclickOtherListButton()
		{
			_selectedCursorGO.SetActive(false);
		}
	}
}
