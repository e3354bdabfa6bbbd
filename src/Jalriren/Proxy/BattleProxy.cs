/*
 * Client-side wrapper for the battle endpoints of the game server: most public methods send one
 * GET or POST through the inherited loader and handle the JSON reply in a callback. The
 * battle-entry calls (encounter, debug encounter, restart, enemy pop, join, match join,
 * named-encounter answer) all feed their reply into ParseBattleStart. ParseBattleStart builds a
 * BattleVO, fills its parties from the local player's units and from the other players in the
 * reply, and stores it in App.core.currentBattleVO together with a RaidBattle and, when none
 * exists yet, a MatchingVO. Finish later reads that same current battle to attach the result data.
 * Methods update shared App.core state (battle items, unit list, field VO, matching) rather than
 * return values, so callers rely on their callback running after those updates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Jalriren.Core;
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.VO;

namespace Jalriren.Proxy
{
    public class BattleProxy : BaseProxy
    {
        // 一覧に登録できるユニット数
        const int RAID_BATTLE_UNIT_LIMIT = 3;

        /// <summary>
        /// Compared against response_result in Finish: only this value takes the reward path, and
        /// any other value, FINISH_RESPONSE_FAILED included, takes the failure path.
        /// </summary>
        static readonly int FINISH_RESPONSE_SUCCESSED = 1;
        static readonly int FINISH_RESPONSE_FAILED = 0;

        public BattleProxy()
        {
        }

        /// <summary>
        /// The callback receives the mode reported by ParseBattleStart, or -1 when the reply
        /// carries no battle.
        /// </summary>
        public void Encount(Action<int> callback)
        {
            loader.PostJSON("/api/battles/encount.json",
                null,
                delegate(JsonData json) {

                ParseBattleStart(json, callback);
            });
        }

        /// <summary>
        /// Same flow as Encount, but the given enemy group code is posted to the debug endpoint.
        /// </summary>
        public void DebugForceEncount(int enemy_group_code, Action<int> callback)
        {
            JsonData postdata = new JsonData();
            postdata["code"] = enemy_group_code;

            loader.PostJSON("/debug/battles/encount.json",
                postdata,
                delegate(JsonData json) {

                ParseBattleStart(json, callback);
                
            });
        }

        /// <summary>
        /// The callback runs only when the reply contains a result key, and the VO is built from
        /// info; without result the callback is never called.
        /// </summary>
        public void NamedEncount(Action<NamedEncountVO> callback)
        {
            loader.PostJSON("/api/battles/named_encount.json",
                null,
                delegate(JsonData json) {

                if (json.Keys.Contains("result"))
                {
                    NamedEncountVO vo = BuildNamedEncountVO(json["info"]);
                    callback(vo);
                }
            });
        }

        public void NamedEncountAnswer(bool yes, Action<int> callback)
        {
            int answer = yes ? (int)NamedEncountVO.AnswerType.YES : (int)NamedEncountVO.AnswerType.NO;

            JsonData postdata = new JsonData();
            postdata["answer"] = answer;

            loader.PostJSON("/api/battles/named_encount_answer.json",
                postdata,
                delegate(JsonData json) {
                // A reply with a non-null battle starts the fight through ParseBattleStart;
                // otherwise the callback receives the fixed value 100 and no battle state is
                // changed.
                if (json.Keys.Contains("battle") &&
                    json["battle"] != null)
                {
                    ParseBattleStart(json, callback);
                }
                else
                {
                    callback(100);
                }
            });
        }

        public void NamedEncountList(Action<List<NamedEncountVO>> callback)
        {
            loader.GetJSON("/api/battles/name_encount_list.json", null,
                delegate(JsonData json) {

                List<NamedEncountVO> vos = new List<NamedEncountVO>();
                // The reply is a JSON array, and each element becomes one VO in order; an empty
                // array yields an empty list.
                for (int i = 0; i < json.Count; i++)
                {
                    vos.Add(BuildNamedEncountVO(json[i]));
                }

                callback(vos);
            });
        }

        /// <summary>
        /// Flat fields are copied by json2vo, then the nested enemy is built from enemy_unit_info;
        /// if that entry is null, BuildEnemyUnitVO returns null and enemyUnitVO stays null.
        /// </summary>
        public NamedEncountVO BuildNamedEncountVO(JsonData json)
        {
            NamedEncountVO vo = new NamedEncountVO();
            json2vo(vo, json);
            vo.enemyUnitVO = BuildEnemyUnitVO(json["enemy_unit_info"]);

            return vo;
        }

        public void Restart(Action<int> callback)
        {
            loader.GetJSON("/api/battles/restart.json", null,
                delegate(JsonData json) {

                // restart=true is passed on so that, when the local player owns the battle, the
                // other parties and their units are marked as joined.
                ParseBattleStart(json, callback, true);
            });
        }

        public void AbortRestart(Action callback = null)
        {
            loader.PostJSON("/api/battles/abort_restart.json",
                null,
                delegate(JsonData json) {

                // The callback runs on both success and error, so the caller moves on whatever the
                // result. Its default is null, in which case nothing is called when the
                // response arrives.
                if (callback != null)
                    callback();
            },
                delegate(WWW www) {
                
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// As with AbortRestart, the callback runs on success and on error, but here it is called
        /// without a null check, so a callback must be supplied.
        /// </summary>
        public void Help(Action callback)
        {
            loader.PostJSON("/api/battles/help.json",
                msg: null,
                callback: delegate (JsonData json) {
                    callback();
                },
                errorCallback: delegate (WWW www) {
                    callback();
                }
            );
        }

        public virtual void Surrender(Action callback = null)
        {
            AppLoader.Callback json_callback = null;
            AppLoader.ErrorCallback error_callback = null;

            // With no callback both delegates stay null and the request is sent without waiting on
            // the reply; otherwise the same callback runs for a reply or for an error.
            if (callback != null) {
                json_callback = delegate (JsonData json) {
                    callback();
                };
                error_callback = delegate (WWW www) {
                    callback();
                };
            }

            loader.PostJSON("/api/battles/surrender.json",
                msg: null,
                callback: json_callback,
                errorCallback: error_callback
            );
        }

        /// <summary>
        /// The callback always runs: it receives null when the reply has no story key.
        /// </summary>
        public void CheckEnemyPopStory(EnemyPopVO enemyPopVO, Action<StoryVO> callback)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("code", enemyPopVO.code.ToString());

            loader.GetJSON("/api/battles/check_enemy_pop_story.json",
                           param,
                delegate(JsonData json) {
                StoryVO vo = null;
                if (json.Keys.Contains("story"))
                {
                    vo = BuildStoryVO(json["story"]);
                }

                callback(vo);
            });
        }

        public void EnemyPop(int enemy_pop_code, int member_num, Action<int> callback, Action<WWW> errorCallbackAction)
        {
            // Both matching channels are closed before the request. As in MatchJoin, the
            // matching channel is only closed when there is a current matching.
            App.proxy.fayeProxy.CloseMatchingListCh();
            if (App.core.currentMatchingVO != null)
                App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
            JsonData postData = new JsonData();
            postData["code"] = enemy_pop_code;
            postData["member_num"] = member_num;
            // errorCallbackAction is invoked without a null check, so callers must pass one.
            AppLoader.ErrorCallback errorCallback = delegate(WWW www) {
                errorCallbackAction(www);
            };

            loader.PostJSON("/api/battles/enemy_pop.json",
                            msg: postData,
                            callback: delegate(JsonData json) {
                                ParseBattleStart(json, callback);
                            }, errorCallback: errorCallback);
        }

        public void Join(int battle_id, Action<int> callback)
        {
            // The battle id goes into the path, and the reply is parsed like any other battle
            // start.
            loader.PostJSON(string.Format("/api/battles/{0}/join.json", battle_id),
                msg: null,
                callback: delegate(JsonData json) {
                    ParseBattleStart(json, callback);
                }
            );
        }

        public void MatchJoin(Action<int> callback)
        {
            // Like EnemyPop, this closes the matching list channel and, only when a matching
            // exists, that matching's channel before joining.
            App.proxy.fayeProxy.CloseMatchingListCh();

            if (App.core.currentMatchingVO != null)
                App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);

            loader.PostJSON("/api/battles/match_join.json",
                msg: null,
                callback: delegate(JsonData json) {
                    ParseBattleStart(json, callback);
                }
            );
        }

        /// <summary>
        /// Requires App.core.currentBattleVO to be set. Ownership is read from it before the
        /// request, and the reply is merged with battleJoin true, so when the local player owns the
        /// battle the fetched party and its units are marked as joined. The callback gets back the
        /// same a_info that was passed in.
        /// </summary>
        public void UpdateOtherUnits(Action<BattleInfo.PlayerDetail> callback, BattleInfo.PlayerDetail a_info)
        {
            JsonData ids = new JsonData();
            ids.Add(a_info.player_id);
            JsonData jsonData = new JsonData();
            jsonData["player_ids"] = ids;

            bool owner = (App.core.currentBattleVO.owner_id == App.core.playerVO.id);

            loader.PostJSON("/api/battles/others.json",
                msg: jsonData,
                callback: delegate(JsonData json) {
                    AddOtherBattleParties(App.core.currentBattleVO, json, owner, true);
                    callback(a_info);
                }
            );
        }

        /// <summary>
        /// A missing battle key or an unknown mode reports -1 and leaves App.core untouched. A
        /// known mode replaces currentBattleVO, and that mode is passed to the callback once the
        /// optional matching has been created.
        /// </summary>
        public void ParseBattleStart(JsonData json, Action<int> callback = null, bool restart = false)
        {
            if (!json.Keys.Contains("battle"))
            {
                if (callback != null)
                {
                    callback(-1);
                }
                return;
            }

            // mode selects one of three reply layouts; every branch sets battleType to RAID and
            // copies enemy_group_code from the battle object.
            int mode = (int)json["mode"];
            if (mode == BattleVO.MODE_BATTLE_START ||
                mode == BattleVO.MODE_BATTLE_CONTINUE)
            {
                BattleVO vo = BuildBattleVO(json["battle"]);
                vo.enemy_unitVOs = BuildEnemyUnitVOs(json["enemy_group"]);
                vo.mode = mode;
                // Items from an earlier battle are dropped even when the reply has no player_info,
                // so GetItemVOfromCode only sees this battle's items.
                App.core.battleItemVOs.Clear();

                if(json["player_info"] != null)
                {
                    JsonData player_info = json["player_info"];
                    JsonData items = player_info["items"];

                    for (int i = 0; i < items.Count; i++)
                    {
                        ItemVO itemVO = BuildItemVO(items[i]);
                        App.core.battleItemVOs.Add(itemVO);
                    }

                    // Party units are refreshed before AddSelfBattleParties reads
                    // App.core.unitVOs, so the self party uses the server's current unit data.
                    App.proxy.unitProxy.UpdateUnitVOs(player_info["party_units"], true);
                }
                bool owner = (vo.owner_id == App.core.playerVO.id);
                // AddOtherBattleParties only processes an entry while vo.battle_partyVOs is
                // non-empty, so the self party must be added first.
                AddSelfBattleParties(vo);
                // restart is passed as battleJoin: a normal start leaves other parties unjoined,
                // while a restart marks them joined, in both cases only when the local player is
                // the owner.
                AddOtherBattleParties(vo, json["other_parties"], owner, restart);
                vo.UpdateBattleUnits();
                vo.battleType = BattleVO.BattleType.RAID;
                App.core.currentBattleVO = vo;
                App.core.currentBattleVO.iEnemyGroupCode = (int)json["battle"]["enemy_group_code"];
                // An existing RaidBattle is kept when starting or continuing, whereas the finish
                // and challenge/abort branches always replace it.
                if (App.core.currentRaidBattle == null)
                {
                    App.core.currentRaidBattle = new RaidBattle();
                }
            }
            else if (mode == BattleVO.MODE_BATTLE_FINISH)
            {
                BattleVO vo = BuildBattleVO(json["battle"]);
                vo.mode = mode;
                JsonData battle_result_json = json["battle_result"];
                // The finish reply is read for no enemy group or parties, so this VO has only the
                // battle fields and the result built from battle_result.info.
                vo.battleResultVO = new BattleResultVO(battle_result_json["info"]);
                vo.battleType = BattleVO.BattleType.RAID;
                App.core.currentBattleVO = vo;
                App.core.currentBattleVO.iEnemyGroupCode = (int)json["battle"]["enemy_group_code"];
                App.core.currentRaidBattle = new RaidBattle();
            }
            else if (mode == BattleVO.MODE_EXPEDITION_BATTLE_CHALLENGE ||
                     mode == BattleVO.MODE_BATTLE_ABORT)
            {
                BattleVO vo = BuildBattleVO(json["battle"]);
                // Only a placeholder enemy named from enemy_name is created, so enemy_unitVOs
                // holds exactly one entry; Finish reads its name through First.
                vo.enemy_unitVOs = new List<EnemyUnitVO>();

                var enemy = new EnemyUnitVO();
                enemy.name = (string)json["enemy_name"];

                vo.enemy_unitVOs.Add(enemy);
                vo.mode = mode;
                vo.battleType = BattleVO.BattleType.RAID;
                App.core.currentBattleVO = vo;
                App.core.currentBattleVO.iEnemyGroupCode = (int)json["battle"]["enemy_group_code"];
                App.core.currentRaidBattle = new RaidBattle();
            }
            else
            {
                Debug.logger.LogError("BattleProxy", "ParseBattleStart: unknown mode:" + mode);
                if (callback != null)
                {
                    callback(-1);
                }
                return;
            }

            // マッチング開始直後だったらマッチング情報を生成する
            if (App.core.currentMatchingVO == null &&
                json.Keys.Contains("matching") &&
                json["matching"] != null)
            {
                // A current matching is never overwritten; the reply's matching is only used when
                // none exists.
                MatchingVO matchingVO = App.proxy.matchingProxy.buildMatchingVO(json["matching"]);
                App.core.currentMatchingVO = matchingVO;
            }
            
            if (callback != null)
            {
                callback(mode);
            }
        }

        /// <summary>
        /// Builds the local player's party from units flagged as in the current party, up to
        /// RAID_BATTLE_UNIT_LIMIT. Each unit is marked as joined and has its action_inquiry flag
        /// and ability timers reset.
        /// </summary>
        protected virtual void AddSelfBattleParties(BattleVO vo)
        {
            BattlePartyVO unifiedPartyVO = new BattlePartyVO();
            unifiedPartyVO.player_name = App.core.playerVO.name;
            unifiedPartyVO.player_id = App.core.playerVO.id;
            unifiedPartyVO.bBattleJoinParty = true;

            foreach (UnitVO unitVO in App.core.unitVOs.OrderBy((unitVO) => { return unitVO.current_party_index; }))
            {
                if (unitVO.in_current_party == false) continue;
                // Units are sorted ascending by index, so the first one above the limit ends the
                // loop: with the limit 3, a unit with index 4 stops it, and every later unit has
                // index 4 or more anyway.
                if (unitVO.current_party_index > RAID_BATTLE_UNIT_LIMIT) break;

                unitVO.bBattleJoin = true;
                unitVO.action_inquiry = false;

                if (unitVO.active_abilities != null)
                    unitVO.active_abilities.ForEach((active_ability) =>
                    {
                        // Remaining milliseconds are cleared on every active ability, so no
                        // countdown carries over into the battle.
                        active_ability.left_msec = 0;
                    });

                unifiedPartyVO.unitVOs.Add(unitVO);
            }

            // ユニット一覧の並び順は player に絶対従え
            unifiedPartyVO.UnitSortOrderAscending();
            
            vo.battle_partyVOs.Add(unifiedPartyVO);
            // carrier_unitVOs is reset to an empty list for each battle built here.
            vo.carrier_unitVOs = new List<UnitVO>();
        }

        /// <summary>
        /// Merges other players' parties from a JSON array. A player with no party in vo gets a new
        /// party whose units are built or updated through unitProxy. A known party that is not the
        /// local player's only has its join flags set. Join flags are written only when owner is
        /// true, so for non-owners they keep their defaults.
        /// </summary>
        private void AddOtherBattleParties(BattleVO vo, JsonData party_jsons, bool owner, bool battleJoin)
        {
            for (int i = 0; i < party_jsons.Count; i++)
            {
                JsonData party_json = party_jsons[i];

                for (int j = 0; j < vo.battle_partyVOs.Count; j++)
                {
                    int player_id = (int)party_json["player_id"];
                    var partyvo = vo.GetBattlePartyVO(player_id);

                    if (partyvo == null)
                    {
                        var party = new BattlePartyVO();
                        party.player_id = player_id;
                        party.player_name = (string)party_json["player_name"];
                        party.in_out_status = 0;

                        if (owner)
                            party.bBattleJoinParty = battleJoin;

                        JsonData units = party_json["units"];

                        for (int j2 = 0; j2 < units.Count; j2++)
                        {
                            JsonData unit = units[j2];
                            UnitVO unitVo = App.proxy.unitProxy.BuildOrUpdateUnitVO(unit, null);

                            if (owner)
                                unitVo.bBattleJoin = battleJoin;

                            party.unitVOs.Add(unitVo);
                        }

                        // The new party's units are sorted the same way as the self party before
                        // it is added.
                        party.UnitSortOrderAscending();
                        vo.battle_partyVOs.Add(party);
                    }
                    else
                    {
                        if (owner && partyvo.player_id != App.core.playerVO.id)
                        {
                            partyvo.bBattleJoinParty = battleJoin;

                            foreach (var unitvo in partyvo.unitVOs)
                            {
                                unitvo.bBattleJoin = battleJoin;
                            }
                        }
                    }
                }
            }

            // Battle units are recomputed after the merge so that vo includes the added parties.
            vo.UpdateBattleUnits();
        }

        /// <summary>
        /// Unlike the other endpoints, this path has no .json suffix; the callback receives only
        /// the mode integer.
        /// </summary>
        public void BattleMode(Action<int> callback)
        {
            loader.GetJSON("/api/battles/battle_mode", null,
                delegate(JsonData json) {
                int mode = (int)json["mode"];
                callback(mode);
            });
        }

        public void Finish(Action callback)
        {
            // The matching is cleared before the request is sent, so it is gone even if the reply
            // never arrives.
            App.core.currentMatchingVO = null;

            loader.PostJSON("/api/battles/finish.json",
                msg: null,
                callback: delegate(JsonData json) {
                    // NewArrival is requested before the reply is inspected, and all result
                    // handling happens in its callback, so callback only runs after that second
                    // request completes.
                    App.proxy.playerProxy.NewArrival(delegate(NewArrivalVO vo) {
                        int finish_result = (int)json["response_result"];

                        if (finish_result == FINISH_RESPONSE_SUCCESSED)
                        {
                            // Inventory is reloaded first; the unit update, the item clear, the
                            // field buffs and the result building all run after it completes.
                            App.proxy.inventoryProxy.LoadInventory(() =>
                            {
                                JsonData units = json["units"];
                                // Units are updated before BuildBattleResultVO, which looks up the
                                // reply's unit ids in App.core.unitVOs.
                                App.proxy.unitProxy.UpdateUnitVOs(units, true);
                                App.core.battleItemVOs.Clear();

                                App.proxy.playerProxy.LoadFieldBuffs();

                                App.core.currentBattleVO.battleResultVO = BuildBattleResultVO(json);
                                // The boss name comes from the first enemy of the current battle;
                                // First throws if enemy_unitVOs is empty.
                                string bossName = App.core.currentBattleVO.enemy_unitVOs.First().name;
                                App.core.currentBattleVO.expeditionResultVO
                                    = BuildExpeditionResultVO(json, bossName);
                                callback();                                
                            });                            
                        }
                        else
                        {
                            // On any result other than success, the previous result is cleared and
                            // the callback still runs.
                            App.core.currentBattleVO.battleResultVO = null;
                            callback();
                        }
                    });
                }
            );
        }

        /// <summary>
        /// Besides returning the new VO, this copies field_info into the shared
        /// App.core.battleFieldVO and takes its bgm_path from there, so building a battle changes
        /// the global field state.
        /// </summary>
        private BattleVO BuildBattleVO(JsonData json)
        {
            BattleVO vo = new BattleVO();
            json2vo(vo, json);

            if (json.Keys.Contains("field_info"))
            {
                json2vo(App.core.battleFieldVO, json["field_info"]);
                vo.bgm_path = App.core.battleFieldVO.bgm_path;
            }

            return vo;
        }

        /// <summary>
        /// json is the enemy_group object; each entry of its enemy_units array becomes one
        /// EnemyUnitVO, in order.
        /// </summary>
        private List<EnemyUnitVO> BuildEnemyUnitVOs(JsonData json)
        {
            List<EnemyUnitVO> list = new List<EnemyUnitVO>();

            for (int i = 0; i < json["enemy_units"].Count; i++) {
                EnemyUnitVO enemy_unitVO = BuildEnemyUnitVO(json["enemy_units"][i]);
                list.Add(enemy_unitVO);
            }

            return list;
        }

        /// <summary>
        /// Returns null for a null entry; battle_effects is only built when the key is present,
        /// otherwise it keeps whatever EnemyUnitVO starts with.
        /// </summary>
        public EnemyUnitVO BuildEnemyUnitVO(JsonData json)
        {
            if (json == null) return null;

            EnemyUnitVO vo = new EnemyUnitVO();
            json2vo(vo, json);
            if (json.Keys.Contains("battle_effects"))
            {
                vo.battle_effects = buildBattleEffectVOs(json["battle_effects"]);
            }

            return vo;
        }

        private BattleResultVO BuildBattleResultVO(JsonData json)
        {
            // Starts from the flat fields and three fresh lists, so a missing section leaves an
            // empty list rather than null.
            BattleResultVO battleResultVO = new BattleResultVO();
            json2vo(battleResultVO, json);

            battleResultVO.itemVOs = new List<ItemVO>();
            battleResultVO.unitVOs = new List<UnitVO>();
            battleResultVO.unitExpVOs = new List<BattleResultUnitExpVO>();

            //アイテムはビルドのタイミングが違う
            if (json.Keys.Contains("units"))
            {
                JsonData unitVOs = json["units"];
                for (int i = 0; i < unitVOs.Count; i++)
                {
                    // Each unit entry is matched by id against App.core.unitVOs, taking the first
                    // match; ids with no local unit are skipped, and the result holds the same
                    // UnitVO objects as the player's list.
                    foreach (UnitVO unitVO in App.core.unitVOs)
                    {
                        if (unitVO.id == (int)unitVOs[i]["id"])
                        {
                            battleResultVO.unitVOs.Add(unitVO);
                            break;
                        }
                    }

                }
            }

            if (json.Keys.Contains("unit_exps"))
            {
                JsonData unitExpVOs = json["unit_exps"];
                for (int i = 0; i < unitExpVOs.Count; i++)
                {
                    JsonData unitExpJsonData = unitExpVOs[i];
                    BattleResultUnitExpVO unitExpVO = new BattleResultUnitExpVO();
                    // unit_exps and items entries are copied field by field into new VOs.
                    json2vo(unitExpVO, unitExpJsonData);
                    battleResultVO.unitExpVOs.Add(unitExpVO);
                }
            }

            if (json.Keys.Contains("items"))
            {
                JsonData itemVOs = json["items"];
                for (int i = 0; i < itemVOs.Count; i++)
                {
                    JsonData itemJsonData = itemVOs[i];
                    ItemVO itemVO = new ItemVO();
                    json2vo(itemVO, itemJsonData);
                    battleResultVO.itemVOs.Add(itemVO);
                }
            }

            return battleResultVO;
        }

        /// <summary>
        /// 冒険完了時の「獲得ボーナス達成」を保持している
        /// </summary>
        /// <returns>The expedition result VO.</returns>
        /// <param name="json">JSON.</param>
        /// <param name="bossName">ボス名</param>
        private ExpeditionResultVO BuildExpeditionResultVO(JsonData json, string bossName)
        {       
            var expeditionResultVO = new ExpeditionResultVO();
            if (json.Keys.Contains("items"))
            {
                var itemVOs = json["items"];
                for (var i = 0; i < itemVOs.Count; i++)
                {
                    var itemJsonData = itemVOs[i];
                    var itemVO = new ItemVO();
                    json2vo(itemVO, itemJsonData);
                    expeditionResultVO.itemVOs.Add(itemVO);

                    // Every item goes into itemVOs, and one flagged is_rank_bonus is added again
                    // to bonusItemVOs as the same instance; the flag is cast for every item, so
                    // each entry must carry it.
                    if ((bool)itemJsonData["is_rank_bonus"])
                    {
                        expeditionResultVO.bonusItemVOs.Add(itemVO);
                    }
                }
            }
            if (json.Keys.Contains("event_point"))
            {
                for (var i = 0; i < json["event_point"].Count; i++)
                {
                    var evrVO = new EventEnemyPointResultVO();
                    json2vo(evrVO, json["event_point"][i]);
                    expeditionResultVO.eventEnemyPointResultVOs.Add(evrVO);
                }
            }
            if (json.Keys.Contains("event_reward_info"))
            {
                // Side effect: the player's current event point is overwritten from the reply
                // before the achieved rewards are built.
                App.core.playerVO.current_event_point = (int)json["event_reward_info"]["current_point"];
                var achievedRewardsJson = json["event_reward_info"]["achieved_reward_list"];
                expeditionResultVO.eventRewardVOs = App.proxy.rankingEventProxy.BuildEventRewards(achievedRewardsJson);
            }
            if (json.Keys.Contains("money"))
            {
                expeditionResultVO.money = (int)json["money"];
            }
            // take, give and heal are each optional and keep their default when absent.
            if (json.Keys.Contains("achievement"))
            {
                var achievementJsons = json["achievement"];
                if (achievementJsons.Keys.Contains("take")) {
                    expeditionResultVO.take = BuildRaidAchievement(achievementJsons["take"]);
                }
                if (achievementJsons.Keys.Contains("give")) {
                    expeditionResultVO.give = BuildRaidAchievement(achievementJsons["give"]);
                }
                if (achievementJsons.Keys.Contains("heal")) {
                    expeditionResultVO.heal = BuildRaidAchievement(achievementJsons["heal"]);
                }

            }
            // map_name holds the boss name passed in by Finish, and region_name is set to
            // string.Empty.
            expeditionResultVO.region_name = string.Empty;
            expeditionResultVO.map_name = bossName;

            return expeditionResultVO;
        }

        /// <summary>
        /// Turns an object with integer-string keys into a dictionary, pairing keys and values by
        /// position, which requires json.Keys and json[j] to enumerate in the same order. Example:
        /// keys 2 and 5 with values -150 and -40 give {2: 150, 5: 40}. A non-numeric key makes
        /// int.Parse throw, and two keys that parse to the same number, such as 1 and 01, make Add
        /// throw.
        /// </summary>
        public Dictionary<int, int> BuildRaidAchievement(JsonData json)
        {
            var achievementDic = new Dictionary<int,int>();

            List<int> indexes = (from string a in json.Keys select int.Parse(a)).ToList();

            for (var j = 0; j < json.Count; j++)
            {
                // 値はマイナスで返ってくるので、正のValueとして格納しておく
                achievementDic.Add(indexes[j], Math.Abs((int)json[j]));
            }
            return achievementDic;
        }

        /// <summary>
        /// Linear search over the current battle's items, returning the first item with the code or
        /// null; it depends on ParseBattleStart having filled the list.
        /// </summary>
        public ItemVO GetItemVOfromCode(int a_code)
        {
            foreach (ItemVO itemVO in App.core.battleItemVOs)
            {
                if (itemVO.code == a_code)
                    return itemVO;
            }
            return null;
        }
    }
}
