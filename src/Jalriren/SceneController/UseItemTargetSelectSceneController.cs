/*
 * Lets the player choose which unit receives an item. The item comes in through Initialize. On
 * each entry the item panel is filled and the unit list is rebuilt from all units, sorted with
 * UnitSortWindow.SortBy by the type the sort button last reported. For player-only items,
 * non-player units are skipped. Each remaining entry gets the unit's face texture and a click
 * handler that opens either the skill-item or the general use confirmation.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.ItemMenu.UseTargetUnitsList;
using Scenes.ItemMenu;

namespace Jalriren.SceneController {
    public class UseItemTargetSelectSceneController : SceneControllerBase {
        /// <summary>
        /// Set through Initialize; SetItemInfo and the list builder both read it, so it must be set
        /// before entry.
        /// </summary>
        ItemVO _itemVO;

        [SerializeField]
        private GameObject _itemInfoGO;

        [SerializeField]
        private UseTargetUnitsListScrollView _useTargetUnitsListScrollView;

        [SerializeField]
        private UnitSortButton _unitSortButton;

        /// <summary>
        /// Starts at 0 and is replaced each time the sort button reports a type.
        /// </summary>
        private int _currentSortType;
        private List<UnitVO> _unitVOs;

        public override string sceneName {
            get {
                return "UseItemTargetSelect";
            }
        }

        public override string explainText {
            get {
                return string.Empty;
            }
        }

        protected override void Awake() {
            base.Awake();

            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("UseItemList");
            };

            _unitSortButton.Initialize(OnClickSortTypeButtonCallBack);

            onBeforeEnter += () =>
            {
                // The item panel is filled before the list because both read _itemVO, and the list
                // is rebuilt on every entry.
                SetItemInfo();
                UpdateScrollView();
            };
        }

        public void Initialize(ItemVO itemVO) {
            _itemVO = itemVO;
        }

        private void SetItemInfo() {
            _itemInfoGO.GetComponent<ItemInfoGameObject>().SetData(_itemVO);
        }

        private void UpdateScrollView() {
            var tmpUnitVOs = GetUnitVOs();
            List<UseTargetUnitsListItemVO>
            tmpUseTargetUnitsListItemVOs = BuildUseTargetUnitsListItemVOs(tmpUnitVOs);
            _useTargetUnitsListScrollView.Init(tmpUseTargetUnitsListItemVOs);
        }

        private List<UseTargetUnitsListItemVO> BuildUseTargetUnitsListItemVOs(List<UnitVO> unitVOs) {
            var tmpUseTargetUnitsListItemVOs = new List<UseTargetUnitsListItemVO>();

            foreach (var unitVO in unitVOs) {
                // With item_type 101, only units whose player_unit_flg is set are listed; for
                // every other item type, all units are listed.
                if (_itemVO.item_type == 101 && !unitVO.player_unit_flg) { // プレイヤーのみ使用可能
                    continue;
                }

                var tmpUseTargetUnitsListItemVO = new UseTargetUnitsListItemVO();
                tmpUseTargetUnitsListItemVO.unitVO = unitVO;
                tmpUseTargetUnitsListItemVO.itemVO = _itemVO;
                // The face texture is looked up by the path that BuildLoadAsseBundleNameList added
                // for each unit in App.core.unitVOs, the same source that GetUnitVOs reads.
                tmpUseTargetUnitsListItemVO.texture =
                        assetBundleNameToAssetMap[unitVO.face_icon_image_path] as Texture2D;

                // スキルアイテム向けパターン
                if (_itemVO.item_type == 190) {
                    tmpUseTargetUnitsListItemVO.callback = OnClickCaseOfSkillItem;
                } else {
                    // Item type 190 routes clicks to the skill-item confirmation; every other type
                    // uses the general unit confirmation.
                    tmpUseTargetUnitsListItemVO.callback = OnClickTargetUnit;
                }

                tmpUseTargetUnitsListItemVOs.Add(tmpUseTargetUnitsListItemVO);
            }

            return tmpUseTargetUnitsListItemVOs;
        }

        public List<UnitVO> GetUnitVOs() {
            var tmpUnitVOs = new List<UnitVO>();
            // A new list is built, so whatever SortBy does to it leaves the order of
            // App.core.unitVOs as is.
            tmpUnitVOs.AddRange(App.core.unitVOs);

            return UnitSortWindow.SortBy(_currentSortType, tmpUnitVOs);
        }

        public void OnClickSortTypeButtonCallBack(int sortType) {
            // The new type is stored first because GetUnitVOs reads it during the rebuild.
            _currentSortType = sortType;
            UpdateScrollView();
        }

        private void OnClickTargetUnit(UnitVO unitVO) {
            ItemMenuCommand.Instance.LoadConfirmToUseItemToUnit(_itemVO, unitVO, null);
        }

        private void OnClickCaseOfSkillItem(UnitVO unitVO) {
            ItemMenuCommand.Instance.LoadConfirmUseSkillItemToUnit(_itemVO, unitVO, null);
        }

        /// <summary>
        /// アプリ中からこのシーンに遷移する際には以下でロードしなければ落ちてしまうので、必ずこれを呼ぶように変更した
        /// </summary>
        public void BuildLoadAsseBundleNameList() {
            App.core.unitVOs.ForEach((UnitVO unitVO) =>
            {
                // Each unit's face icon path is added, so the list has a texture request for every
                // unit it can show.
                loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
            });
        }

        protected override void OnQuitCompleteLocal() {
            this.Dispose();
        }

        public override void Dispose() {
            base.Dispose();
        }
    }
}
