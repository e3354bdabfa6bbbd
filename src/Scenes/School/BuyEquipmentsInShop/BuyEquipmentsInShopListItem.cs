/*
 * One row of the shop's buy list. SetData stores the shop item and its equipment, fills the shared
 * equipment info component, and writes the price and the owned count. A click reports the
 * equipment and its typeListIndex through onClick. RequireComponent guarantees the Button and
 * EquipmentInfoGameObject that Awake and SetData fetch.
 */
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.Util;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI.ListItem;

namespace Scenes.School.BuyEquipmentsInShop
{

	[RequireComponent ( typeof ( EquipmentInfoGameObject ) )]
	[RequireComponent ( typeof ( Button ) )]
	public class BuyEquipmentsInShopListItem : ListItemBase
	{
		private EquipmentVO _equipmentVO;
		private int _typeListIndex;
		private EquipmentIconTextures _equipmentIconTextures;
		public System.Action<EquipmentVO, int> onClick;

		public EquipmentVO equipmentVO { get { return _equipmentVO; } }
		public int typeListIndex { get { return _typeListIndex; } }
		public EquipmentIconTextures equipmentIconTextures { get { return _equipmentIconTextures; } }


		// 本年度のショップで購入できる装備品情報
		private ItemShopItemVO _itemShopItemVO;

		[SerializeField]
		private Text _haveNumValue;


		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnButtonClick);
		}

		/// <summary>
		/// itemShopItemVO is dereferenced on the first line, so it must not be null.
		/// equipmentIconTextures may stay null and is passed through as given.
		/// </summary>
		public void SetData(ItemShopItemVO itemShopItemVO, int typeListIndex,  EquipmentIconTextures equipmentIconTextures = null)
		{
			_equipmentVO = itemShopItemVO.equipmentVO;
			_itemShopItemVO = itemShopItemVO;
			_typeListIndex = typeListIndex;
			_equipmentIconTextures = equipmentIconTextures;

			transform.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVO, equipmentIconTextures);

			// The price label is found by name anywhere under this row. If it is missing, the
			// price is skipped without error.
			GameObject priceGameObject = transform.FindDeep ("BuyPriceValue");
			if ( priceGameObject != null )
			{
				priceGameObject.GetComponent<Text>().text = _itemShopItemVO == null ? "ー" : Utils.ConvertIntegerToCommaString(_itemShopItemVO.money_price);
			}

			// The owned count is read from the inventory once, at SetData time. It is not
			// refreshed unless SetData runs again.
			_haveNumValue.text = App.proxy.inventoryProxy.GetEquipmentNum(_equipmentVO).ToString();
		}

		public void OnButtonClick()
		{
			// Clicks are ignored when nothing has subscribed to onClick.
			if ( onClick != null )
				onClick(equipmentVO, _typeListIndex);
		}
	}
}
