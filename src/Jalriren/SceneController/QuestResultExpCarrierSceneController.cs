/*
 * Shows the expedition result experience screen with a party-unit view. LoadScene first fetches
 * the player's party units and then loads the scene asynchronously. The first load callback queues
 * each unit's face icon and the result's assets, and the second calls Initialize. Initialize runs
 * the base setup and then maps each party unit id into a flat slot array that matches the party
 * unit objects. Level-up notifications only play the sound effect.
 */
using System.Collections.Generic;
using JsonData = LitJson.JsonData;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Util;
using Scenes.ExpeditionMenu.Result;

namespace Jalriren.SceneController {
    public class QuestResultExpCarrierSceneController : QuestResultExpSceneController {
        /// <summary>
        /// Unit id for each display slot, laid out as party index times four plus unit index; slots
        /// with no unit hold INVALID_UNITID.
        /// </summary>
        private int[] _refUnitIds;

        const int INVALID_UNITID = 0;

        [SerializeField] GameObject _partyUnit3GO;

        public override string sceneName { get { return "QuestResultExpCarrier"; } }

        public static void LoadScene(QuestVO questVO, ExpeditionResultVO resultVO, bool isEvent) {
            App.proxy.unitProxy.LoadSelfPartyUnitsInfo( 
                (partyVOList) => {
                    SceneLoader.Instance.LoadSceneAsync("QuestResultExpCarrier", 
                        (scene) => {
                            var expScene = scene as QuestResultExpCarrierSceneController;
                            expScene.BuildLoadAsseBundleNameList (partyVOList);
                            expScene.BuildLoadAsseBundleNameList (resultVO);
                        },
                        (scene) => {
                            var expScene = scene as QuestResultExpCarrierSceneController;
                            expScene.Initialize (questVO, resultVO, partyVOList, isEvent);
                        }, true);
                }, null
            );
        }

        public void Initialize(QuestVO questVO, ExpeditionResultVO expeditionResultVO, List<PartyVO> partyVOlist, bool isEvent) {
            Initialize (questVO, expeditionResultVO, isEvent);
            // Slots are sized to the unit objects and cleared first, so a slot with no matching
            // unit entry reads as INVALID_UNITID rather than a stale id.
            _refUnitIds = new int[_partyUnitGOs.Length];
            for (int i = 0; i < _refUnitIds.Length; i++) {
                _refUnitIds [i] = INVALID_UNITID;
            }
            foreach (PartyVO p in partyVOlist) {
                foreach (Dictionary<string, int> dict in p.unit_info) {
                    if (dict.ContainsKey ("unit_index") && dict.ContainsKey ("unit_id")) {
                        int _unit_index = dict ["unit_index"];
                        // Unit indices above 3 are skipped so one party never spills into the next
                        // party's four slots; for example, party 1, unit 2 lands in slot 6.
                        if (_unit_index > 3) {
                            continue;
                        }
                        _refUnitIds [p.index * 4 + _unit_index] = dict ["unit_id"];
                    }
                }
            }
        }

        public override void OnLevelUpCallBack (string msg) {
            levelUpSE.PlaySE ();
        }

        public void BuildLoadAsseBundleNameList(List<PartyVO> partyVOlist) {
            foreach (PartyVO p in partyVOlist) {
                foreach (Dictionary<string, int> dict in p.unit_info) {
                    if (dict.ContainsKey ("unit_id")) {
                        UnitVO u = UnitVO.FindBy (dict["unit_id"]);
                        if (u != null) {
                            this.loadAssetBundleNameList.Add (u.face_icon_image_path);
                        }
                    }
                }
            }
        }
    }
}
