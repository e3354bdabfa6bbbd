/*
 * Handles choosing up to MATERIAL_UNIT_MAX material units to feed into a base unit. Taps toggle
 * units in a selection list, and a counter text shows the count. The decide button is enabled only
 * while at least one unit is selected. Each icon's overlay blocks the base unit, traveling,
 * partner, party, locked and player units, and blocks every unselected unit once the limit is
 * reached. Deciding sorts the selection by job_code, asks the compose proxy for an estimate, and
 * hands the selection and the estimate to BeforeCompose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using UniLinq;
using System.Diagnostics.CodeAnalysis;

namespace Jalriren.SceneController
{
    [SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase", Justification = "iOS ONLY project.")]
    public class ComposeMaterialUnitSelectSceneController : UnitListSceneController
    {
        /// <summary>
        /// Selection cap. It is checked on add, it colors the counter, and reaching it or leaving
        /// it triggers a full icon refresh.
        /// </summary>
        public const int MATERIAL_UNIT_MAX = 10;

        private UnitVO _baseUnitVO;
        /// <summary>
        /// Current selection. After Initialize this is the caller's own list object, so adds and
        /// removes here also change that list.
        /// </summary>
        private List<UnitVO> _selectlist;
        private List<PartyVO> _partyVOList;
        /// <summary>
        /// Selection count as of the previous tap. It lets the click handler see that the count has
        /// just dropped below the cap.
        /// </summary>
        private int _selectNum;

        [SerializeField] private Text _selectUnitNum;
        [SerializeField] private ColorOutlinedTextButton _decideButton;

        public UnitVO baseUnitVO {
            get { return _baseUnitVO; }
            set { _baseUnitVO = value; }
        }
        public override string sceneName
        {
            get { return "ComposeMaterialUnitSelect"; }
        }
        public override string explainText
        {
            get { return string.Empty; }
        }
        protected override void Awake()
        {
            base.Awake();
            _selectlist = new List<UnitVO>();
            _partyVOList = new List<PartyVO>();
            // Stays disabled until SetSelectUnitNum sees a count above zero.
            _decideButton.interactable = false;
        }

        /// <summary>
        /// Initialize keeps the list reference it is given rather than a copy. Both the counter and
        /// _selectNum start from that list's count.
        /// </summary>
        public void Initialize(UnitVO baseUnitVO, List<UnitVO> materialUnitVOs, List<PartyVO> partyVOList = null)
        {
            _baseUnitVO = baseUnitVO;
            _selectlist = materialUnitVOs;
            SetSelectUnitNum(_selectlist.Count);
            _selectNum = _selectlist.Count;
            // A null party list keeps the empty list from Awake, so the partner check in
            // CheckAndSetIconDisable never matches.
            if (partyVOList != null) _partyVOList = partyVOList;
        }

        /// <summary>
        /// Going back rebuilds BeforeCompose from the base unit alone, so the current selection is
        /// not passed on.
        /// </summary>
        protected override void SetReturnEvent()
        {
            SceneLoader.Instance.LoadSceneAsync(
                "BeforeCompose",
                (controller) =>
                {
                    var beforeComposeSceneController = controller as BeforeComposeSceneController;
                    beforeComposeSceneController.BuildLoadAsseBundleNameList(_baseUnitVO, null, null);
                },
                (controller) =>
                {
                    var beforeComposeSceneController = controller as BeforeComposeSceneController;
                    beforeComposeSceneController.Initialize(_baseUnitVO);
                }
            );
        }

        protected override void SetOnClickEvent(UnitFaceIcon unitFaceIcon)
        {
            // A tap removes a selected unit, or adds an unselected one only while below the cap;
            // at the cap a new tap changes nothing. The icon list is refreshed only when the count
            // is at the cap now or was at it before. For example, 9 to 10 refreshes so the others
            // get blocked, and 10 to 9 refreshes so they are unblocked again; 3 to 4 does not
            // refresh.
            unitFaceIcon.onClick += () =>
            {
                if (_selectlist.Contains(unitFaceIcon.unitVO))
                {
                    _selectlist.Remove(unitFaceIcon.unitVO);
                    unitFaceIcon.SetUnitIconSelect(false);
                }
                else if (_selectlist.Count < ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX)
                {
                    _selectlist.Add(unitFaceIcon.unitVO);
                    unitFaceIcon.SetUnitIconSelect(true);
                }
                SetSelectUnitNum(_selectlist.Count);
                if (_selectlist.Count == ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX
                    || _selectNum == ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX) 
                {
                    UpdateUnitIconsList();
                }
                _selectNum = _selectlist.Count;
            };
        }

        protected override void SetOnLongTapEvent(UnitFaceIcon unitFaceIcon)
        {
            // A long tap opens the unit detail view with this scene's units. The return callback
            // reloads this scene and runs CheckLock after the load.
            unitFaceIcon.onLongTap += () =>
            {
                UnitDetailSceneController.Load(
                    unitFaceIcon.unitVO,
                    GetUnitVOs(),
                    // onReturn: 潜在能力取得合体画面からユニット詳細に飛んで戻ってきた場合のみ読み込まれる初期化セット
                    () => SceneLoader.Instance.LoadSceneAsync(
                        this.sceneName,
                        controller =>
                        {
                            var composeMaterialUnitSelectSceneController = controller as ComposeMaterialUnitSelectSceneController;
                            composeMaterialUnitSelectSceneController.BuildLoadAsseBundleNameList();
                        },
                        controller =>
                        {
                            var composeMaterialUnitSelectSceneController = controller as ComposeMaterialUnitSelectSceneController;
                            composeMaterialUnitSelectSceneController.CheckLock();
                        }
                    ),
                    true
                );
            };
        }

        public void OnClickDecideButton()
        {
            // The selection is replaced by a new list sorted by job_code before it is sent to
            // Confirm and handed to BeforeCompose.
            _selectlist = _selectlist.OrderBy((a) => a.job_code).ToList();
            App.proxy.composeProxy.Confirm(_baseUnitVO, _selectlist, (estimateUnitVO, meritExpBonus) =>
            {
                SceneLoader.Instance.LoadSceneAsync(
                    "BeforeCompose",
                    (controller) =>
                    {
                        var beforeComposeSceneController = controller as BeforeComposeSceneController;
                        beforeComposeSceneController.BuildLoadAsseBundleNameList(_baseUnitVO, _selectlist, estimateUnitVO);
                        // First() needs a non-empty list. This holds here because the decide
                        // button is only interactable when the count is above zero.
                        beforeComposeSceneController.BuildLoadAsseBundleNameList(_selectlist.First(), null, null);
                    },
                    (controller) =>
                    {
                        var beforeComposeSceneController = controller as BeforeComposeSceneController;
                        beforeComposeSceneController.AfterSelectMaterialUnitVO(_selectlist, estimateUnitVO);
                    }
                );
            });
        }

        private void SetSelectUnitNum(int num)
        {
            // At the cap the count is wrapped in yellow rich-text color, for example
            // "<color=#ffff00ff>10</color>/10"; otherwise it reads plainly, such as "3/10".
            if (num == ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX) _selectUnitNum.text = "<color=#ffff00ff>" + num.ToString() + "</color>/" + ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX;
            else _selectUnitNum.text = num.ToString() + "/" + ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX;

            // This is the only place the decide button is re-enabled after Awake disables it.
            if (num > 0) _decideButton.interactable = true;
            else _decideButton.interactable = false;
        }

        public void CheckLock()
        {
            // Drops every selected unit whose deletion_lock is set, then refreshes the counter and
            // the button.
            _selectlist.RemoveAll(a => a.deletion_lock);
            SetSelectUnitNum(_selectlist.Count);
        }

        protected override void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
        {
            // The overlay is cleared first. The else-if chain then applies at most one label, with
            // the first matching condition winning: base, traveling or returnable, partner, party,
            // lock, player, then the blank block at the cap.
            unitFaceIcon.SetOverTextActive(string.Empty, false, true);
            //ベース式姫は選択不可
            if (unitFaceIcon.unitVO.id == _baseUnitVO.id) unitFaceIcon.SetOverTextActive("ベース式姫", true, false);
            else if (unitFaceIcon.unitVO.traveling || unitFaceIcon.unitVO.returnable) unitFaceIcon.SetOverTextActive("修行中", true, false);
            //パートナーは選択不可
            else if (_partyVOList.Count > 0 && unitFaceIcon.unitVO.id == _partyVOList[0].support_unit_id) unitFaceIcon.SetOverTextActive("相棒", true, false);
            else if (unitFaceIcon.unitVO.in_party) unitFaceIcon.SetOverTextActive("討伐隊", true, false);
            else if (unitFaceIcon.unitVO.deletion_lock) unitFaceIcon.SetOverTextActive("ロック中", true, false);
            else if (unitFaceIcon.unitVO.player_unit_flg) unitFaceIcon.SetOverTextActive("主人公", true, false);
            else if (_selectlist.Count == ComposeMaterialUnitSelectSceneController.MATERIAL_UNIT_MAX && !_selectlist.Contains(unitFaceIcon.unitVO)) unitFaceIcon.SetOverTextActive(string.Empty, true, false);

            //アイコンが緑色だった場合に、深紅や木霊に変更されて選択不可になった時に消去
            if (_selectlist.Contains(unitFaceIcon.unitVO))
            {
                // A selected unit stays highlighted only while its icon reports it selectable.
                // Otherwise it leaves the selection and the counter is updated at once.
                if (unitFaceIcon.GetSelectable()) unitFaceIcon.SetUnitIconSelect(true);
                else
                {
                    _selectlist.Remove(unitFaceIcon.unitVO);
                    unitFaceIcon.SetUnitIconSelect(false);
                    SetSelectUnitNum(_selectlist.Count);
                }
            }
        }
    }
}
