/*
 * Shows a swap panel of units from the two waiting parties, party indices 1 and 2, laid out as two
 * halves of one face list that the arrows scroll between. Start hides the carrier button and
 * registers no listeners when BaseBattle.isEnableSwapUnit is false. Init must run before the panel
 * is opened, because OpenCarrierList reads both unit arrays that Init builds. _pos_state records
 * which half is shown and drives both the list's anchored position and which arrow is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.UI;



namespace Jalriren.Battle.UI {
    public class BattleCarrier : MonoBehaviour {

        const int POS_STATE_NONE = 0;
        const int POS_STATE_ONE = 1;
        const int POS_STATE_TWO = 2;



        [SerializeField] Button carrierButton;
        [SerializeField] Text carrierLabel;
        [SerializeField] GameObject carrierFrameGO;
        [SerializeField] GameObject faceListGO;
        [SerializeField] Button leftArrow;
        [SerializeField] Button rightArrow;

        Jalriren.Battle.Unit.OwnBattleUnit[] _carrier1List;
        Jalriren.Battle.Unit.OwnBattleUnit[] _carrier2List;
        Jalriren.Battle.UI.FaceManager _faceManager;


        /// <summary>
        /// Only POS_STATE_ONE and POS_STATE_TWO are handled; any other value logs an error in
        /// GetCurrentCarrier and hides both arrows.
        /// </summary>
        int _pos_state = POS_STATE_ONE;

        void Start() {

            if (BaseBattle.isEnableSwapUnit == false) {
                if (carrierButton != null) {
                    carrierButton.gameObject.SetActive(false);
                }
                return;
            }


            carrierButton.onClick.AddListener(OnClick);
            leftArrow.onClick.AddListener(OnClickLeftArrow);
            rightArrow.onClick.AddListener(OnClickRightArrow);
        }


        public void OnClick() {
            Debug.Log("FieldCarrier.OnClick called");
            // The button toggles the panel, using the frame's active state as the open flag.
            if (carrierFrameGO.activeSelf == true) {
                CloseCarrierList();
            } else {
                OpenCarrierList();
            }
        }

        void OnClickLeftArrow() {
            Debug.Log("FieldCarrier.OnClickLeftArrow");
            ChangeCurrentCarrier(POS_STATE_ONE);
        }

        void OnClickRightArrow() {
            Debug.Log("FieldCarrier.OnClickRightArrow");
            ChangeCurrentCarrier(POS_STATE_TWO);
        }



        public void Init(
            Jalriren.Battle.UI.FaceManager faceManager,
            List<PartyVO> partyVOList,
            List<Jalriren.Battle.Unit.OwnBattleUnit> unitVOList) {

            _faceManager = faceManager;

            // 待機1,2パの編成情報をセットしておく
            _carrier1List = InitCarrierList(partyVOList, unitVOList, 1);
            _carrier2List = InitCarrierList(partyVOList, unitVOList, 2);



            carrierFrameGO.SetActive(false);

        }



        /// <summary>
        /// 指定した枠情報を取得
        /// </summary>
        public Face FindSlot(int slotNo) {

            // Returns null when no Face child has that slot number. Slot numbers are assigned in
            // OpenCarrierList, so they are only meaningful after the panel has been opened.
            return faceListGO.GetComponentsInChildren<Face>()
                             .FirstOrDefault(f => f.slotNo == slotNo);

        }

        Jalriren.Battle.Unit.OwnBattleUnit[] InitCarrierList(
            List<PartyVO> partyVOList,
            List<Jalriren.Battle.Unit.OwnBattleUnit> ownBattleUnitList,
            int party_index) {

            // [note] ユニットVO.party_index は 編成ボードの番号と 1違いなので注意
            var partyVO = partyVOList.FirstOrDefault(vo => vo.index == party_index);

            // Always four slots. A party that isn't found gives an all-null array, which shows as
            // empty faces.
            var resultList = new Jalriren.Battle.Unit.OwnBattleUnit[4];
            if (partyVO == null) {
                return resultList;
            }

            // The keys are compared with unit ids and the values are used as slot indices, so
            // every value must be 0 to 3 or the assignment below throws.
            var dict1 = partyVO.GetUnitInfo();

            // 戦闘で動作可能なユニットだけ当てはめる
            foreach (var battleUnit in ownBattleUnitList) {
                // Units whose current_party_index is not 0 are skipped, so only units at 0 get a
                // slot.
                if (battleUnit.unitVO.current_party_index != 0) { continue; }

                dict1.ForEach(unit => {
                    // 当てはめ
                    if (battleUnit.unitVO.id == unit.Key) {
                        resultList[unit.Value] = battleUnit;
                    }
                });
            }

            return resultList;

        }


        /// <summary>
        /// Returns the array for the half currently shown, falling back to the first party for an
        /// unknown state.
        /// </summary>
        Jalriren.Battle.Unit.OwnBattleUnit[] GetCurrentCarrier() {

            if (_pos_state == POS_STATE_ONE) {
                return _carrier1List;
            }
            if (_pos_state == POS_STATE_TWO) {
                return _carrier2List;
            }

            Debug.logger.LogError("BattleCarrier.GetCurrentCarrier", "unknown pos_state:" + _pos_state);
            return _carrier1List;
        }

        /// <summary>
        /// On the first half only the right arrow shows, on the second only the left one.
        /// </summary>
        void UpdateArrowState(int pos_state) {
            if (pos_state == POS_STATE_ONE) {
                rightArrow.gameObject.SetActive(true);
                leftArrow.gameObject.SetActive(false);
            } else if (pos_state == POS_STATE_TWO) {
                rightArrow.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(true);
            } 
            else {
                rightArrow.gameObject.SetActive(false);
                leftArrow.gameObject.SetActive(false);
            }
        }

        void OpenCarrierList() {

            carrierFrameGO.SetActive(true);


            // Needs at least eight Face components, four per party, or the indexing below throws.
            // GetComponentsInChildren skips inactive children by default.
            Face[] faceComArray = faceListGO.GetComponentsInChildren<Face>();
            int length = _carrier1List.Length;
            int i;
            // 所持ユニット1パ部分をセット
            for (i = 0; i < length; i++) {


                faceComArray[i].Initialize(_faceManager, (_carrier1List[i] == null)? null : _carrier1List[i].info);
                // First-party faces get slots 5 to 8. Second-party faces get i + 4 + 5, so slots 9
                // to 12.
                faceComArray[i].SetSlotNo(i + 5);
            }

            // 所持ユニット2パ部分をセット
            for (i = 0; i < _carrier2List.Length; i++) {


                faceComArray[i + length].Initialize(_faceManager, (_carrier2List[i] == null) ? null : _carrier2List[i].info);
                faceComArray[i + length].SetSlotNo(i + length + 5);
            }


            // The anchored position is not reset here, so the panel reopens on whichever half was
            // last shown.
            UpdateArrowState(_pos_state);

        }

        void ChangeCurrentCarrier(int pos_state){
            _pos_state = pos_state;
            var rect = faceListGO.GetComponent<RectTransform>();
            if (_pos_state == POS_STATE_TWO) {
                // Shifting the list 640 to the left brings the second party's faces into view; the
                // y offset of -10 is the same in both states.
                rect.anchoredPosition = new Vector2(-640, -10);
            } else {
                rect.anchoredPosition = new Vector2(0, -10);
            }
            UpdateArrowState(pos_state);




        }
        void CloseCarrierList() {
            carrierFrameGO.SetActive(false);
        }
    }
}
