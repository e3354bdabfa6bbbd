/*
 * Places the two carrier parties' units into a strip of Face slots that the player can open, page
 * through and close. Init or UpdateCarrierLists builds two four-slot arrays, one for party index 1
 * and one for party index 2. Opening the list fills the Face children from both arrays. The arrows
 * slide the strip between the two halves, and a per-frame lerp eases it into place while the frame
 * is visible. Closing resets the faces, stores the current party on the battle field and saves.
 * Init must run before the first open, because OpenCarrierList reads both arrays.
 */
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Jalriren.Battle.Solo;

namespace Scenes.ExpeditionMenu.Solo
{
    public class FieldCarrier : MonoBehaviour
    {
        /// <summary>
        /// Values for _pos_state, which records the half of the strip in view: ONE shows the first
        /// party, TWO shows the second.
        /// </summary>
        const int POS_STATE_NONE = 0;
        const int POS_STATE_ONE  = 1;
        const int POS_STATE_TWO  = 2;
        [SerializeField]
        Button     carrierButton;
        [SerializeField]
        Button     carrierCloseButton;
        [SerializeField]
        Text       carrierLabel;
        [SerializeField]
        GameObject carrierFrameGO;
        [SerializeField]
        GameObject faceListGO;
        [SerializeField]
        Button     leftArrow;
        [SerializeField]
        Button     rightArrow;

        /// <summary>
        /// Set only in the two-carrier branch of Start, which is also the only branch that wires
        /// the arrows that move the strip.
        /// </summary>
        RectTransform _rtFaceList;
        Vector2       _orgFaceListPosition;
        Vector2       _toFaceListPosition;
        int           _pos_state = POS_STATE_ONE;
        bool          _lockedInput = false;

        /// <summary>
        /// Locking input while the list is open closes it at once, so the close-time store and save
        /// still run.
        /// </summary>
        public bool lockedInput { get { return _lockedInput; } set {
            _lockedInput = value;
            if (_lockedInput && carrierFrameGO.activeSelf) { CloseCarrierList(); }
        } }

        /// <summary>
        /// Each array has four entries indexed by slot position, and slots with no matching unit
        /// stay null.
        /// </summary>
        private FieldMapUnitVO[] _carrier1List;
        private FieldMapUnitVO[] _carrier2List;

        SoloBattleField _soloBattleField;

        private void Start()
        {
            // The player's carrier count decides the setup: with none, every control is hidden;
            // with one, only open and close are wired; with two, the arrows and the sliding strip
            // are wired as well.
            switch (App.core.playerVO.carrier) {
            case PlayerVO.CARRIER_STATUS_NONE:
                carrierButton.gameObject.SetActive(false);
                carrierCloseButton.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(false);
                rightArrow.gameObject.SetActive(false);
                break;
            case PlayerVO.CARRIER_STATUS_ONE:
                carrierButton.onClick.AddListener(OnClick);
                // Open and close share OnClick, which toggles based on whether the frame is
                // visible.
                carrierCloseButton.onClick.AddListener(OnClick);
                leftArrow.gameObject.SetActive(false);
                rightArrow.gameObject.SetActive(false);
                break;
            case PlayerVO.CARRIER_STATUS_TWO:
                carrierButton.onClick.AddListener(OnClick);
                carrierCloseButton.onClick.AddListener(OnClick);
                leftArrow.onClick.AddListener(OnClickLeftArrow);
                rightArrow.onClick.AddListener(OnClickRightArrow);
                _rtFaceList = faceListGO.GetComponent<RectTransform>();
                _orgFaceListPosition = _rtFaceList.anchoredPosition;
                _toFaceListPosition = _orgFaceListPosition;
                // Each frame the strip covers a fraction Time.deltaTime * 10 of the remaining
                // distance, about 0.17 at 60 fps. It therefore eases toward _toFaceListPosition
                // instead of jumping.
                this.UpdateAsObservable()
                        .Where(_ => carrierFrameGO.activeSelf)
                        .Subscribe(_ => {
                            _rtFaceList.anchoredPosition = Vector2.Lerp(_rtFaceList.anchoredPosition,
                                                            _toFaceListPosition, Time.deltaTime * 10f);
                        })
                        .AddTo(this);
                break;
            }
        }

        private void OnClick()
        {
            Debug.Log("FieldCarrier.OnClick called");
            if (_lockedInput) { return; }
            if (carrierFrameGO.activeSelf) {
                CloseCarrierList();
            } else {
                OpenCarrierList();
            }
        }

        private void OnClickLeftArrow()
        {
            Debug.Log("FieldCarrier.OnClickLeftArrow");
            ChangeCurrentCarrier(POS_STATE_ONE);
        }

        private void OnClickRightArrow()
        {
            Debug.Log("FieldCarrier.OnClickRightArrow");
            ChangeCurrentCarrier(POS_STATE_TWO);
        }

        /// <summary>
        /// Hides the frame after building the lists, so the panel always starts closed.
        /// </summary>
        public void Init(SoloBattleField soloBattleField, List<PartyVO> partyVOList,
                            List<FieldMapUnitVO> fieldMapUnitVOList)
        {
            _soloBattleField = soloBattleField;
            UpdateCarrierLists(partyVOList, fieldMapUnitVOList);
            carrierFrameGO.SetActive(false);
        }

        public void UpdateCarrierLists(List<PartyVO> partyVOList, List<FieldMapUnitVO> fieldMapUnitVOList)
        {
            _carrier1List = InitCarrierList(partyVOList, fieldMapUnitVOList, 1);
            _carrier2List = InitCarrierList(partyVOList, fieldMapUnitVOList, 2);
        }

        /// <summary>
        /// Returns null when no Face child carries that slot number.
        /// </summary>
        public Face FindSlot(int slotNo)
        {
            return faceListGO.GetComponentsInChildren<Face>()
                .FirstOrDefault(f => f.slotNo == slotNo);
        }

        /// <summary>
        /// Builds a four-slot array from the party's unit info, which maps unit id to slot
        /// position. For example, {12:0, 30:2} with matching units 12 and 30 gives [unit12, null,
        /// unit30, null]. A missing party gives all nulls.
        /// </summary>
        private FieldMapUnitVO[] InitCarrierList(List<PartyVO> partyVOList,
                                            List<FieldMapUnitVO> fieldMapUnitVOList, int party_index)
        {
            PartyVO partyVO = partyVOList.FirstOrDefault(vo => vo.index == party_index);
            var resultList = new FieldMapUnitVO[4];
            if (partyVO == null) { return resultList; }
            Dictionary<int, int> unitData = partyVO.GetUnitInfo();
            foreach (FieldMapUnitVO fieldMapUnitVO in fieldMapUnitVOList) {
                // Units whose currentPartyIndex is not zero are skipped and never placed in a
                // slot.
                if (fieldMapUnitVO.currentPartyIndex != 0) {
                    continue;
                }
                unitData.ForEach(unit => {
                    if (fieldMapUnitVO.id == unit.Key) {
                        resultList[unit.Value] = fieldMapUnitVO;
                    }
                });
            }
            return resultList;
        }

        /// <summary>
        /// Any state other than ONE or TWO logs an error and falls back to the first list.
        /// </summary>
        FieldMapUnitVO[] GetCurrentCarrier()
        {
            if (_pos_state == POS_STATE_ONE) {
                return _carrier1List;
            } else if (_pos_state == POS_STATE_TWO) {
                return _carrier2List;
            }
            Debug.logger.LogError("FieldCarrier.GetCurrentCarrier", "unknown pos_state:" + _pos_state);
            return _carrier1List;
        }

        private void UpdateArrowState(int pos_state)
        {
            // On the first half only the right arrow is shown, and on the second half only the
            // left arrow. Any other state hides both arrows.
            if (pos_state == POS_STATE_ONE) {
                rightArrow.gameObject.SetActive(true);
                leftArrow.gameObject.SetActive(false);
            } else if (pos_state == POS_STATE_TWO) {
                rightArrow.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(true);
            } else {
                rightArrow.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(false);
            }
        }

        private void OpenCarrierList()
        {
            carrierFrameGO.SetActive(true);
            // Each Face is filled before the frame is used. With two four-entry lists, the faces
            // get slot numbers 5 to 8 and then 9 to 12. This needs at least eight Face children
            // under faceListGO.
            Face.ignoreDragEvent = false;
            var faces = faceListGO.GetComponentsInChildren<Face>();
            int length1 = _carrier1List.Length;
            for (int i = 0; i < length1; i++) {
                faces[i].Initialize(_soloBattleField, _carrier1List[i]);
                faces[i].SetSlotNo( i + 5 );
            }
            for (int i = 0; i < _carrier2List.Length; i++) {
                faces[ i + length1 ].Initialize(_soloBattleField, _carrier2List[i]);
                faces[ i + length1 ].SetSlotNo(i + length1 + 5);
            }
            carrierCloseButton.gameObject.SetActive(true);
            carrierButton.gameObject.SetActive(false);
            // Arrow visibility is restored only for two-carrier players, because the arrows stay
            // hidden otherwise.
            if (App.core.playerVO.carrier == PlayerVO.CARRIER_STATUS_TWO) { UpdateArrowState(_pos_state); }
        }

        private void ChangeCurrentCarrier(int pos_state)
        {
            _pos_state = pos_state;
            if (_pos_state == POS_STATE_TWO) {
                carrierLabel.text = "弐";
                // The second half sits 640 units to the right, so the strip's target moves 640
                // left. The lerp in Start animates the move.
                _toFaceListPosition = new Vector2(_orgFaceListPosition.x - 640f,
                                                  _orgFaceListPosition.y);
            } else {
                carrierLabel.text = "壱";
                _toFaceListPosition = _orgFaceListPosition;
            }
            UpdateArrowState(pos_state);
        }

        private void CloseCarrierList()
        {
            carrierFrameGO.SetActive(false);
            // Resets the faces, then persists any changes: the current party is stored on the
            // battle field before the save data is written.
            Face.InitializeFace();
            carrierButton.gameObject.SetActive(true);
            carrierCloseButton.gameObject.SetActive(false);
            _soloBattleField.StoreCurrentPartyVO();
            SavableSingleton<SaveData>.Instance.Save();
        }
    }
}
