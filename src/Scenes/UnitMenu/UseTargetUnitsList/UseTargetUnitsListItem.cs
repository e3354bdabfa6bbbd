/*
 * Renders one row of the item-target unit list: the unit's info, a label for the player or a
 * non-player unit, and a parameter title and value that depend on the item type. UpdateContent
 * resets the row's selectable state, rebinds the click handler, then calls ShowTargetParameter,
 * which may call SetDisable when the item cannot apply to this unit. Clicking a selectable row
 * passes the unit to the callback carried in the row data. A long tap on the face icon opens the
 * unit detail scene.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.UseTargetUnitsList
{
    [RequireComponent(typeof(UnitInfoGameObject))]
    [RequireComponent(typeof(Button))]
    public class UseTargetUnitsListItem : TableViewCell<UseTargetUnitsListItemVO>
    {
        /// <summary>
        /// Row data from UpdateContent; its callback is invoked on click, and its texture is passed
        /// to UnitInfoGameObject.
        /// </summary>
        private UseTargetUnitsListItemVO _useTargetUnitsListItemVO;

        public UnitVO UnitVO { get { return _unitVO; } }
        public ItemVO itemVO { get { return _itemVO; } }

        private UnitVO _unitVO;
        private ItemVO _itemVO;

        [SerializeField]
        private Action _updateAllcallBack;

        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _backImage;
        [SerializeField]
        private Text _labelText;
        [SerializeField]
        private Text _parameterTitleText;
        [SerializeField]
        private Text _parameterValue;
        [SerializeField]
        private GameObject _notSelectableTextGO;

        /// <summary>
        /// Checked when the button is clicked, not when the listener is added, so a SetDisable call
        /// later in UpdateContent still blocks the click.
        /// </summary>
        private bool _selectable = true;

        private void Awake()
        {
            // The long-tap handler reads _unitVO when it fires, so it follows whichever unit the
            // latest UpdateContent set. Returning from the detail scene reopens the target
            // selection with null item arguments.
            var lt = transform.FindDeep("UnitFaceIconSimple").GetComponent<LongTap>();
            lt.onLongTap += () =>
            {
                // ユニット詳細
                UnitDetailSceneController.Load(_unitVO, App.core.unitVOs,
                    ()=>ItemMenu.ItemMenuCommand.Instance.LoadSelectTarget(null, null, null, true));
            };
        }

        public override void UpdateContent(UseTargetUnitsListItemVO itemData)
        {
            // Reset first so that a disabled state from earlier data does not carry over when
            // UpdateContent runs again on the same cell.
            _selectable = true;
            _notSelectableTextGO.SetActive(false);

            _useTargetUnitsListItemVO = itemData;

            _unitVO = _useTargetUnitsListItemVO.unitVO;
            _itemVO = _useTargetUnitsListItemVO.itemVO;

            UnitInfoGameObject unitInfo = transform.GetComponent<UnitInfoGameObject>();
            unitInfo.SetData(this._unitVO, _useTargetUnitsListItemVO.texture);

            if (itemData.unitVO.player_unit_flg)
            {
                _labelText.text = "主人公";
            }
            else
            {
                _labelText.text = "式姫";
            }

            // Base color for a selectable row; SetDisable replaces it with white.
            _backImage.color = Utils.ConvertHexToColor(0xF5E778FF);
            // Removing the old listeners keeps repeated UpdateContent calls from stacking click
            // handlers.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                if (!_selectable)
                {
                    return;
                }

                _useTargetUnitsListItemVO.callback(this._unitVO);
            });

            ShowTargetParameter();
        }

        private void ShowTargetParameter()
        {
            // Attribute-exp items append a level suffix to the title. Doping-percent items use a
            // different color, with an empty title for the player unit and a notice text for other
            // units.
            if (_itemVO.item_type == ItemEntity.ITEM_TYPE_ATTR_EXP1)
            {
                _parameterTitleText.text = ItemVOExtension.GetItemTargetParameterTitle(_itemVO) + " Lv.";
                _parameterTitleText.color = Color.black;
            }
            else if (_itemVO.item_type == ItemEntity.ITEM_TYPE_DOPING_PERCENT)
            {
                _parameterTitleText.color = Utils.ConvertHexToColor(0xFF3030FF);
                if (_unitVO.player_unit_flg)
                {
                    _parameterTitleText.text = string.Empty;
                }
                else
                {
                    _parameterTitleText.text = "ランダムでボーナス値が上昇します";
                }
            }
            else
            {
                _parameterTitleText.text = ItemVOExtension.GetItemTargetParameterTitle(_itemVO);
                _parameterTitleText.color = Color.black;
            }

            // Each case writes the value and disables the row when the item cannot apply. That
            // happens for level items at or above the level cap, merit exp that is already full,
            // attribute level at max, doping-number items on non-player units, and doping-percent
            // or skill-book items on the player unit.
            switch (_itemVO.item_type)
            {
                case ItemEntity.ITEM_TYPE_CHANGE_LEVEL:
                    _parameterValue.text = _unitVO.exp + "/" + _unitVO.next_exp;
                    if (_unitVO.job_level >= _unitVO.level_cap)
                    {
                        SetDisable();
                    }
                    break;
                case ItemEntity.ITEM_TYPE_CHANGE_MERIT_EXP:
                    _parameterValue.text = _unitVO.merit_exp + "/" + _unitVO.merit_exp_max;
                    if (_unitVO.merit_exp >= _unitVO.merit_exp_max)
                    {
                        SetDisable();
                    }
                    break;
                case ItemEntity.ITEM_TYPE_ATTR_EXP1:
                    // The value reads as the level, a space, then exp over required exp: level 3
                    // with 40 of 100 gives "3 40/100".
                    int lv = _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr);
                    string str = "";
                    str += lv.ToString();
                    str += " ";
                    str += _unitVO.attr_exp(_itemVO.target_kind, _itemVO.exp_attr).ToString();
                    str += "/";
                    str += _unitVO.attr_req_exp(_itemVO.target_kind, _itemVO.exp_attr).ToString();
                    _parameterValue.text = str;

                    if (_unitVO.IsAttrLevelMax(_itemVO.target_kind, _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr)))
                    {
                        SetDisable();
                    }
                    break;
                case ItemEntity.ITEM_TYPE_DOPING_NUMBER:
                    _parameterValue.text = ItemVOExtension.GetDopingItemUnitValue(_itemVO, _unitVO).ToString();
                    if (!_unitVO.player_unit_flg)
                    {
                        SetDisable();
                    }
                    break;
                case ItemEntity.ITEM_TYPE_DOPING_PERCENT:
                    _parameterValue.text = "";
                    if (_unitVO.player_unit_flg)
                    {
                        SetDisable();
                    }
                    break;
                case ItemEntity.ITEM_TYPE_ACQUIRE_BOOK:
                    // The value combines the skill level sum with the item skill's current level
                    // label, or the not-learned text if the unit lacks that kind, e.g. "SLv:12 /
                    // <kind name> <level label>".
                    string skillLevelSumLabel = "SLv:" + (_unitVO.GetActiveAbilityLevelSum());

                    ActiveAbilityMasterVO ItemMasterVO = _itemVO.GetActiveAbilityMasterVO();
                    ActiveAbilityVO UnitActiveAblityVO = null;
                    string skillLevelInfoString = string.Empty;
                    // The first ability of the same kind wins.
                    foreach (ActiveAbilityVO activeAbilityVO in _unitVO.active_abilities)
                    {
                        if (activeAbilityVO.kind == ItemMasterVO.kind)
                        {
                            UnitActiveAblityVO = activeAbilityVO;
                            break;
                        }
                    }

                    if (UnitActiveAblityVO != null)
                    {
                        skillLevelInfoString = ItemMasterVO.kind_name + " " + UnitActiveAblityVO.level_label;                        
                    }
                    else
                    {
                        skillLevelInfoString = ItemMasterVO.kind_name + " 未習得";
                    }
                    
                    _parameterValue.text = skillLevelSumLabel + " / " + skillLevelInfoString;

                    if (_unitVO.player_unit_flg)
                    {
                        SetDisable();
                    }
                    break;
            }
        }

        /// <summary>
        /// Marks the row unselectable, shows the not-selectable text and turns the background
        /// white; the next UpdateContent undoes all three.
        /// </summary>
        private void SetDisable()
        {
            this._selectable = false;
            _notSelectableTextGO.SetActive(true);
            this._backImage.color = Color.white;
        }
    }
}
