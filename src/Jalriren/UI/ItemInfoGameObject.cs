/*
 * Fills an item detail view from an ItemVO. Awake looks up the named child objects once. SetData
 * writes the item's icon, name, count, type, description, limit, exp and sell price into whichever
 * of those children were found, using empty text or "0" when the item is null. SetSkillDescription
 * appends ability text to the description that SetData wrote, so it must be called after SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class ItemInfoGameObject : MonoBehaviour {

		private ItemVO _itemVO;
		public ItemVO itemVO {
			get {
				return _itemVO;
			}
		}

		private GameObject _itemIconGO;
		private GameObject _itemNameTextGO;
		private GameObject _itemNumValueGO;
		private GameObject _itemDescriptionTextGO;
		private GameObject _itemTypeGO;
		private GameObject _limitQuantityGO;
		private GameObject _expGO;
		private GameObject _sellPriceGO;
		private GameObject _itemNumGO;
		private GameObject _itemLimitNumGO;
		private GameObject _exclamationIconGO;

		/// <summary>
		/// A child that is not found leaves its field null, and SetData then skips that field.
		/// </summary>
		void Awake() {
			this._itemIconGO = this.transform.FindDeep("ItemIcon");
			this._itemNameTextGO = this.transform.FindDeep("ItemNameText");
			this._itemNumValueGO = this.transform.FindDeep("ItemNumValue");
			this._itemTypeGO = this.transform.FindDeep("ItemTypeText");
			this._itemDescriptionTextGO = this.transform.FindDeep("ItemDescriptionText");
			this._limitQuantityGO = this.transform.FindDeep("LimitQuantityValue", false);
			this._expGO = this.transform.FindDeep("ExpValue", false);
			this._sellPriceGO = this.transform.FindDeep("SellPriceValue", false);

			// The limit count and the exclamation icon are searched only under ItemNum. The
			// "ItemNumValue" found there can therefore be a different object from _itemNumValueGO.
			this._itemNumGO = this.transform.FindDeep("ItemNum");
			if(this._itemNumGO != null) {
				this._itemLimitNumGO = this._itemNumGO.transform.FindDeep("ItemNumValue");
				this._exclamationIconGO = this._itemNumGO.transform.FindDeep("ExclamationIcon");
			}
		}
		
		public void SetData(ItemVO itemVO) {
			_itemVO = itemVO;

			if(_itemIconGO != null) {
				_itemIconGO.GetComponent<ItemIcon>().SetItemIcon(_itemVO);
			}

			if(_itemNameTextGO != null) {
				_itemNameTextGO.GetComponent<Text>().text = _itemVO == null ? string.Empty : _itemVO.name;
			}

			// A count of 7 is shown as "x7".
			if(_itemNumValueGO != null) {
				_itemNumValueGO.GetComponent<Text>().text = _itemVO == null ? 0.ToString() : ("x" + _itemVO.num);
			}

			// When ItemNum exists, its exclamation icon and count children are used without null
			// checks, so they must exist too.
			if(this._itemNumGO != null) {
				this._exclamationIconGO.SetActive(false);
				// The warning is shown when the count has reached the limit and the item does not
				// opt out. For example, num 99 with limit_quantity 99 shows "99 / 99" in the
				// highlight color.
				if(_itemVO != null && _itemVO.num >= _itemVO.limit_quantity && !_itemVO.is_not_show_max_icon) {
					this._exclamationIconGO.SetActive(true);
					this._itemLimitNumGO.GetComponent<Text>().text = _itemVO == null ? "0 / " + _itemVO.limit_quantity : (_itemVO.num.ToString() + " / " + _itemVO.limit_quantity);
					this._itemLimitNumGO.GetComponent<Text>().color = Jalriren.Util.Utils.ConvertHexToColor(0xFFFC00FFu);
				} else {
					// Below the limit, only the color is reset; the limit text keeps whatever it
					// held before.
					this._itemLimitNumGO.GetComponent<Text>().color = Color.white;
				}
			}

			if (_itemTypeGO != null) {
				_itemTypeGO.GetComponent<Text> ().text = _itemVO == null ? string.Empty : _itemVO.item_type_label;
			}

			if(_itemDescriptionTextGO != null) {
				_itemDescriptionTextGO.GetComponent<Text>().text = _itemVO == null ? string.Empty : _itemVO.description;
			}

			if(_limitQuantityGO != null) {
				_limitQuantityGO.GetComponent<Text>().text = _itemVO == null ? 0.ToString() : _itemVO.limit_quantity.ToString();
			}

			if(_expGO != null) {
				_expGO.GetComponent<Text>().text = _itemVO == null ? 0.ToString() : Utils.ConvertIntegerToCommaString(_itemVO.exp_value);
			}

			if(_sellPriceGO != null) {
				_sellPriceGO.GetComponent<Text>().text = _itemVO == null ? 0.ToString() : Utils.ConvertIntegerToCommaString(_itemVO.sell_price);
			}
		}

		/// <summary>
		/// Needs a non-null item and the description child. Each call appends the separator and the
		/// ability description again.
		/// </summary>
		public void SetSkillDescription() {
			var description = _itemDescriptionTextGO.GetComponent<Text>();
			var activeAbilityMasterVO = _itemVO.GetActiveAbilityMasterVO();

			description.text += "\n---------------------------------------------------------\n" + activeAbilityMasterVO.description;
		}
	}
}
