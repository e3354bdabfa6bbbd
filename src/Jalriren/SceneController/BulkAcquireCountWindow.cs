/*
 * Lets the player choose how many copies of a skill-book item to use on one unit and previews the
 * resulting skill level and experience before confirming. Initialize sets up all state: it totals
 * the experience of other books already selected, finds any existing selection entry for this book
 * and the unit's current ability of the same kind, and reads how many of the item the player owns
 * as the upper limit. Every count button changes _count and calls UpdateCounts, which recomputes
 * the preview through SetVariableInfo and then sets button states. OnClickConfirmButton hands the
 * count and the selection list to the callback and closes the window.
 */
using Jalriren.UI;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Jalriren.SceneController
{

    public class BulkAcquireCountWindow : Jalriren.SceneController.WindowBase
    {
        [SerializeField]
        Scenes.ItemMenu.List.Window.SkillItemInfo _skillItemInfo;
        [SerializeField]
        GameObject _unitSkillInfoGO;
        [SerializeField]
        GameObject _isNotAcquiredGO;
        [SerializeField]
        GameObject _countUpButtonGO;
        [SerializeField]
        GameObject _countDownButtonGO;
        [SerializeField]
        GameObject _count10UpButtonGO;
        [SerializeField]
        GameObject _count10DownButtonGO;
        [SerializeField]
        Text _countText;
        /// <summary>
        /// Number of books to use; the buttons keep it between 0 and _possibleNum, and
        /// SetVariableInfo can lower it further when the total would pass level 10.
        /// </summary>
        int _count;
        /// <summary>
        /// Quantity of this item the player owns, read once in Initialize.
        /// </summary>
        int _possibleNum;
        /// <summary>
        /// Experience already contributed by other selected books, added on top of this book's own
        /// contribution.
        /// </summary>
        int _otherSkillBookExp;
        int _afterExp;
        int _afterLevel;
        List<ActiveAbilityVO>   _selectedAbilitiesList;
        ActiveAbilityVO _originalActiveAbilityVO;
        ActiveAbilityVO _afterActiveAbilityVO;
        UnitVO _unitVO;
        ItemVO _itemVO;
        ActiveAbilityMasterVO _masterVO;
        Texture _texture;
        Action<int,List<ActiveAbilityVO>>   _callback;
        /// <summary>
        /// Level to experience threshold table; the value stored at the book master's level is also
        /// used as the experience one copy grants.
        /// </summary>
        Dictionary<int, int> _expMasterDic;
        GameObject _variableInfoGO;
        Text _skillLevelFrom;
        GameObject _skillLevelArrowGO;
        Text _skillLevelTo;
        Text _expText;
        GameObject _increaseExpGaugeGO;
        GameObject _preExpGaugeGO;

        protected override void Awake() {
            base.Awake();
        }

        // 最大本数設定確定処理
        public void OnClickConfirmButton() {
            // Checks whether this book is already in the selection. An existing entry is the same
            // object SetVariableInfo already updated, so only a missing one is appended; with a
            // count of zero nothing is added and an existing entry stays in the list with exp 0.
            var ActiveAbility = _selectedAbilitiesList.Where(ability => ability.code == _masterVO.code).FirstOrDefault();
            if(_count != 0) {
                if(ActiveAbility == null) {
                    _selectedAbilitiesList.Add(this._afterActiveAbilityVO);
                }else {
                   ActiveAbility = this._afterActiveAbilityVO;
                }
            }
            // The callback and texture are cleared right after the call, so the window keeps no
            // reference to them while it closes.
            _callback(_count, _selectedAbilitiesList);
            _callback = null;
            _texture = null;
            AnimationClose();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="unitVO">Unit Data</param>
        /// <param name="itemVO">選択されたアイテム Data</param>
        /// <param name="currentCount">現在の値</param>
        public void Initialize(UnitVO unitVO, ItemVO itemVO, int currentCount, List<ActiveAbilityVO> selectedAbilitiesList, Texture texture, Action<int, List<ActiveAbilityVO>> callback) {
            _count = currentCount;
            _callback = callback;
            _unitVO = unitVO;
            _itemVO = itemVO;
            _masterVO = _itemVO.GetActiveAbilityMasterVO();
            // Resolved before SetStaticInfo runs, because that method looks up the level texts and
            // gauges beneath this object.
            _variableInfoGO = _unitSkillInfoGO.FindDeep("VariableInfo", true);
            _selectedAbilitiesList = selectedAbilitiesList;
            _expMasterDic = App.core.activeAbilityExpMasters;
            // A null selection is replaced by a new list, and that new list is what the callback
            // later receives.
            if (_selectedAbilitiesList == null) {
                _selectedAbilitiesList = new List<ActiveAbilityVO>();
            }
            _otherSkillBookExp = 0;
            // Example: the selection holds books with code A (exp 30) and B (exp 50) and this
            // window is for A; _otherSkillBookExp becomes 50.
            foreach (var skill in _selectedAbilitiesList.Where(skill => skill.code != _masterVO.code)) {
                _otherSkillBookExp += skill.exp;
            }
            _afterActiveAbilityVO = _selectedAbilitiesList.Where(ability => ability.code == _masterVO.code).FirstOrDefault();
            // Matched by kind; null means the unit does not have this ability yet, which sends
            // SetVariableInfo into its branch without previous experience.
            _originalActiveAbilityVO = _unitVO.active_abilities.Where(vo => vo.kind == _masterVO.kind).FirstOrDefault(); ;
            _texture = texture;
            _possibleNum = GetCurrentPosession();

            // SetStaticInfo must run before SetVariableInfo, since it caches the Text and gauge
            // objects that SetVariableInfo writes to.
            SetStaticInfo();
            SetVariableInfo();
            UpdateCounts();
        }

        /// <summary>
        /// 静的な情報をセットする
        /// </summary>
        private void SetStaticInfo() {
            _skillItemInfo.SetData(_itemVO);

            var skillIconAsset = this.GetComponent<Scenes.ExpeditionMenu.Battle.SkillIconAsset>();
            _unitSkillInfoGO.FindDeep("SkillIcon").GetComponent<RawImage>().texture = _texture;
            _unitSkillInfoGO.FindDeep("SkillIconFrame").GetComponent<RawImage>().texture = skillIconAsset.GetFrame(_masterVO.ability_kind, _masterVO.target_kind);
            _unitSkillInfoGO.FindDeep("SkillName").GetComponent<Text>().text = _masterVO.name;
            _skillLevelFrom = _variableInfoGO.FindDeep("SkillLevelFrom").GetComponent<Text>();
            _skillLevelArrowGO = _variableInfoGO.FindDeep("Arrow");
            _skillLevelTo = _variableInfoGO.FindDeep("SkillLevelTo").GetComponent<Text>();
            _expText = _variableInfoGO.FindDeep("ExpText").GetComponent<Text>();
            _increaseExpGaugeGO = _variableInfoGO.FindDeep("ExpImage");
            _preExpGaugeGO = _variableInfoGO.FindDeep("PreExpImage");
        }

        /// <summary>
        /// スキルの能力に応じて変わる値を表示する
        /// </summary>
        private void SetVariableInfo() {
            var levelUpped = false;
            _afterLevel = 0;
            _afterExp = 0;
            // When this book was not selected yet, a new ability object is filled from the master
            // data; later recalculations reuse it because the field is no longer null.
            if (_afterActiveAbilityVO == null) {
                _afterActiveAbilityVO = new ActiveAbilityVO();
                _afterActiveAbilityVO.kind = _masterVO.kind;
                _afterActiveAbilityVO.kind_name = _masterVO.kind_name;
                _afterActiveAbilityVO.code = _masterVO.code;
                _afterActiveAbilityVO.icon_name = _masterVO.icon_name;
                _afterActiveAbilityVO.magic_flg = _masterVO.magic_flg;
            }
            // Experience from this book is count times the per-copy value, e.g. 3 copies at 40
            // each give 120.
            _afterActiveAbilityVO.exp = _count * _expMasterDic[_masterVO.level];

            // For an ability the unit already has, its current exp joins the other books' exp and
            // this book's exp in one total.
            if (_originalActiveAbilityVO != null) {
                _afterExp += _otherSkillBookExp;
                _afterExp += _afterActiveAbilityVO.exp;
                _afterExp += _originalActiveAbilityVO.exp;
                // Thresholds are walked in ascending order, keeping the last level the total
                // reaches; e.g. with {1:0, 2:100, 3:250} a total of 180 gives level 2. If no
                // threshold is reached, the level stays 0.
                foreach (var pair in _expMasterDic.OrderBy(pair => pair.Value)) {
                    if (pair.Value <= _afterExp) {
                        _afterLevel = pair.Key;
                    }
                }
                // Level 10 is the cap: experience beyond its threshold is turned back into whole
                // copies and removed from _count. E.g. threshold 1000, total 1130, 40 per copy:
                // overCount is 3 (130/40 truncated), _count drops by 3 and the total is set to
                // exactly 1000.
                if (_afterLevel == 10 && _afterExp > _expMasterDic[_afterLevel]) {
                    var overExp = (double)(_afterExp - _expMasterDic[_afterLevel]);
                    var overCount = (int)(overExp / (double)_expMasterDic[_masterVO.level]);
                    _afterExp = _expMasterDic[_afterLevel];
                    _count -= overCount;
                    _afterActiveAbilityVO.exp = _count * _expMasterDic[_masterVO.level];
                }
                _skillLevelFrom.text = _originalActiveAbilityVO.level_label;
                // The target level and arrow appear only when the new level is higher than the
                // ability's current level.
                if (_afterLevel > _originalActiveAbilityVO.level) {
                    levelUpped = true;
                    _skillLevelTo.text = "Lv." + _afterLevel.ToString();
                    _skillLevelTo.gameObject.SetActive(true);
                    _skillLevelArrowGO.SetActive(true);
                } else {
                    _skillLevelTo.gameObject.SetActive(false);
                    _skillLevelArrowGO.SetActive(false);
                }
            } else {
                // Same calculation without any earlier experience; the single level label shows
                // the resulting level and the arrow and target stay hidden.
                _afterExp += _otherSkillBookExp;
                _afterExp += _afterActiveAbilityVO.exp;
                foreach (var pair in _expMasterDic.OrderBy(pair => pair.Value)) {
                    if (pair.Value <= _afterExp) {
                        _afterLevel = pair.Key;
                    }
                }
                if (_afterLevel == 10 && _afterExp > _expMasterDic[_afterLevel]) {
                    var overExp = (double)(_afterExp - _expMasterDic[_afterLevel]);
                    var overCount = (int)(overExp / (double)_expMasterDic[_masterVO.level]);
                    _afterExp = _expMasterDic[_afterLevel];
                    _count -= overCount;
                    _afterActiveAbilityVO.exp = _count * _expMasterDic[_masterVO.level];
                }
                _skillLevelFrom.text = "Lv." + _afterLevel.ToString();
                _skillLevelTo.gameObject.SetActive(false);
                _skillLevelArrowGO.SetActive(false);
                // When nothing would be gained, the level and experience block is swapped for the
                // not-acquired indicator.
                if (_originalActiveAbilityVO == null && _afterExp == 0 && _count == 0) {
                    _variableInfoGO.SetActive(false);
                    _isNotAcquiredGO.SetActive(true);
                } else {
                    _variableInfoGO.SetActive(true);
                    _isNotAcquiredGO.SetActive(false);
                }
            }

            {
                // fill is progress inside the resulting level toward the next one; e.g. level 2 at
                // 100, level 3 at 250 and a total of 180 give (180-100)/150, about 0.53. At level
                // 0, or at a level with no next entry in the table, fill stays 0.
                float fill = 0;
                float preFill = 0;
                if (_afterLevel != 0) {
                    if (_expMasterDic.Keys.Contains(_afterLevel + 1)) {
                        fill =  (float)(_afterExp - _expMasterDic[_afterLevel]) / (float)(_expMasterDic[_afterLevel + 1] - _expMasterDic[_afterLevel]);
                    }
                    // The earlier-progress gauge is filled only when the level does not change;
                    // after a level-up it stays 0.
                    if (levelUpped == false && _originalActiveAbilityVO != null && _expMasterDic.Keys.Contains(_originalActiveAbilityVO.level + 1)) {
                        preFill = (float)(_originalActiveAbilityVO.exp - _expMasterDic[_originalActiveAbilityVO.level]) / (float)(_expMasterDic[_originalActiveAbilityVO.level + 1] - _expMasterDic[_originalActiveAbilityVO.level]);
                    }
                }
                _increaseExpGaugeGO.GetComponent<Image>().fillAmount = fill;
                _preExpGaugeGO.GetComponent<Image>().fillAmount = preFill;

                // Shows the experience still needed for the next level, or 0 when the table has no
                // next level.
                if(!_expMasterDic.Keys.Contains(_afterLevel + 1)) {
                    _expText.text = "0";
                }else {
                    _expText.text = (_expMasterDic[_afterLevel + 1] - _afterExp).ToString();
                }
            }

        }

        /// <summary>
        /// Scans every important item and keeps the last one whose code matches this item; returns
        /// 0 when the player owns none.
        /// </summary>
        private int GetCurrentPosession() {
            ItemVO haveItem = null;
            foreach (var importantItemVO in App.core.importantItemVOs) {
                if (importantItemVO.code == _itemVO.code) {
                    haveItem = importantItemVO;
                }
            }
            if (haveItem != null) {
                return haveItem.num;
            }
            return 0;
        }

        /// <summary>
        /// 最大本数設定数 + 1のコールバック
        /// </summary>
        public void OnClickCountUp() {
            // At the owned limit the press is ignored and nothing is recalculated.
            if (_count < _possibleNum) {
                _count++;
                UpdateCounts();
            }
        }
        /// <summary>
        /// 最大本数設定数 + 10のコールバック
        /// </summary>
        public void OnClickCount10Up() {
            // Adding 10 clamps to the owned quantity, e.g. owning 25 with a count of 18 gives 25;
            // SetVariableInfo may still lower it past level 10.
            if (_count + 10 <= _possibleNum) {
                _count += 10;
            } else {
                _count = _possibleNum;
            }
            UpdateCounts();
        }
        /// <summary>
        /// 最大本数設定数 -1のコールバック
        /// </summary>
        public void OnClickCountDown() {
            if (_count > 0) {
                _count--;
                UpdateCounts();
            }
        }
        /// <summary>
        /// 最大本数設定数 -10のコールバック
        /// </summary>
        public void OnClickCount10Down() {
            // Subtracting 10 clamps at zero, e.g. a count of 7 becomes 0.
            if (_count - 10 >= 0) {
                _count -= 10;
            } else {
                _count = 0;
            }
            UpdateCounts();
        }

        private void UpdateCounts() {
            // The preview is recomputed first because it may reduce _count, so the text and button
            // states below use the adjusted value.
            SetVariableInfo();
            _countText.text = _count.ToString();
            // Red marks that the count has reached the owned quantity.
            if (_count == _possibleNum) {
                _countText.color = Color.red;
            } else {
                _countText.color = Color.black;
            }
            if (_count == 0) {
                _countDownButtonGO.GetComponent<Button>().interactable = false;
                _count10DownButtonGO.GetComponent<Button>().interactable = false;
            } else {
                _countDownButtonGO.GetComponent<Button>().interactable = true;
                _count10DownButtonGO.GetComponent<Button>().interactable = true;
            }
            // The increase buttons are disabled at the owned limit or once the preview reaches
            // level 10, since further copies would be trimmed away again.
            if (_count == _possibleNum || _afterLevel == 10) {
                _countUpButtonGO.GetComponent<Button>().interactable = false;
                _count10UpButtonGO.GetComponent<Button>().interactable = false;
            } else {
                _countUpButtonGO.GetComponent<Button>().interactable = true;
                _count10UpButtonGO.GetComponent<Button>().interactable = true;
            }
        }

        protected override void Dispose() {
            base.Dispose();
            GameObject.Destroy(this.gameObject);
        }

    }
}
