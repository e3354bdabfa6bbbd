/*
 * Fills one row of the summon selection list from a SummonVO and decides whether the row can be
 * tapped. SetSelectSummonItem writes the names and item counts and colours shortfalls red. It
 * computes through PossibleNum how many summons the held items and souls allow, and enables the
 * button only when that count is above zero. A tap opens SelectSummonWindow modally with the entry
 * and that count, and a long tap on the face icon passes the unit to the callback given by the
 * list scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.UI;

namespace Scenes.SummonMenu.Select {
    /// <summary>
    /// Guarantees the Button that SetSelectSummonItem fetches with GetComponent.
    /// </summary>
    [UnityEngine.RequireComponent(typeof(Button))]
    public class SelectSummonListItem : TableViewCell<UnitVO> {
        public GameObject ticketIcon;
        public GameObject soulIcon;
        public Text unitNameText;
        public Text itemNameText;
        public Text itemCountText;
        public Text summonNumText;
        public GameObject allSoul;
        public GameObject unitSoul;
        public GameObject isSummonIcon;
        public GameObject soulIconTexturePrefab;
        public GameObject summonNum;
        public UnitInfoGameObject summonUnit;

        private SummonVO _summonVO;
        /// <summary>
        /// Computed once in SetSelectSummonItem and passed on to the window on tap.
        /// </summary>
        private int _possibleNum;

        public void SetSelectSummonItem(SummonVO summonVO, Texture2D faceIconImage, Action<UnitVO> onLongTapUnitIcon) {
            _summonVO = summonVO;
            unitNameText.text = _summonVO.job_name;
            itemNameText.text = _summonVO.summon_itemVO.name;
            // Shows held over required items, e.g. 3/5, in red while held is below required.
            itemCountText.text = _summonVO.has_item_num + "/" + _summonVO.summon_itemVO.item_num;
            if (_summonVO.has_item_num < _summonVO.summon_itemVO.item_num) {
                itemCountText.color = Utils.ConvertHexToColor(0xfb5d60ff);
            }
            // These flags only colour the soul numbers; whether the row can be tapped depends on
            // PossibleNum alone.
            bool isEnoughAlmiSoul = App.proxy.inventoryProxy.HasEnoughSoul(App.core.gameInfoVO.almighty_soul_item_code, _summonVO.require_almighty_soul_num);
            bool isEnoughSoul = App.proxy.inventoryProxy.HasEnoughSoul(_summonVO.require_soul_code, _summonVO.require_soul_num);
            _possibleNum = (int)PossibleNum();
            Button thisButton = this.GetComponent<Button>();
            if (_possibleNum > 0) {
                thisButton.interactable = true;
                // The click listener is added only when at least one summon is possible.
                thisButton.onClick.AddListener(OnClick);
                summonNumText.GetComponent<Text>().text = _possibleNum.ToString();
                summonNum.SetActive(true);
                isSummonIcon.SetActive(true);
            } else {
                thisButton.interactable = false;
                isSummonIcon.SetActive(false);
                summonNum.SetActive(false);
            }

            // Item type 65 swaps the ticket icon for the soul icon and tints the button, with the
            // pressed colour at 80 percent of the normal one.
            if (_summonVO.summon_itemVO.item_type == 65) {
                ticketIcon.SetActive(false);
                soulIcon.SetActive(true);
                ColorBlock cb = thisButton.colors;
                cb.normalColor = Utils.ConvertHexToColor(0x87c59fff);
                cb.highlightedColor = cb.normalColor;
                cb.pressedColor = cb.normalColor * 0.8f;
                thisButton.colors = cb;
            }
            this.SetSoulInfo(unitSoul, this._summonVO.require_soul_code, this._summonVO.require_soul_num, isEnoughSoul);
            this.SetSoulInfo(allSoul, App.core.gameInfoVO.almighty_soul_item_code, this._summonVO.require_almighty_soul_num, isEnoughAlmiSoul);

            summonUnit.SetData(_summonVO.summonUnitVO, faceIconImage);
            // A long tap on the face icon passes this entry's summonUnitVO to the list scene's
            // handler.
            summonUnit.FindDeep("UnitFaceIconSimple", false).GetComponent<Jalriren.UI.LongTap>().onLongTap = () => { onLongTapUnitIcon(summonVO.summonUnitVO); };
        }

        /// <summary>
        /// True only when has_item_num is above 0; the list scene uses this to hide empty entries
        /// in one tab.
        /// </summary>
        public bool ShikihimeExists() {
            if (this._summonVO.has_item_num > 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns floor(items held / items per summon), capped by a soul limit. Each soul source
        /// allows floor(held / required). If both allow at least one, the larger is the limit; if
        /// only one does, it is used; if neither does, the result is 0, as it is with no items.
        /// E.g. 10 items at 2 each give 5, and 6 souls at 3 each give 2. With no almighty souls,
        /// the limit and the result are both 2.
        /// </summary>
        private double PossibleNum() {
            double itemPossibleNum = 0;
            if (_summonVO.has_item_num > 0) {
                itemPossibleNum = Math.Floor((double)_summonVO.has_item_num / (double)_summonVO.summon_itemVO.item_num);
            } else {
                return 0;
            }
            int alimiSoulNum = InventoryProxy.GetItemNumFromSoul(App.core.gameInfoVO.almighty_soul_item_code);
            int soulNum = InventoryProxy.GetItemNumFromSoul(_summonVO.require_soul_code);
            if (alimiSoulNum > 0 || soulNum > 0) {
                double almiSoulPossibleNum = 0;
                if (alimiSoulNum > 0) {
                    almiSoulPossibleNum = Math.Floor((double)alimiSoulNum / (double)_summonVO.require_almighty_soul_num);
                }
                double soulPossibleNum = 0;
                if (soulNum > 0) {
                    soulPossibleNum = Math.Floor((double)soulNum / (double)_summonVO.require_soul_num);
                }
                double soulLimitNum = 0;
                if (soulPossibleNum > 0 && almiSoulPossibleNum > 0) {
                    soulLimitNum = soulPossibleNum;
                    if (soulLimitNum < almiSoulPossibleNum) {
                        soulLimitNum = almiSoulPossibleNum;
                    }
                } else if (soulPossibleNum > 0 || almiSoulPossibleNum > 0) {
                    if (soulPossibleNum > 0) {
                        soulLimitNum = soulPossibleNum;
                    } else {
                        soulLimitNum = almiSoulPossibleNum;
                    }
                } else {
                    return 0;
                }
                if (itemPossibleNum > soulLimitNum) {
                    itemPossibleNum = soulLimitNum;
                }
            } else {
                return 0;
            }
            return itemPossibleNum;
        }

        /// <summary>
        /// Sets the soul icon from its code and shows the required number, in red when isSoul is
        /// false.
        /// </summary>
        private void SetSoulInfo(GameObject soulGO, int soulItemCode, int requireNum, bool isSoul) {
            var icon = soulGO.FindDeep("Icon").GetComponent<RawImage>();
            icon.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode(soulItemCode);
            var text = soulGO.FindDeep("SoulNum").GetComponent<Text>();
            text.text = requireNum.ToString();
            if (isSoul == false) {
                text.color = Utils.ConvertHexToColor(0xfb5d60ff);
            }
        }

        /// <summary>
        /// Opens the selection window as a modal with the entry and the precomputed count.
        /// </summary>
        private void OnClick() {
            WindowManager.OpenWithModal(SelectSummonWindow.Build(this._summonVO, this._possibleNum), true);
        }
        private void OnLongTapUnitIcon() {
        }
    }
}
