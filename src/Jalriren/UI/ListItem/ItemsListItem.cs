/*
 * Acts as a list row for one item. SetData stores the item and forwards it to the
 * ItemInfoGameObject on the same object. A pointer click calls onClick, and a long tap from the
 * LongTap component calls the registered handler, both with the row's current item.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalriren.VO;

namespace Jalriren.UI.ListItem
{
	[RequireComponent(typeof(LongTap))]
	[RequireComponent(typeof(ItemInfoGameObject))]
	public class ItemsListItem : ListItemBase, IPointerClickHandler {

		private ItemVO _itemVO;
		public ItemVO itemVO {
			get {
				return _itemVO;
			}
		}

		private LongTap _longTap;
		public LongTap longTap {
			get {
				if(this._longTap == null) {
					this._longTap = this.GetComponent<LongTap>();
				}
				return this._longTap;
			}
		}

		public Action<ItemVO> onClick;

		public void SetData(ItemVO itemVO) {
			_itemVO = itemVO;
			this.transform.GetComponent<ItemInfoGameObject>().SetData(_itemVO);
		}

		/// <summary>
		/// Each call adds another handler and keeps the earlier ones. The handler reads itemVO when
		/// the tap fires, so it gets the most recently set item.
		/// </summary>
		public void SetLongTapAction(Action<ItemVO> onLongTap) {
			if (onLongTap != null) {
				this.longTap.onLongTap += () => {
					onLongTap(this.itemVO);
				};
			}
		}

		public void OnPointerClick (PointerEventData eventData){
			if(this.onClick != null) {
				this.onClick (this.itemVO);
			}
		}
	}
}
