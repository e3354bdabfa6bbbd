/*
 * A modal window for buying several units of one equipment chosen from a list of shop items.
 * Initialize copies each item's EquipmentVO, sets the title from the first item's type, shows the
 * selected item and binds the count and total price to their labels. The arrows move
 * _selectedIndex and redraw through SetAfterEquipment, and the plus and minus buttons change the
 * count. Each change recomputes the total and whether the player can afford it. Buying asks for
 * confirmation, calls the shop proxy and reloads the inventory, then closes this window, opens a
 * completion window and runs the caller's callback.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.School.BuyEquipmentsInShop
{
	public class BuyEquipmentWindow : WindowBase
	{
		[SerializeField]
		public GameObject _buyEquipmentCompleteWindowPrefab;
		[SerializeField]
		public Texture2D _weaponIconTexture;
		[SerializeField]
		public Texture2D _shieldIconTexture;
		[SerializeField]
		public Texture2D _armorIconTexture;
		[SerializeField]
		public Texture2D _armIconTexture;
		[SerializeField]
		public Texture2D _lowerPartIconTexture;
		[SerializeField]
		public Texture2D _accessoryIconTexture;
		[SerializeField]
		private GameObject _afterEquipmentGO;
		[SerializeField]
		private GameObject _detailStatusesGO;
		[SerializeField]
		private GameObject _cannotBuyTextGO;
		[SerializeField]
		private Text _haveEquipmentNumText1;
		[SerializeField]
		private Text _haveEquipmentNumText2;
		[SerializeField]
		private ColorOutlinedTextButton _buyButton;
		[SerializeField]
		private ColorOutlinedTextButton _plusButton;
		[SerializeField]
		private ColorOutlinedTextButton _minusButton;
		private EquipmentIconTextures _equipmentIconTextures;
		[SerializeField]
		private GameObject _rightArrowGO;
		[SerializeField]
		private GameObject _leftArrowGO;
		[SerializeField]
		private Text _haveMoneyText;
		[SerializeField]
		private Text _currentSelectedNumText;
		[SerializeField]
		private Text _totalBuyPriceText;
		private int _selectedIndex;
		private Action _afterBuyEquipmentCallback;
		/// <summary>
		/// The count is bound to _currentSelectedNumText in Initialize, so setting Value updates
		/// the label; UpdatePlusAndMinusButton keeps it between 1 and 99.
		/// </summary>
		private ReactiveProperty<int> _currentSelectedNum = new ReactiveProperty<int>(0);
		/// <summary>
		/// Bound to _totalBuyPriceText and set only by UpdateTotalBuyPrice.
		/// </summary>
		private ReactiveProperty<int> _totalBuyPrice = new ReactiveProperty<int>(0);
		private List<EquipmentVO> _equipmentVOs = new List<EquipmentVO>();

		public void Initialize(List<ItemShopItemVO> itemShopItemVOs, int selectedIndex, Action afterBuyEquipmentCallback, EquipmentIconTextures equipmentIconTextures)
		{
			// Each item's equipment is appended in order, so selectedIndex refers to the same
			// position in _equipmentVOs as in the shop list.
			List<ItemShopItemVO>.Enumerator enumerator = itemShopItemVOs.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemShopItemVO current = enumerator.Current;
					this._equipmentVOs.Add(current.equipmentVO);
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			this._selectedIndex = selectedIndex;
			this._equipmentIconTextures = equipmentIconTextures;
			this._afterBuyEquipmentCallback = afterBuyEquipmentCallback;
			// Each lookup searches for TitleGroup at any depth and then takes the Icon or Title
			// child from it.
			RawImage component = base.transform.FindDeep("TitleGroup", true).FindDeep("Icon", false).GetComponent<RawImage>();
			Text component2 = base.transform.FindDeep("TitleGroup", true).FindDeep("Title", false).GetComponent<Text>();
			// The title follows only the first item's type, so the list must not be empty. Types 1
			// to 6 each get their own icon and text; any other type leaves the prefab's defaults.
			if (this._equipmentVOs[0].type == 1)
			{
				component.texture = this._weaponIconTexture;
				component2.text = "武器の購入";
			}
			else if (this._equipmentVOs[0].type == 2)
			{
				component.texture = this._shieldIconTexture;
				component2.text = "装備(頭)の購入";
			}
			else if (this._equipmentVOs[0].type == 3)
			{
				component.texture = this._armorIconTexture;
				component2.text = "装備(体)の購入";
			}
			else if (this._equipmentVOs[0].type == 4)
			{
				component.texture = this._armIconTexture;
				component2.text = "装備(手)の購入";
			}
			else if (this._equipmentVOs[0].type == 5)
			{
				component.texture = this._lowerPartIconTexture;
				component2.text = "装備(足)の購入";
			}
			else if (this._equipmentVOs[0].type == 6)
			{
				component.texture = this._accessoryIconTexture;
				component2.text = "装飾の購入";
			}
			// SetAfterEquipment computes the total while the count is still 0; the total is
			// computed again below once the count is set to 1.
			this.SetAfterEquipment();
			this._haveMoneyText.text = App.core.playerVO.money.ToString();
			// From here on, each label follows its reactive property.
			this._currentSelectedNum.SubscribeToText(this._currentSelectedNumText);
			this._totalBuyPrice.SubscribeToText(this._totalBuyPriceText);
			this._currentSelectedNum.Value = 1;
			this.UpdateTotalBuyPrice();
			this.UpdatePlusAndMinusButton();
		}

		private void SetAfterEquipment()
		{
			// An arrow shows only when a neighbour exists. With 3 items at index 2, the right
			// arrow hides and the left arrow shows.
			this._rightArrowGO.SetActive(this._selectedIndex < this._equipmentVOs.Count - 1);
			this._leftArrowGO.SetActive(this._selectedIndex > 0);
			this._afterEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(this._equipmentVOs[this._selectedIndex], this._equipmentIconTextures, null);
			// Both owned-count labels get the same inventory count for the selected equipment.
			this._haveEquipmentNumText2.text = (this._haveEquipmentNumText1.text = App.proxy.inventoryProxy.GetEquipmentNum(this._equipmentVOs[this._selectedIndex]).ToString());
			this.SetAbsoluteDetailStatuses();
			// The total is recomputed because each equipment has its own buy_price.
			this.UpdateTotalBuyPrice();
		}

		private void SetAbsoluteDetailStatuses()
		{
			DetailStatusesVO data = DetailStatusesVO.BuildDetailStatusesVOFromEquipmentVO(this._equipmentVOs[this._selectedIndex]);
			this._detailStatusesGO.GetComponent<DetailStatuses>().Initialize(data, null, 0);
		}

		public void OnClickRightArrow()
		{
			if (this._selectedIndex >= this._equipmentVOs.Count)
			{
				return;
			}
			this._selectedIndex++;
			this.SetAfterEquipment();
		}

		public void OnClickLeftArrow()
		{
			if (this._selectedIndex < 0)
			{
				return;
			}
			this._selectedIndex--;
			this.SetAfterEquipment();
		}

		public void OnClickBuyButton()
		{
			WindowManager.OpenWithModal(YesNoWindow.Build("確認", string.Concat(new object[]
			{
				this._equipmentVOs[this._selectedIndex].name,
				"を",
				this._currentSelectedNum.Value,
				"個購入しますか？"
			}), new Action(this.BuyEquipment), null, "はい", "いいえ", true), true);
		}

		private void BuyEquipment()
		{
			// After the purchase the inventory is reloaded first. Only when the reload finishes
			// does this window close, the completion window open and the callback run.
			App.proxy.shopProxy.Buy(this._equipmentVOs[this._selectedIndex].type, this._equipmentVOs[this._selectedIndex].code, this._currentSelectedNum.Value, 103, delegate(List<EquipmentVO> equipmentVOs)
			{
				App.proxy.inventoryProxy.LoadAllEquipments(delegate
				{
					this.AnimationClose();
					BuyEquipmentCompleteWindow component = UnityEngine.Object.Instantiate<GameObject>(this._buyEquipmentCompleteWindowPrefab).GetComponent<BuyEquipmentCompleteWindow>();
					component.Initialize(this._equipmentVOs[this._selectedIndex], this._currentSelectedNum.Value, this._equipmentIconTextures);
					WindowManager.OpenWithModal(component, true);
					if (this._afterBuyEquipmentCallback != null)
					{
						this._afterBuyEquipmentCallback();
					}
				}, null);
			});
		}

		public void OnClickPlusButton()
		{
			// There is no range check here; the interactable states set by
			// UpdatePlusAndMinusButton limit which clicks can happen.
			this._currentSelectedNum.Value++;
			this.UpdateTotalBuyPrice();
			this.UpdatePlusAndMinusButton();
		}

		public void OnClickMinusButton()
		{
			this._currentSelectedNum.Value--;
			this.UpdateTotalBuyPrice();
			this.UpdatePlusAndMinusButton();
		}

		public void UpdateTotalBuyPrice()
		{
			// For example, 3 units at a buy_price of 1200 give 3600. With 3000 money, CannotBuy is
			// true, so the warning shows and Buy is disabled.
			this._totalBuyPrice.Value = this._currentSelectedNum.Value * this._equipmentVOs[this._selectedIndex].buy_price;
			this._cannotBuyTextGO.SetActive(this.CannotBuy());
			this._buyButton.interactable = !this.CannotBuy();
		}

		public void UpdatePlusAndMinusButton()
		{
			// At 99 only minus is enabled, and at 1 only plus is enabled.
			this._plusButton.interactable = (99 > this._currentSelectedNum.Value);
			this._minusButton.interactable = (1 < this._currentSelectedNum.Value);
		}

		public void OnClickCancelButton()
		{
			this.AnimationClose();
		}

		private bool CannotBuy()
		{
			// Reads the player's money at each check rather than keeping a copy.
			return this._totalBuyPrice.Value > App.core.playerVO.money;
		}

		protected override void Dispose()
		{
			// Besides the base cleanup, the callback is dropped and the window's GameObject is
			// destroyed.
			base.Dispose();
			this._afterBuyEquipmentCallback = null;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
