/*
 * Drives the sortie and retreat buttons for a raid battle, sending commands through
 * App.core.currentRaidBattle with a cooldown between them. _InOutElapseTime is the shared state:
 * each command sets it to INOUT_LIMIT, failures reset it to 0, and UpdateInOutButtons counts it
 * down. UpdateInOutButtons subtracts Time.deltaTime, so it is meant to be called every frame; it
 * greys out both buttons and fills the mask while the cooldown runs. Init must come first to
 * supply the SmokeText used for failure messages. UpdateInOutButtons also chooses the visible
 * button and the destruction and targeting markers from the player's BattlePartyVO.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using System.Linq;
using System;
using Jalriren.Sound;
using Jalriren.VO;
using LitJson;
using Jalriren.Effect;
using Jalriren.UI;
using Jalriren.UI.Battle;


namespace Jalriren.Battle.UI {
    public class BattleInOut : MonoBehaviour {


        const float INOUT_LIMIT = 8f; // 出陣・退避した際に相互にできるようになるまでの時間制約（サーバ側8秒）

        /// <summary>
        /// Codes read from the server's "reason" field when a retreat is refused; code 5 is treated
        /// as a success.
        /// </summary>
        const int WAIT_REJECT_REASON_PT_SIZE = 1;
        const int WAIT_REJECT_REASON_HIGH_HATE = 2;
        const int WAIT_REJECT_REASON_BIND = 3;
        const int WAIT_REJECT_REASON_NAMED = 4;
        const int WAIT_REJECT_REASON_ALREADY_WAITING = 5;


        /*
         *  public
         */
        public GameObject battleIn;
        public GameObject battleOut;
        public GameObject destruction;
        public GameObject targeting;
        public GameObject inBattle;

        public Image fillMask;

        Jalriren.UI.Com.SmokeText _smokeText;

        /*
         *  private
         */
        float _InOutElapseTime = 0;

        public void Init(Jalriren.UI.Com.SmokeText a_smokeText) {

            _smokeText = a_smokeText;

            battleIn.SetActive(false);
            battleOut.SetActive(true);
            destruction.SetActive(false);
            targeting.SetActive(false);

        }

        /*
         * EVENT
         */
        public void BattleInCmd(Action onSuccess) {


            if (_InOutElapseTime > 0) {
                Debug.Log("cancel BattleIn");
                return;
            }

            Debug.Log("pressed BattleIn Button");

            var core = App.core;
            var battle = core.currentRaidBattle;

            if (battle == null) {
                return;
            }

            // The button is hidden and the cooldown started before the server answers, so repeated
            // taps are ignored.
            battleIn.SetActive(false);
            battleIn.GetComponent<Button>().interactable = false;
            _InOutElapseTime = INOUT_LIMIT;

            battle.SortieCmd(
                () => {
                    // The cooldown restarts on success, so it counts from the server's
                    // confirmation rather than from the tap.
                    _InOutElapseTime = INOUT_LIMIT;

                    SetEnableBattleOut();

                    Jalriren.Effect.EffectManager.PlayEffect(inBattle, null, true);
                    if (onSuccess != null) {
                        onSuccess();
                    }
                },
                () => { 
                    // A failure clears the cooldown, but the sortie button only reappears once the
                    // smoke text calls SetEnableBattleIn.
                    _InOutElapseTime = 0;
                    _smokeText.Show("出陣できませんでした。", SetEnableBattleIn);
                }
            );

        }

        public void BattleOutCmd(Action onSuccess) {

            if (_InOutElapseTime > 0) {
                Debug.Log("cancel BattleOut");
                return;
            }

            Debug.Log("pressed BattleOut Button");

            var core = App.core;
            var battle = core.currentRaidBattle;

            if (battle == null) {
                return;
            }

            battleOut.SetActive(false);
            battleOut.GetComponent<Button>().interactable = false;
            _InOutElapseTime = INOUT_LIMIT;

            battle.WaitCmd(
                () => {
                    BattleOutSuccess(onSuccess);
                },
                (JsonData json) => {
                    // "Already waiting" is handled like a success, so the UI follows the server's
                    // state instead of showing an error.
                    if (json.Keys.Contains("reason") == true &&
                    (int)json["reason"] == WAIT_REJECT_REASON_ALREADY_WAITING
                        ) {

                        BattleOutSuccess(onSuccess);
                            return;
                        }

                        // For a real refusal the cooldown is cleared, and the retreat button
                        // returns after the message.
                        _InOutElapseTime = 0;
                        _smokeText.Show(RejectReason(json), SetEnableBattleOut);

                    }
                );

        }


        void BattleOutSuccess(Action onSuccess) {

                _InOutElapseTime = INOUT_LIMIT;
                SetEnableBattleIn();
                if (onSuccess != null) {
                    onSuccess();
                }

            
        }


        /// <summary>
        /// Maps the reason code to a message. It returns the generic text when the field is missing
        /// or the code is unknown.
        /// </summary>
        string RejectReason(JsonData a_body) {

            string result = "退避できません。";
            if (a_body.Keys.Contains("reason") == false) {
                return result;
            }



            int reason = (int)a_body["reason"];
            switch (reason) {
                case WAIT_REJECT_REASON_PT_SIZE:
                    result = "残り１パーティーは退避できません。";
                    break;

                case WAIT_REJECT_REASON_HIGH_HATE:
                    result = "敵視トップのユニットがいる場合は退避できません。";
                    break;

                case WAIT_REJECT_REASON_BIND:
                    result = "呪縛されている場合は退避できません。";
                    break;

                case WAIT_REJECT_REASON_NAMED:
                    result = "強敵は退避できません。";
                    break;

                case WAIT_REJECT_REASON_ALREADY_WAITING:
                    result = "既に退避済です。";
                    break;
            }

            return result;
        }

        void SetEnableBattleIn() {
            Debug.Log("SetEnable BattleIn Button");
            battleIn.SetActive(true);
        }

        void SetEnableBattleOut() {
            Debug.Log("SetEnable BattleOut Button");
            battleOut.SetActive(true);
        }

        public void UpdateInOutButtons() {

            if (App.core.currentBattleVO == null) {
                return;
            }

            // With one or no battle parties, both buttons are hidden and the cooldown is not
            // counted down.
            if (App.core.currentBattleVO.battle_partyVOs.Count <= 1) {
                battleIn.SetActive(false);
                battleOut.SetActive(false);

            } else {


                if (_InOutElapseTime > 0) {
                    _InOutElapseTime -= Time.deltaTime;

                    battleIn.GetComponent<Button>().interactable = false;
                    battleOut.GetComponent<Button>().interactable = false;
                    fillMask.gameObject.SetActive(true);
                    // The mask shows the remaining share: after 2 seconds, (8 - 2) / 8 gives 0.75.
                    fillMask.fillAmount = _InOutElapseTime / INOUT_LIMIT;

                } else {
                    battleIn.GetComponent<Button>().interactable = true;
                    battleOut.GetComponent<Button>().interactable = true;
                    fillMask.gameObject.SetActive(false);

                }

                var battleParty = BattlePartyVO.FindMyParty();

                // Without the player's own party, the button visibility set earlier stays as it
                // is.
                if (battleParty == null) {
                    return;
                }
                // 自パーティが出陣していれば出陣ボタンは消す
                if (battleParty.party_index > 0) {
                    // A party_index above 0 is taken as sortied, so only the retreat button is
                    // offered.
                    battleIn.SetActive(false);
                    battleOut.SetActive(true);

                    // 標的状態を確認
                    if (battleParty.IsTargeted()) {

                        // 標的状態になった
                        if (targeting.activeSelf == false) {
                            targeting.SetActive(true);
                        }
                    } else {
                        // 火力状態に戻った
                        if (targeting.activeSelf == true) {
                            targeting.SetActive(false);
                        }
                    }

                } else {

                    // A destroyed party gets the destruction marker, and this branch leaves the
                    // sortie button's visibility as it was.
                    if (battleParty.IsDestruction()) {
                        destruction.SetActive(true);
                    } else {
                        destruction.SetActive(false);
                        battleIn.SetActive(true);
                    }
                    battleOut.SetActive(false);
                }


            }
        }
    }
}
