/*
 * Shows a shop window that compares the unit's equipped item in one slot with one item from a list
 * of shop offerings, and buys a chosen quantity of that item. Initialize must run first: it copies
 * the offerings and fills the title, both equipment panels, the money labels and the quantity and
 * price displays. The arrow handlers move _selectedIndex through the list, then redraw the right
 * panel and the price. The tab handler switches between showing the item's own stats and showing
 * the unit's totals after a swap. Buying goes through a confirmation, the shop proxy, an optional
 * equip prompt, an inventory reload and a completion window, and then the caller's callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.UI;
using Jalriren.SceneController;
using Jalriren.Proxy;

namespace Scenes.School.BuyEquipmentsInShop
{
    /// <summary>
    /// Window whose serialized fields are wired in the prefab; the rest of its state is set up by
    /// Initialize.
    /// </summary>
    public class BuyAndCompareEquipmentWindow : WindowBase
    {
        /// <summary>
        /// Prefab that ShowComplete instantiates to show the purchase result.
        /// </summary>
        [SerializeField]public
        GameObject _buyEquipmentCompleteWindowPrefab = null;

        /// <summary>
        /// Title icons, one per equipment type; Initialize picks one from the first offering's
        /// type.
        /// </summary>
        [SerializeField]public
        Texture2D _weaponIconTexture = null;
        [SerializeField]public
        Texture2D _shieldIconTexture = null;
        [SerializeField]public
        Texture2D _armorIconTexture = null;
        [SerializeField]public
        Texture2D _armIconTexture = null;
        [SerializeField]public
        Texture2D _lowerPartIconTexture = null;
        [SerializeField]public
        Texture2D _accessoryIconTexture = null;
        [SerializeField]
        GameObject _currentEquipmentGO = null;
        [SerializeField]
        GameObject _afterEquipmentGO = null;
        [SerializeField]
        GameObject _compareDetailStatusesGO = null;
        [SerializeField]
        GameObject _cannotBuyTextGO = null;
        [SerializeField]
        GameObject _showTypeTabGO = null;
        /// <summary>
        /// Both owned-count labels are written together in SetAfterEquipment, so they always show
        /// the same number.
        /// </summary>
        [SerializeField]
        Text _haveEquipmentNumText1 = null;
        [SerializeField]
        Text _haveEquipmentNumText2 = null;
        [SerializeField]
        ColorOutlinedTextButton _buyButton = null;
        [SerializeField]
        ColorOutlinedTextButton _plusButton = null;
        [SerializeField]
        ColorOutlinedTextButton _minusButton = null;
        /// <summary>
        /// Icon set received in Initialize and passed to every equipment panel and to the
        /// completion window.
        /// </summary>
        EquipmentIconTextures _equipmentIconTextures;

        /// <summary>
        /// Values of _showMode; Initialize sets 0 and OnClickShowTypeTab cycles modulo 2, so only 0
        /// and 1 occur.
        /// </summary>
        private const int SHOW_MODE_COMPARE = 0;
        private const int SHOW_MODE_ABSOLUTE = 1;

        private int _showMode;

        /// <summary>
        /// The unit's equipped item for this slot; null means nothing is equipped, and the
        /// comparison then treats each current stat as 0.
        /// </summary>
        private EquipmentVO _currentEquipmentVO;

        private Texture2D _equippingUnitTexture;
        [SerializeField]
        GameObject _rightArrowGO = null;
        [SerializeField]
        GameObject _leftArrowGO = null;
        /// <summary>
        /// Offered items in the order of the shop list; filled by Initialize and indexed by
        /// _selectedIndex.
        /// </summary>
        private List<EquipmentVO> _equipmentVOs = new List<EquipmentVO>();
        private UnitVO _unitVO;
        private int _selectedIndex;

        [SerializeField]
        Text _haveMoneyText1 = null;
        [SerializeField]
        Text _haveMoneyText2 = null;

        /// <summary>
        /// Purchase quantity, held between 1 and 99 by the plus and minus button states; its label
        /// follows it through the subscription made in Initialize.
        /// </summary>
        private ReactiveProperty<int> _currentSelectedNum = new ReactiveProperty<int>(0);
        [SerializeField]
        Text _currentSelectedNumText = null;
        /// <summary>
        /// Selected item's buy price times the quantity; recomputed by UpdateTotalBuyPrice and
        /// compared with the player's money.
        /// </summary>
        private ReactiveProperty<int> _totalBuyPrice = new ReactiveProperty<int>(0);
        [SerializeField]
        Text _totalBuyPriceText = null;
        /// <summary>
        /// Invoked after the completion window opens; Dispose sets it to null.
        /// </summary>
        private Action _afterBuyEquipmentCallback;

        /// <summary>
        /// Call once, before any handler, with at least one shop item, because the title logic
        /// reads the first entry; selectedIndex picks the item shown first. Items are appended to
        /// _equipmentVOs, so each call adds to the list.
        /// </summary>
        public void Initialize(UnitVO unitVO, List<ItemShopItemVO> itemShopItemVOs, EquipmentVO currentEquipmentVO, Texture2D equippingUnitTexture, int selectedIndex, Action afterBuyEquipmentCallback, EquipmentIconTextures equipmentIconTextures)
        {
            _unitVO = unitVO;
            foreach (var itemShopItemVO in itemShopItemVOs)
            {
                _equipmentVOs.Add(itemShopItemVO.equipmentVO);
            }
            _selectedIndex = selectedIndex;

            _currentEquipmentVO = currentEquipmentVO;

            _equippingUnitTexture = equippingUnitTexture;
            _equipmentIconTextures = equipmentIconTextures;

            _showMode = SHOW_MODE_COMPARE;
            _afterBuyEquipmentCallback = afterBuyEquipmentCallback;

            //装備種別の設定
            var iconRawImage = transform.FindDeep("TitleGroup", true).FindDeep("Icon", false).GetComponent<RawImage>();
            var title = transform.FindDeep("TitleGroup", true).FindDeep("Title", false).GetComponent<Text>();
            // Only the first offering's type picks the icon and title text; a type matching none
            // of these six branches leaves both as they are in the prefab.
            if (_equipmentVOs[0].type == EquipmentVO.TYPE_WEAPON)
            {
                iconRawImage.texture = _weaponIconTexture;
                title.text = "武器の比較と購入";
            }
            else if (_equipmentVOs[0].type == EquipmentVO.TYPE_SHIELD)
            {
                iconRawImage.texture = _shieldIconTexture;
                title.text = "装備(頭)の比較と購入";
            }
            else if (_equipmentVOs[0].type == EquipmentVO.TYPE_ARMOR)
            {
                iconRawImage.texture = _armorIconTexture;
                title.text = "装備(体)の比較と購入";
            }
            else if (_equipmentVOs[0].type == EquipmentVO.TYPE_OTHERS1)
            {
                iconRawImage.texture = _armIconTexture;
                title.text = "装備(手)の比較と購入";
            }
            else if (_equipmentVOs[0].type == EquipmentVO.TYPE_OTHERS2)
            {
                iconRawImage.texture = _lowerPartIconTexture;
                title.text = "装備(足)の比較と購入";
            }
            else if (_equipmentVOs[0].type == EquipmentVO.TYPE_ACCESSORY)
            {
                iconRawImage.texture = _accessoryIconTexture;
                title.text = "装飾の比較と購入";
            }

            //キャラ名
            var unitInfoGO = transform.FindDeep("SelectedUnitInfo", false);
            unitInfoGO.FindDeep("CharNameText", false).GetComponent<Text>().text = _unitVO.name;

            //現在のアイテム
            SetCurrentEquipment();

            //後のアイテム
            SetAfterEquipment();

            // The money is read once here; no later handler in this class rewrites these two
            // labels.
            _haveMoneyText2.text = _haveMoneyText1.text = App.core.playerVO.money.ToString();
            // Subscribing before the quantity is set lets the labels show 1 at once, because UniRx
            // sends the current value on subscribe and then every change.
            _currentSelectedNum.SubscribeToText(_currentSelectedNumText);
            _totalBuyPrice.SubscribeToText(_totalBuyPriceText);
            _currentSelectedNum.Value = 1;
            // Runs after the quantity becomes 1 because the total price and the buy button state
            // depend on it.
            UpdateTotalBuyPrice();
            UpdatePlusAndMinusButton();
        }

        /// <summary>
        /// Fills the left panel. When an item is equipped, the unit texture is passed to SetData.
        /// Otherwise SetData gets null and the unit icon is set separately with
        /// SetEquippingUnitIcon.
        /// </summary>
        private void SetCurrentEquipment()
        {
            //現在のアイテムを見る
            if(_currentEquipmentVO != null)
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_currentEquipmentVO, _equipmentIconTextures, _equippingUnitTexture);
            }
            else
            {
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_currentEquipmentVO, _equipmentIconTextures);
                _currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetEquippingUnitIcon(_unitVO, _equippingUnitTexture);
            }
            //装備長押し処理とtooltipの登録
            _currentEquipmentGO.GetComponent<LongTap>().onLongTap = () => ToolTipManager.OpenEquipmentToolTip(_currentEquipmentVO, true);
        }

        /// <summary>
        /// Redraws everything that depends on _selectedIndex: the arrows, the right panel, the
        /// owned count and the stats area in the current mode. It is called from Initialize and
        /// from both arrow handlers.
        /// </summary>
        private void SetAfterEquipment()
        {
            //RightArrow
            _rightArrowGO.SetActive(_selectedIndex < _equipmentVOs.Count - 1 );
            _leftArrowGO.SetActive(_selectedIndex > 0 );

            //後のアイテムを見る
            _afterEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentVOs[_selectedIndex], _equipmentIconTextures);
            // The owned count is queried from the inventory proxy on every redraw.
            _haveEquipmentNumText1.text = _haveEquipmentNumText2.text = App.proxy.inventoryProxy.GetEquipmentNum(_equipmentVOs[_selectedIndex]).ToString();

            //詳細パラ比較
            if(_showMode == SHOW_MODE_ABSOLUTE)
            {
                SetAbsoluteDetailStatuses();
            }
            else
            {
                SetCompareDetailStatuses();
            }
        }

        /// <summary>
        /// Shows the selected item's own stat values. It hides the three comparison columns, moves
        /// each main value column to (90, -42), and builds the display directly from the equipment.
        /// </summary>
        private void SetAbsoluteDetailStatuses()
        {
            _compareDetailStatusesGO.FindDeep("BaseStatuses", false).FindDeep("CompareValues", true).SetActive(false);
            (_compareDetailStatusesGO.FindDeep("BaseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(90f, -42f);
            _compareDetailStatusesGO.FindDeep("OffenseStatuses", false).FindDeep("CompareValues", true).SetActive(false);
            (_compareDetailStatusesGO.FindDeep("OffenseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(90f, -42f);
            _compareDetailStatusesGO.FindDeep("DefenseStatuses", false).FindDeep("CompareValues", true).SetActive(false);
            (_compareDetailStatusesGO.FindDeep("DefenseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(90f, -42f);
            _compareDetailStatusesGO.GetComponent<DetailStatuses>().Initialize(DetailStatusesVO.BuildDetailStatusesVOFromEquipmentVO(_equipmentVOs[_selectedIndex]));
        }

        /// <summary>
        /// Builds a new UnitVO holding the unit's stats after the selected item is swapped in. Each
        /// stat is the unit total plus (selected stat minus equipped stat), and the equipped stat
        /// counts as 0 when nothing is equipped. Example: max_hp 100, equipped hp 5 and selected hp
        /// 3 give 100 + (3 - 5) = 98, with a "-2" label.
        /// </summary>
        private void SetCompareDetailStatuses()
        {
            var afterUnitVO = new UnitVO();
            var afterEquipmentVO = _equipmentVOs[_selectedIndex];
            var hasEquippingEquipment = _currentEquipmentVO != null;

            (_compareDetailStatusesGO.FindDeep("BaseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(65f, -42f);
            (_compareDetailStatusesGO.FindDeep("OffenseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(65f, -42f);
            (_compareDetailStatusesGO.FindDeep("DefenseStatuses", false).FindDeep("MainValues", true).transform as RectTransform).anchoredPosition = new Vector2(65f, -42f);
            var baseStatusesCompareValueGO = _compareDetailStatusesGO.FindDeep("BaseStatuses", false).FindDeep("CompareValues", true);
            baseStatusesCompareValueGO.SetActive(true);
            afterUnitVO.max_hp = _unitVO.max_hp + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("HpValue", true), hasEquippingEquipment ? _currentEquipmentVO.hp : 0, afterEquipmentVO.hp);
            afterUnitVO.max_mp = _unitVO.max_mp + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("MpValue", true), hasEquippingEquipment ? _currentEquipmentVO.mp : 0, afterEquipmentVO.mp);
            afterUnitVO.total_strength = _unitVO.total_strength + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("StrengthValue", true), hasEquippingEquipment ? _currentEquipmentVO.strength : 0, afterEquipmentVO.strength);
            afterUnitVO.total_intellect = _unitVO.total_intellect + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("IntellectValue", true), hasEquippingEquipment ? _currentEquipmentVO.intellect : 0, afterEquipmentVO.intellect);
            afterUnitVO.total_agility = _unitVO.total_agility + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("AgilityValue", true), hasEquippingEquipment ? _currentEquipmentVO.agility : 0, afterEquipmentVO.agility);
            afterUnitVO.total_dexterity = _unitVO.total_dexterity + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("DexterityValue", true), hasEquippingEquipment ? _currentEquipmentVO.dexterity : 0, afterEquipmentVO.dexterity);
            afterUnitVO.total_mind = _unitVO.total_mind + GetStatusDifference(baseStatusesCompareValueGO.FindDeep("MindValue", true), hasEquippingEquipment ? _currentEquipmentVO.mind : 0, afterEquipmentVO.mind);

            //攻撃属性
            var offenseStatusesCompareValueGO = _compareDetailStatusesGO.FindDeep("OffenseStatuses", false).FindDeep("CompareValues", true);
            offenseStatusesCompareValueGO.SetActive(true);
            afterUnitVO.total_offense_attr1 = _unitVO.total_offense_attr1 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("StrikeValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr1 : 0, afterEquipmentVO.offense_attr1);
            afterUnitVO.total_offense_attr2 = _unitVO.total_offense_attr2 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("SlashValue", false), hasEquippingEquipment ? _currentEquipmentVO.offense_attr2 : 0, afterEquipmentVO.offense_attr2);
            afterUnitVO.total_offense_attr3 = _unitVO.total_offense_attr3 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("StubValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr3 : 0, afterEquipmentVO.offense_attr3);
            afterUnitVO.total_offense_attr10 = _unitVO.total_offense_attr10 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("FireValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr10 : 0, afterEquipmentVO.offense_attr10);
            afterUnitVO.total_offense_attr11 = _unitVO.total_offense_attr11 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("WaterValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr11 : 0, afterEquipmentVO.offense_attr11);
            afterUnitVO.total_offense_attr12 = _unitVO.total_offense_attr12 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("WindValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr12 : 0, afterEquipmentVO.offense_attr12);
            afterUnitVO.total_offense_attr20 = _unitVO.total_offense_attr20 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("HolyValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr20 : 0, afterEquipmentVO.offense_attr20);
            afterUnitVO.total_offense_attr21 = _unitVO.total_offense_attr21 + GetStatusDifference(offenseStatusesCompareValueGO.FindDeep("CurseValue", true), hasEquippingEquipment ? _currentEquipmentVO.offense_attr21 : 0, afterEquipmentVO.offense_attr21);

            //防御属性
            var defenseStatusesCompareValueGO = _compareDetailStatusesGO.FindDeep("DefenseStatuses", false).FindDeep("CompareValues", true);
            defenseStatusesCompareValueGO.SetActive(true);
            afterUnitVO.total_defense_attr1 = _unitVO.total_defense_attr1 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("StrikeValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr1 : 0, afterEquipmentVO.defense_attr1);
            afterUnitVO.total_defense_attr2 = _unitVO.total_defense_attr2 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("SlashValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr2 : 0, afterEquipmentVO.defense_attr2);
            afterUnitVO.total_defense_attr3 = _unitVO.total_defense_attr3 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("StubValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr3 : 0, afterEquipmentVO.defense_attr3);
            afterUnitVO.total_defense_attr10 = _unitVO.total_defense_attr10 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("FireValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr10 : 0, afterEquipmentVO.defense_attr10);
            afterUnitVO.total_defense_attr11 = _unitVO.total_defense_attr11 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("WaterValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr11 : 0, afterEquipmentVO.defense_attr11);
            afterUnitVO.total_defense_attr12 = _unitVO.total_defense_attr12 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("WindValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr12 : 0, afterEquipmentVO.defense_attr12);
            afterUnitVO.total_defense_attr20 = _unitVO.total_defense_attr20 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("HolyValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr20 : 0, afterEquipmentVO.defense_attr20);
            afterUnitVO.total_defense_attr21 = _unitVO.total_defense_attr21 + GetStatusDifference(defenseStatusesCompareValueGO.FindDeep("CurseValue", true), hasEquippingEquipment ? _currentEquipmentVO.defense_attr21 : 0, afterEquipmentVO.defense_attr21);

            // The display is built from the temporary unit, so the comparison leaves _unitVO
            // unchanged.
            _compareDetailStatusesGO.GetComponent<DetailStatuses>().Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(afterUnitVO));
        }

        /// <summary>
        /// Writes one stat's change into the given label and returns it. Losses and gains each get
        /// their own color, a sign prefix and a restarted blink, and zero hides the label. Example:
        /// current 2 and after 7 return 5 and show "+5"; current 7 and after 2 return -5 and show
        /// "-5".
        /// </summary>
        private int GetStatusDifference(GameObject go, int curEquipStat, int afterEquipStat)
        {
            int difference = afterEquipStat - curEquipStat;
            var text = go.GetComponent<Text>();
            var blinkText = go.GetComponent<BlinkGraphic>();
            if(difference < 0)
            {
                text.enabled = true;
                text.color = Utils.ConvertHexToColor(0xFF414EFF);
                blinkText.Initialize();
                // The value is negated before the "-" is prepended, so the text carries a single
                // sign.
                text.text = "-" + (-1 * difference).ToString();
            }
            else if (difference > 0)
            {
                text.enabled = true;
                text.color = Utils.ConvertHexToColor(0x38FF41FF);
                blinkText.Initialize();
                text.text = "+" + (1 * difference).ToString();
            }
            else
            {
                text.enabled = false;
            }
            return difference;
        }

        /// <summary>
        /// Moves to the next offering, redraws the right side, and recomputes the price for the new
        /// item at the same quantity.
        /// </summary>
        public void OnClickRightArrow()
        {
            if(_selectedIndex >= _equipmentVOs.Count)
            {
                return;
            }
            _selectedIndex++;
            SetAfterEquipment();
            UpdateTotalBuyPrice();
        }
        /// <summary>
        /// Mirror of the right arrow: steps back one offering, redraws, and recomputes the price at
        /// the kept quantity.
        /// </summary>
        public void OnClickLeftArrow()
        {
            if (_selectedIndex < 0)
            {
                return;
            }
            _selectedIndex--;
            SetAfterEquipment();
            UpdateTotalBuyPrice();
        }
        /// <summary>
        /// Switches between the compare and absolute views, swaps which tab graphic is active, and
        /// redraws only the stats area. Example: 0 becomes (0 + 1) % 2 = 1, which is absolute; 1
        /// becomes 0, which is compare.
        /// </summary>
        public void OnClickShowTypeTab()
        {
            _showMode = (_showMode + 1) % 2;
            if(_showMode == SHOW_MODE_ABSOLUTE)
            {
                _showTypeTabGO.FindDeep("TabTypeAbsolute", true).SetActive(true);
                _showTypeTabGO.FindDeep("TabTypeCompare", true).SetActive(false);
                SetAbsoluteDetailStatuses();
            }
            else
            {
                _showTypeTabGO.FindDeep("TabTypeAbsolute", true).SetActive(false);
                _showTypeTabGO.FindDeep("TabTypeCompare", true).SetActive(true);
                SetCompareDetailStatuses();
            }
        }
        public void OnClickBuyButton()
        {
            // The message carries the selected item's name and the current quantity, and
            // BuyEquipment is handed to the window as its action.
            WindowManager.OpenWithModal(YesNoWindow.Build("確認", _equipmentVOs[_selectedIndex].name + "を" + _currentSelectedNum.Value + "個購入しますか？", BuyEquipment));
        }

        /// <summary>
        /// Sends the purchase with the selected item's type, code and quantity. The callback takes
        /// the first returned equipment and asks whether to equip it. The first action equips it on
        /// _unitVO and then shows completion for it; the second shows completion for the selected
        /// offering without equipping.
        /// </summary>
        private void BuyEquipment()
        {
            App.proxy.shopProxy.Buy(_equipmentVOs[_selectedIndex].type, _equipmentVOs[_selectedIndex].code, _currentSelectedNum.Value, 103,
                (equipmentVOs)=>
                {
                    //装備していく？
                    var boughtEquipmentVO = equipmentVOs.FirstOrDefault();
                    var yesNoWindow = YesNoWindow.Build(
                                        "装備確認", 
                                        "購入した武器・防具を装備しますか？",
                                        ()=>App.proxy.unitProxy.Equip(boughtEquipmentVO, _unitVO, ()=>ShowComplete(boughtEquipmentVO)),
                                        ()=>ShowComplete(_equipmentVOs[_selectedIndex])
                                        );
                    WindowManager.OpenWithModal(yesNoWindow);
                });
        }

        /// <summary>
        /// Waits for the full equipment reload before closing this window. It then opens the
        /// completion window with the same quantity and runs the caller's callback.
        /// </summary>
        private void ShowComplete(EquipmentVO equipmentVO)
        {
            App.proxy.inventoryProxy.LoadAllEquipments(()=>
                {
                    AnimationClose();
                    var buyEquipmentCompleteWindow = Instantiate(_buyEquipmentCompleteWindowPrefab).GetComponent<BuyEquipmentCompleteWindow>();
                    buyEquipmentCompleteWindow.Initialize(equipmentVO, _currentSelectedNum.Value, _equipmentIconTextures);
                    WindowManager.OpenWithModal(buyEquipmentCompleteWindow);
                    // The callback is optional, and Dispose also sets it to null.
                    if(_afterBuyEquipmentCallback != null)
                    {
                        _afterBuyEquipmentCallback();
                    }
                });
        }

        public void OnClickPlusButton()
        {
            // UpdatePlusAndMinusButton runs after each change and disables plus from 99 on.
            _currentSelectedNum.Value++;
            UpdateTotalBuyPrice();
            UpdatePlusAndMinusButton();
        }

        public void OnClickMinusButton()
        {
            _currentSelectedNum.Value--;
            UpdateTotalBuyPrice();
            UpdatePlusAndMinusButton();
        }

        /// <summary>
        /// Example: price 120 and quantity 3 give 360; with 300 money, CannotBuy is true, the
        /// warning shows and the buy button is disabled.
        /// </summary>
        public void UpdateTotalBuyPrice()
        {
            _totalBuyPrice.Value= _equipmentVOs[_selectedIndex].buy_price * _currentSelectedNum.Value;
            _cannotBuyTextGO.SetActive(CannotBuy());
            _buyButton.interactable = !CannotBuy();
        }

        public void UpdatePlusAndMinusButton()
        {
            // Sets the quantity bounds: plus is enabled below 99, and minus is enabled above 1.
            _plusButton.interactable = _currentSelectedNum.Value < 99;
            _minusButton.interactable = _currentSelectedNum.Value > 1;
        }

        public void OnClickCancelButton()
        {
            AnimationClose();
        }

        private bool CannotBuy()
        {
            // The check uses the money at call time, and a total equal to the money is still
            // buyable.
            return _totalBuyPrice.Value > App.core.playerVO.money;
        }

        /// <summary>
        /// Runs the base cleanup, drops the callback, and destroys this window's game object.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            _afterBuyEquipmentCallback = null;
            Destroy(gameObject);
        }
    }
}
