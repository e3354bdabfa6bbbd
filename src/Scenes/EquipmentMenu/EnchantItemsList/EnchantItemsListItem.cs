/*
 * A row in the enchant item list. SetData shows the item and wires tap and long tap to the owner's
 * callbacks. The selection cursor turns on when the row is tapped, and OnClickOtherListItem turns
 * it off.
 */
using Jalriren.UI.ListItem;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Jalriren.UI;

namespace Scenes.EquipmentMenu.EnchantItemsList
{
	/// <summary>
	/// 各リスト要素に関するクラス
	/// </summary>

	[RequireComponent(typeof(ItemInfoGameObject))]
	[RequireComponent(typeof(LongTap))]
	[RequireComponent(typeof(Button))]
	public class EnchantItemsListItem : ListItemBase
	{
		private EnchantVO _enchantVO;
		public EnchantVO enchantVO { get { return _enchantVO; } }

		[SerializeField]
		protected Button _button;


		[SerializeField]
		protected LongTap _longTap;

		[SerializeField]
		private GameObject _selectedCursorGO;

		public void SetData(
			EnchantVO enchantVO,
			Action<EnchantVO> onClick,
			Action<EnchantVO> onLongTap)
		{
			_enchantVO = enchantVO;

			var itemInfo = transform.GetComponent<ItemInfoGameObject>();
			itemInfo.SetData(_enchantVO.itemVO);

			// Old listeners are removed so a reused row fires only its current callback. The
			// cursor shows only when an onClick is given, and before it runs.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(() =>
			{
				if (onClick != null)
				{
					_selectedCursorGO.SetActive(true);
					onClick(_enchantVO);
				}
			});

			_longTap.onLongTap = () =>
			{
				if (onLongTap != null)
				{
					onLongTap(_enchantVO);
				}
			};
		}

		public void OnClickOtherListItem()
		{
			_selectedCursorGO.SetActive(false);
		}
	}
}
