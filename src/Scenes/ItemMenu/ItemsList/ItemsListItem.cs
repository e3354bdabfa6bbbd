/*
 * Table row for one item. UpdateContent rebinds the row to a new item. It fills the shared
 * item-info display and points the button tap and long tap at the row object's two callbacks,
 * passing the bound item.
 */
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ItemMenu.ItemsList {
    [RequireComponent(typeof(Button))]
    [RequireComponent (typeof(LongTap))]
    [RequireComponent (typeof(ItemInfoGameObject))]
    public class ItemsListItem : TableViewCell<ItemsListItemVO> {
        private ItemsListItemVO _itemsListItemVO;
        private ItemVO _itemVO;
        [SerializeField]
        protected Button _button;
        [SerializeField]
        protected LongTap _longTap;
        public ItemsListItemVO itemsListItemVO {
            get { return _itemsListItemVO;}
        }
        public ItemVO itemVO {
            get { return _itemVO;}
        }
        public override void UpdateContent(ItemsListItemVO itemsListItemVO) {
            _itemsListItemVO = itemsListItemVO;
            _itemVO = itemsListItemVO.itemVO;
            ItemInfoGameObject _itemInfoGameObject = transform.GetComponent<ItemInfoGameObject>();
            _itemInfoGameObject.SetData(itemsListItemVO.itemVO);
            // Old listeners are removed first, so repeated UpdateContent calls on the same cell
            // don't stack handlers that fire for earlier items.
            _button.onClick.RemoveAllListeners();
            // The handler passes the _itemVO field, which always holds the item from the latest
            // UpdateContent call.
            _button.onClick.AddListener(() => {
                if (itemsListItemVO.callback != null) {
                    itemsListItemVO.callback(_itemVO); 
                }
            });
            // The delegate is replaced rather than added to, so no old long-tap handler survives.
            _longTap.onLongTap = () => {
                if (itemsListItemVO.longTapCallback != null) {
                    itemsListItemVO.longTapCallback(_itemVO);
                }
            };
        }
    }
}
