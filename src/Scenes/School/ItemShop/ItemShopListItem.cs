/*
 * Drives one row of the item shop, showing an item's icon, name, unit price and held count and
 * letting the player pick a purchase count. Initialize stores the shop record and a callback that
 * the row invokes after every count change. The count is kept between 0 and the item's
 * limit_quantity minus the amount held. That bound is checked on each click and on each frame
 * while a count button is long-pressed. ResetItemInfo sets the count back to zero and rereads the
 * held amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Scenes.School.ItemShop
{
    /* inspector上で関連付けしてください
     * 「ItemIcon」
     * 「ItemTextureOuter/ItemName」
     * 「PriceIcon」
     * 「PriceText」
     * 「PosessionText」
     * 「EquipmentStatus」
     * CountUpButtonにはLongTapもつける
     */

    public class ItemShopListItem : MonoBehaviour
    {

        [SerializeField]private Texture moneyTexture;
        [SerializeField]private Texture powerTexture;

        [SerializeField]private GameObject itemIconGO;
        [SerializeField]private Text itemNameText;
        [SerializeField]private GameObject countUpButton;
        [SerializeField]private GameObject countDownButton;
        [SerializeField]private Text itemCountText;
        [SerializeField]private GameObject priceGO;

        [SerializeField]private GameObject posessionGO; //currentPosession

        [SerializeField]private GameObject simpleItemDetailWindowPrefab;


        //ItemShopItemVOのやり方で配置する
        [NonSerialized]public int price;
        /// <summary>
        /// Public field holding the picked purchase count; within this class only Initialize, the
        /// count handlers and ResetItemInfo change it.
        /// </summary>
        [NonSerialized]public int count;


        private int _npcCode;
        System.Action _changeSumPriceText;

        private ItemShopItemVO _itemShopItemVO;
        public int shopItemCode { get { return _itemShopItemVO.shop_item_code; } }
        public string itemName { get { return _itemShopItemVO.itemVO.name; } }

        /// <summary>
        /// Held amount cached by the last count-up check or reset; ChangeCountText compares against
        /// it without reading the bag again.
        /// </summary>
        private int _currentPosession;

        /// <summary>
        /// Long-press flags set by the LongTap callbacks; at most one is true at a time, and Update
        /// steps the count every frame while one is set.
        /// </summary>
        private bool _countUpLongTap = false;
        private bool _countDownLongTap = false;

        public void Initialize(int npcCode, ItemShopItemVO vo, System.Action changeSumPriceText)
        {
            _npcCode = npcCode;

            _itemShopItemVO = vo;
            _changeSumPriceText = changeSumPriceText;


            //アイテムアイコンを設定
            itemIconGO.GetComponent<Jalriren.UI.ItemIcon>().SetItemIcon(_itemShopItemVO.itemVO.icon_path, _itemShopItemVO.itemVO.rarity);
            
            itemIconGO.GetComponent<Button>().onClick.AddListener(() => 
            {
                OnClickItemIcon();
            });

            //アイテム名を設定
            itemNameText.text = _itemShopItemVO.itemVO.name;



            //Priceを設定
            count = 0;
            itemCountText.text = count.ToString();

            // The npc code picks the price and price icon shown: 201 uses money_price and 202 uses
            // power_price; for any other code, price keeps its current value.
            if (_npcCode == 201)
            {
                price = _itemShopItemVO.money_price;
                priceGO.FindDeep("PriceIcon").GetComponent<RawImage>().texture = moneyTexture;
            }
            if (_npcCode == 202)
            {
                price = _itemShopItemVO.power_price;
                priceGO.FindDeep("PriceIcon").GetComponent<RawImage>().texture = powerTexture;
            }
            // The format groups thousands, e.g. 12345 shows as 12,345 under a culture that uses
            // commas.
            priceGO.FindDeep("PriceText").GetComponent<Text>().text = string.Format("{0:#,0}", price);


            //PosessionTextを設定
            UpdatePosessionText();

            // Passing true rereads the held amount so the limit colour and button states start
            // from current values.
            ChangeCountText(true);
            SetCountButtons();
        }


        //初期化を行う
        public void SetCountButtons()
        {
			// The delegates are assigned rather than added, so calling this again replaces the
			// handlers.
			countUpButton.GetComponent<Jalriren.UI.LongTap>().onLongTap = () => { OnLongTapCountUp(); };
			countDownButton.GetComponent<Jalriren.UI.LongTap>().onLongTap = () => { OnLongTapCountDown(); };
			countUpButton.GetComponent<Jalriren.UI.LongTap>().onRelease = () => { OnReleaseCountUp(); };
			countDownButton.GetComponent<Jalriren.UI.LongTap>().onRelease = () => { OnReleaseCountDown(); };
        }

        public void OnClickItemIcon()
        {

            // A new detail window is created from the prefab on every tap and filled with this
            // item's data.
            var window = UnityEngine.Object.Instantiate(simpleItemDetailWindowPrefab).GetComponent<Jalriren.SceneController.ItemDetailWindowBase>();
            window.SetData(_itemShopItemVO.itemVO);

            WindowManager.OpenWithModal(window);

        }

        public void OnClickCountUp()
        {

            // The held amount is reread before each increase; e.g. with limit_quantity 99 and 97
            // held, the count can rise to 2, where ChangeCountText disables the up button.
            _currentPosession = GetCurrentPosession();

            //購入数と所持数を合わせて、所持上限以下になるものが条件
            if (count < _itemShopItemVO.itemVO.limit_quantity - _currentPosession)
            {
                count++;
                ChangeCountText();
                _changeSumPriceText();
            }

        }

        public void OnClickCountDown()
        {
            if (count > 0)
            {
                count--;
                ChangeCountText();
                _changeSumPriceText();
            }

        }

        public void OnLongTapCountUp()
        {
            _countUpLongTap = true;
            _countDownLongTap = false;
        }

        public void OnLongTapCountDown()
        {
            _countUpLongTap = false;
            _countDownLongTap = true;
        }

        public void OnReleaseCountUp()
        {
            _countUpLongTap = false;
            _countDownLongTap = false;
        }

        public void OnReleaseCountDown()
        {
            _countUpLongTap = false;
            _countDownLongTap = false;
        }


        //各Itemの更新処理
        void Update()
        {
            // While a long press is active, the count moves by one per frame within the same
            // bounds as the click handlers, so holding for 30 frames can add up to 30.
            if (_countUpLongTap)
            {

                _currentPosession = GetCurrentPosession();

                //購入数と所持数を合わせて、所持上限以下になるものが条件
                if (count < _itemShopItemVO.itemVO.limit_quantity - _currentPosession)
                {
                    count++;
                    ChangeCountText();
                    _changeSumPriceText();
                }
            }

            else if (_countDownLongTap)
            {
                if (count > 0)
                {
                    count--;
                    ChangeCountText();
                    _changeSumPriceText();
                }
            }
        }


        private int GetCurrentPosession()
        {

            // Important items are found by scanning App.core.importantItemVOs, where the last
            // entry with a matching code wins; other items come from bagVO.Search, and no match
            // counts as 0 held.
            ItemVO posessionItemVO = null;

            //重要アイテムの場合
            if(_itemShopItemVO.itemVO.important_item == true)
            {
                //重要アイテムの中から同じアイテムを見つける
                foreach (ItemVO itemVO in App.core.importantItemVOs)
                {
                    if (itemVO.code == _itemShopItemVO.itemVO.code)
                    {
                        posessionItemVO = itemVO;
                    }
                }
            }

            //消費アイテムの場合
            else
            {
                posessionItemVO = App.core.bagVO.Search(_itemShopItemVO.itemVO.code);
            }


            //所持数が0の場合
            if (posessionItemVO == null)
            {
                return 0;
            }


            //所持数の取得
            int posessionOfItem = posessionItemVO.num;

            return posessionOfItem;

        }

        //PosessionTextのUpdateのみの関数
        private void UpdatePosessionText()
        {

            int posessionOfItem = GetCurrentPosession();

            //PosessionTextを設定
            posessionGO.FindDeep("PosessionText").GetComponent<Text>().text = posessionOfItem.ToString();

            // The held count turns red only when it equals limit_quantity exactly.
            if (posessionOfItem == _itemShopItemVO.itemVO.limit_quantity)
            {
                posessionGO.FindDeep("PosessionText").GetComponent<Text>().color = Color.red;
            }
            else
            {
                posessionGO.FindDeep("PosessionText").GetComponent<Text>().color = Color.white;
            }

        }

        public void ResetItemInfo()
        {

            //システムメッセージで了解が押された後に使用される。
            //システムメッセージが出てきたらその後に、売買処理を行うのはプロセス上おかしいので、
            //システムメッセージが了解が押された時のみ、アイテム情報をリセットする

            count = 0;
            UpdatePosessionText();
            ChangeCountText(true);
        }

		/// <summary>
		/// Without reset, the comparison uses the held amount cached earlier. The count turns red
		/// and the up button is disabled when the count equals the remaining room, e.g. limit 10
		/// with 7 held at a count of 3; the down button is disabled at a count of 0.
		/// </summary>
		private void ChangeCountText(bool reset = false)
		{
            if(reset == true){
                _currentPosession = GetCurrentPosession();
            }

			itemCountText.text = count.ToString();

            if (count == _itemShopItemVO.itemVO.limit_quantity - _currentPosession)
            {
                itemCountText.color = Color.red;
            }
            else
            {
                itemCountText.color = Color.black;
            }

            if (count == 0)
            {
                countDownButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                countDownButton.GetComponent<Button>().interactable = true;
            }

            if (count == _itemShopItemVO.itemVO.limit_quantity - _currentPosession)
            {
                countUpButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                countUpButton.GetComponent<Button>().interactable = true;
            }

		}


    }
}
