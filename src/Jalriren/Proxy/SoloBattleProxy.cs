/*
 * Calls the solo battle server endpoints and turns their JSON replies into view objects, and also
 * builds local battle setups from enemy group master data held in App.core. EnterArea and Exit
 * bracket a run through the persisted solo save data: EnterArea resets it before posting, and Exit
 * sends its cleared point codes, per-unit exp lists and used items, then resets it once the
 * follow-up reloads finish. Field replies go through BuildSoloBattleFieldVO, which builds every
 * point, spreads reachability from cleared points and then turns relation codes into list indexes.
 * The two battle start methods write the new battle into App.core globals before the callback
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Battle;
using Jalriren.Util;

namespace Jalriren.Proxy
{
	public class SoloBattleProxy : BattleProxy
	{
		/// <summary>
		/// Pairs a built point with the relation codes it makes reachable. The list is non-empty
		/// only for a cleared point, so the field builder can merge reachability across all points.
		/// </summary>
		private class SoloBattlePointInfo
		{
			public SoloBattlePointVO soloBattlePointVO{ get; set; }

			public List<int> reachableCodes{ get; set; }
		}

		public SoloBattleProxy ()
		{
		}

		/// <summary>
		/// Builds the field, reward and item list from the reply keys of the same names and
		/// refreshes the party units from "party_units". The callback gets the area that was passed
		/// in, not one parsed from the reply.
		/// </summary>
		public void EnterArea (AreaVO areaVO, Action<AreaVO, SoloBattleFieldVO, SoloBattleRewardVO> callback, AppLoader.ErrorCallback errorCallback)
		{
			// Runs before the request, so a failed request still leaves the save data cleared.
			// Only the success handler writes and saves it again.
			SavableSingleton<Battle.Solo.SaveData>.Instance.Reset ();

			JsonData data = new JsonData ();
			data ["area_code"] = areaVO.code;

			loader.PostJSON ("/api/solo_battles/enter_area.json", data, delegate(JsonData json) {
				Battle.Solo.SaveData saveData = SavableSingleton<Battle.Solo.SaveData>.Instance;
				saveData.version = ServerConfig.Instance.assetsVersion;
				saveData.Save ();

				App.proxy.playerProxy.UpdateSelfPlayerVO (json ["player"]);
				SoloBattleFieldVO fieldVO = BuildSoloBattleFieldVO (json ["field"]);
				SoloBattleRewardVO rewardVO = new SoloBattleRewardVO (json ["reward"]);
				// Items are attached after the field is built, because BuildSoloBattleFieldVO does
				// not read "items".
				fieldVO.playerItemVOs = BuildSoloBattlePlayerItemVOs (json ["items"]);
				App.proxy.unitProxy.UpdateUnitVOs (json ["party_units"], true);
				callback (areaVO, fieldVO, rewardVO);
			}, errorCallback);
		}

		/// <summary>
		/// Posts the area together with the rental owner's friend flag, name and rank, and parses
		/// the reply like Exit does. The error callback is null here, so a failure never reaches
		/// the caller.
		/// </summary>
		public void SkipArea (AreaVO areaVO, PlayerRentalVO playerRentalVO, Action<ExpeditionResultVO> callback)
		{
			JsonData data = new JsonData ();
			data ["area_code"] = areaVO.code;
			data ["is_friend"] = playerRentalVO.is_friend;
			data ["rental_owner_name"] = playerRentalVO.player_vo.name;
			data ["rental_owner_rank"] = playerRentalVO.player_vo.rank;

			loader.PostJSON ("/api/solo_battles/skip_area.json", data, delegate(JsonData json) {
				ExpeditionResultVO expeditionResultVO = BuildExpeditionResultVO (json);
				callback (expeditionResultVO);
			}, null, false, null, false);
		}

		public void AbortRestart ()
		{
			loader.PostJSON ("/api/solo_battles/abort_restart.json");
		}

		/// <summary>
		/// The area is parsed from json["field"]["area"], and the caller's own units come from
		/// "my_unit". The full party list is built from the whole reply by the rental proxy and
		/// passed back separately.
		/// </summary>
		public void Restart (Action<AreaVO, SoloBattleFieldVO, SoloBattleRewardVO, List<UnitVO>> callback, AppLoader.ErrorCallback errorCallback)
		{
            loader.PostJSON ("/api/solo_battles/restart.json", null, (json) => {
                var areaVO = App.proxy.fieldProxy.BuildAreaVO(json["field"]["area"]);
				App.proxy.playerProxy.UpdateSelfPlayerVO (json ["player"]);
				SoloBattleFieldVO fieldVO = BuildSoloBattleFieldVO (json ["field"]);
				SoloBattleRewardVO rewardVO = new SoloBattleRewardVO (json ["reward"]);
				fieldVO.playerItemVOs = BuildSoloBattlePlayerItemVOs (json ["items"]);
				App.proxy.unitProxy.UpdateUnitVOs (json ["my_unit"], true);
				List<UnitVO> unitVOs = App.proxy.playerRentalProxy.BuildFieldPartyUnitVOs (json);
				callback (areaVO, fieldVO, rewardVO, unitVOs);
			}, errorCallback);
		}

		/// <summary>
		/// Sends the run's progress from the save data. With no callback the result is not parsed
		/// and the current region is left as it was, but the save data is still reset.
		/// </summary>
		public void Exit (Action<ExpeditionResultVO> callback = null)
		{
			var saveData = SavableSingleton<Battle.Solo.SaveData>.Instance;

			JsonData data = new JsonData ();
			JsonData point_codes = new JsonData ();
			// Typed as an array up front, like the exp lists below, so a run with no cleared
			// points still sends an array.
			point_codes.SetJsonType (JsonType.Array);
			foreach (int code in saveData.clearedPointCodes) {
				point_codes.Add (code);
			}
			JsonData unit_datas = new JsonData ();
			unit_datas.SetJsonType (JsonType.Array);
			foreach (Battle.Solo.UnitData unitData in saveData.unitDatas) {
				JsonData unit_data = new JsonData ();
				unit_data ["id"] = unitData.id;
				// Each exp list starts as a fresh JsonData typed as an array, so an empty list is
				// sent as an empty array.
				unit_data ["oexp"] = new JsonData ();
				unit_data ["oexp"].SetJsonType (JsonType.Array);
				foreach (int exp in unitData.offense_exps) {
					unit_data ["oexp"].Add (exp);
				}
				unit_data ["dexp"] = new JsonData ();
				unit_data ["dexp"].SetJsonType (JsonType.Array);
				foreach (int exp in unitData.defense_exps) {
					unit_data ["dexp"].Add (exp);
				}

				unit_datas.Add (unit_data);
			}
			// Each used item is sent as a two-element [code, num] pair; for example, code 5 used
			// twice gives [5,2]. With no used items, one empty element is added, so the list
			// always has at least one entry.
			JsonData used_items = new JsonData ();
			if (saveData.usedItems.Count == 0) {
				JsonData item_data = new JsonData ();
				used_items.Add (item_data);
			} else {
				foreach (Battle.Solo.Item item in saveData.usedItems) {
					JsonData item_data = new JsonData ();
					item_data.Add (item.code);
					item_data.Add (item.num);
					used_items.Add (item_data);
				}
			}
			data ["point_codes"] = point_codes;
			data ["unit_datas"] = unit_datas;
			data ["used_items"] = used_items;
			data ["battle_time"] = Battle.UI.BattleTimer.TruncationTime (App.core.totalBattleTime);

			// Reloads the player, then fetches new arrivals, then builds the result. The save data
			// is reset only inside the innermost callback, so it survives if either reload never
			// calls back.
			loader.PostJSON ("/api/solo_battles/exit_mobile.json", data, delegate(JsonData json) {
				App.proxy.playerProxy.LoadSelf (() => {
					App.proxy.playerProxy.NewArrival ((NewArrivalVO vo) => {
						if (callback != null) {
							var expeditionResultVO = BuildExpeditionResultVO (json);
							// The current region is overwritten from the result so that later
							// screens show the region the server reports.
							App.core.currentRegionVO.id = expeditionResultVO.region_id;
							App.core.currentRegionVO.name = expeditionResultVO.region_name;
							callback (expeditionResultVO);
						}
						saveData.Reset ();
					});
				});
			}, null, false, null, false);
		}

		public override void Surrender (Action callback = null)
		{
			loader.PostJSON ("/api/solo_battles/surrender.json", null, delegate(JsonData _) {
				if (callback != null) {
					callback ();
				}
			}, errorCallback: null);
		}

		/// <summary>
		/// Both "field" and "rewards" are mapped onto the same VO, so a key present in both ends up
		/// with the "rewards" value. For example, with cleared codes [1] and point 1 relating to
		/// [2,3], points 1, 2 and 3 end up reachable and all others do not.
		/// </summary>
		private SoloBattleFieldVO BuildSoloBattleFieldVO (JsonData json)
		{
			SoloBattleFieldVO fieldVO = new SoloBattleFieldVO ();
			json2vo (fieldVO, json ["field"]);
			json2vo (fieldVO, json ["rewards"]);
			fieldVO.cleared_point_codes = new List<int> ();
			for (var i = 0; i < json ["cleared_point_codes"].Count; i++) {
				fieldVO.cleared_point_codes.Add ((int)json ["cleared_point_codes"] [i]);
			}
			List<SoloBattlePointVO> points = new List<SoloBattlePointVO> ();
			List<int> reachableCodes = new List<int> ();
			for (var i = 0; i < json ["points"].Count; i++) {
				SoloBattlePointInfo soloBattlePointInfo = BuildSoloBattlePointVO (json ["points"] [i], fieldVO.cleared_point_codes);
				points.Add (soloBattlePointInfo.soloBattlePointVO);
				foreach (var reachableCode in soloBattlePointInfo.reachableCodes) {
					// Deduplicates codes, since several cleared points can lead to the same
					// neighbour.
					if (!reachableCodes.Contains (reachableCode)) {
						reachableCodes.Add (reachableCode);
					}
				}
				// When "selected_point_code" is null or matches no point, selectedPointVO keeps
				// its default.
				if (json ["selected_point_code"] != null && soloBattlePointInfo.soloBattlePointVO.code == (int)json ["selected_point_code"]) {
					fieldVO.selectedPointVO = soloBattlePointInfo.soloBattlePointVO;
				}
			}

			// This is a second pass because a point can be made reachable by a cleared point
			// listed after it.
			foreach (var point in points) {
				if (reachableCodes.Contains (point.code)) {
					point.reachable = true;
				}
			}

			// Must run after the list is complete, because the indexes it writes are positions in
			// this list.
			RemapRelations (points);

			fieldVO.points = points;
			fieldVO.item_use_count_limit = (int)json ["item_use_count_limit"];
			fieldVO.boss_field = ((bool)json ["field"] ["boss_field"]);
			return fieldVO;
		}

		/**
		 * SoloBattlePointVOのrelation_indexを振りなおす(mapEditorで同じ番号の場所が複数あったり、欠番があった場合に必要)
		 */
		private void RemapRelations (List<SoloBattlePointVO> points) {
			// Each relation code is resolved by a linear search, and the first point with that
			// code wins; a code with no matching point is dropped. For example, with codes
			// [10,20,30], point 10's relations [30,99] give relation_indexes [2]. Indexes are
			// appended, so this relies on the empty lists made in BuildSoloBattlePointVO.
			for(var i = 0; i < points.Count; i++)
			{
				var point = points[i];
				point.relation_index = i;
				for (var j = 0; j < points[i].relations.Count; j++) {
					for(var k = 0; k < points.Count; k++)
					{
						if(points[k].code == points[i].relations[j])
						{
							points[i].relation_indexes.Add(k);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A cleared point is marked cleared and reachable and reports all its relations as
		/// reachable. Other points start unreachable and may be switched on later by the field
		/// builder. Content is built only when "content" is non-null.
		/// </summary>
		private SoloBattlePointInfo BuildSoloBattlePointVO (JsonData json, List<int> clearedPointCodes)
		{
			SoloBattlePointInfo item = new SoloBattlePointInfo ();
			SoloBattlePointVO vo = new SoloBattlePointVO ();
			List<int> reachableCodes = new List<int> ();
			json2vo (vo, json);
			vo.relations = new List<int> ();
			vo.relation_indexes = new List<int> ();
			for (var i = 0; i < json ["relations"].Count; i++) {
				vo.relations.Add ((int)json ["relations"] [i]);
			}
			if (clearedPointCodes.Contains (vo.code)) {
				vo.cleared = true;
				vo.reachable = true;
				for (var j = 0; j < vo.relations.Count; j++) {
					reachableCodes.Add (vo.relations [j]);
				}
			} else {
				vo.cleared = false;
				vo.reachable = false;
			}
			if (json ["content"] != null) {
				Content content = new Content ();
				json2vo (content, json ["content"]);
				vo.content = content;
			}

			item.soloBattlePointVO = vo;
			item.reachableCodes = reachableCodes;
			return item;
		}

		/// <summary>
		/// Builds one item per array element, in reply order.
		/// </summary>
		private List<SoloBattlePlayerItemVO> BuildSoloBattlePlayerItemVOs (JsonData json)
		{
			List<SoloBattlePlayerItemVO> playerItemVOs = new List<SoloBattlePlayerItemVO> ();
			for (var i = 0; i < json.Count; i++) {
				playerItemVOs.Add (new SoloBattlePlayerItemVO (json [i]));
			}
			return playerItemVOs;
		}

		/// <summary>
		/// Sets up the battle locally with no request. UpdateBattleUnits runs after the parties are
		/// added, so it sees both enemy and player units. The App.core fields are set before the
		/// callback so that it can read them.
		/// </summary>
		public void SoloBattleStart (int pointCode, int enemyGroupCode, Action<Battle.SoloBattle> callback)
		{
			BattleVO battleVO = new BattleVO ();
			battleVO.battleType = BattleVO.BattleType.SOLO;
			battleVO.mode = 0;
			battleVO.enemy_unitVOs = BuildEnemyUnitVOs (enemyGroupCode);
            battleVO.bgm_path = FindBgmPath(enemyGroupCode);
			AddSelfBattleParties(battleVO);
			battleVO.UpdateBattleUnits ();

			App.core.currentBattleVO = battleVO;
			App.core.currentSoloBattle = new Battle.SoloBattle ();
			App.core.currentSoloBattlePointCode = pointCode;
			App.core.currentSoloBattle.enemy_group_code = enemyGroupCode;
			App.core.currentBattleVO.iEnemyGroupCode = enemyGroupCode;

			callback (App.core.currentSoloBattle);
		}

		/// <summary>
		/// Same setup as SoloBattleStart, except that it creates a tutorial battle object and
		/// leaves currentSoloBattle untouched.
		/// </summary>
		public void TutorialSoloBattleStart (int pointCode, int enemyGroupCode, Action<Battle.TutorialSoloBattle> callback)
		{
			BattleVO battleVO = new BattleVO ();
			battleVO.battleType = BattleVO.BattleType.SOLO;
			battleVO.mode = 0;
			battleVO.enemy_unitVOs = BuildEnemyUnitVOs (enemyGroupCode);
            battleVO.bgm_path = FindBgmPath(enemyGroupCode);
			AddSelfBattleParties(battleVO);
			battleVO.UpdateBattleUnits ();

			App.core.currentBattleVO = battleVO;
			App.core.currentSoloBattlePointCode = pointCode;
			App.core.currentTutorialSoloBattle = new Battle.TutorialSoloBattle ();
			App.core.currentTutorialSoloBattle.enemy_group_code = enemyGroupCode;
			App.core.currentBattleVO.iEnemyGroupCode = enemyGroupCode;

			callback (App.core.currentTutorialSoloBattle);
		}

        /// <summary>
        /// An unknown code is logged and yields a null BGM path rather than an exception.
        /// </summary>
        private string FindBgmPath(int enemyGroupCode)
        {
            EnemyGroupVO groupVO;
            if (App.core.EnemyGroupVOs.TryGetValue(enemyGroupCode, out groupVO))
            {
                return groupVO.bgm_path;
            }
            Utils.Log("[SoloBattleProxy.FindBgmPath] not found EnemyGroupVO, code:" + enemyGroupCode, Utils.LogLevel.INFO, false);
            return null;
        }

		private List<EnemyUnitVO> BuildEnemyUnitVOs (int enemy_group_code)
		{
			// Uses the indexer directly, so an unknown code throws KeyNotFoundException here,
			// whereas FindBgmPath tolerates it.
			EnemyGroupVO enemyGroupVO = App.core.EnemyGroupVOs [enemy_group_code];
			return enemyGroupVO.enemy_units.Select ((enemyUnitMaster) => {
				return BuildEnemyUnitVO (enemyUnitMaster);
			}).ToList ();
		}

		private EnemyUnitVO BuildEnemyUnitVO (Enemy master)
		{
			EnemyUnitVO vo = new EnemyUnitVO ();
			vo.id = master.id;
			vo.name = master.name;
			vo.battle_index = master.battle_index;
			vo.code = master.code;
			vo.chip_path = master.chip_path;
			vo.thumb_small_path = master.thumb_large_path;
			vo.thumb_large_path = master.thumb_large_path;
			vo.size = master.size;
			vo.max_hp = vo.real_hp = master.max_hp;
			vo.max_mp = vo.real_mp = 0;
			// Each attack's effect is looked up by name in the game info table, in the
			// dictionary's value order.
			vo.battle_effects = master.attacks.Values.Select ((attack) => {
				return App.core.gameInfoVO.battle_effect_vos [attack.effect_name];
			}).ToList ();
			return vo;
		}

		/// <summary>
		/// Optional keys are checked with Keys.Contains before reading, and all other keys are cast
		/// directly. A view_type of 1 marks the result as an event, and map_name falls back to the
		/// current field's name. As side effects, it updates cached units and the player's current
		/// event point.
		/// </summary>
		private ExpeditionResultVO BuildExpeditionResultVO (JsonData json)
		{
			ExpeditionResultVO item = new ExpeditionResultVO ();
			if (json.Keys.Contains ("map_name")) {
				item.map_name = (string)json ["map_name"];
			} else {
				item.map_name = App.core.currentSoloBattleFieldVO.map_name;
			}
			item.region_name = (string)json ["region_name"];
			item.region_id = (int)json ["region_id"];
			item.is_event = ((int)json ["view_type"] == 1);
			item.money = (int)json ["money"];
			item.rank_exp = (int)json ["rank_exp"];
			item.up_rank_num = (int)json ["up_rank_num"];
			item.up_max_ap = (int)json ["up_max_ap"];
			item.exp = (int)json ["exp"];
			item.bonus_exp = (int)json ["bonus_exp"];
			item.is_achieve_reward = (bool)json ["is_achieve_reward"];
			if (json.Keys.Contains ("first_achievement_point_bonus")) {
				item.first_achievement_point_bonus = (int)json ["first_achievement_point_bonus"];
			}
			item.rental_owner_is_friend = (bool)json ["rental_owner_is_friend"];
			item.rental_owner_rank = (int)json ["rental_owner_rank"];
			item.rental_owner_name = (string)json ["rental_owner_name"];
			if (json.Keys.Contains ("time_attack_result") && json ["time_attack_result"] != null) {
				JsonData jsonTimeData = json ["time_attack_result"];
				TimeAttackVO timeVO = new TimeAttackVO ();
				timeVO.best_time = (double)jsonTimeData ["time"];
				timeVO.best_rank = (int)jsonTimeData ["rank"];
				timeVO.graphic = (string)jsonTimeData ["graphic"];
				if (jsonTimeData.Keys.Contains ("receive_item") && jsonTimeData ["receive_item"] != null) {
					timeVO.records = App.proxy.fieldProxy.BuildTimeAttackRecordVOs (jsonTimeData ["receive_item"], timeVO.best_rank);
				}
				item.time_attack = timeVO;
			}
			if (json.Keys.Contains ("is_great_success")) {
				item.is_great_success = (bool)json ["is_great_success"];
			}
			for (var i = 0; i < json ["units"].Count; i++) {
				// The reference unit is null when no cached unit has this id, and it is passed on
				// as is.
				UnitVO referenceUnitVO = App.core.unitVOs.FirstOrDefault ((vo) => {
					return vo.id == (int)json ["units"] [i] ["unit"] ["id"];
				});
				App.proxy.unitProxy.BuildOrUpdateUnitVO (json ["units"] [i] ["unit"], referenceUnitVO);
				LevelUpResultUnitVO unit = BuildLevelUpResultUnitVO (json ["units"] [i], referenceUnitVO);
				unit.exp_old = (int)json ["units"] [i] ["unit"] ["exp_old"];
				unit.exp_next_old = (int)json ["units"] [i] ["unit"] ["exp_next_old"];
				unit.merit_exp_old = (int)json ["units"] [i] ["unit"] ["merit_exp_old"];
				item.levelUpResultUnitVOs.Add (unit);
			}
			for (var i = 0; i < json ["items"].Count; i++) {
				ItemVO vo = new ItemVO ();
				json2vo (vo, json ["items"] [i]);
				item.itemVOs.Add (vo);
			}
			if (json.Keys.Contains ("event_point")) {
				for (var i = 0; i < json ["event_point"].Count; i++) {
					EventEnemyPointResultVO vo = new EventEnemyPointResultVO ();
					json2vo (vo, json ["event_point"] [i]);
					item.eventEnemyPointResultVOs.Add (vo);
				}
			}
			if (json.Keys.Contains ("event_reward_info")) {
				App.core.playerVO.current_event_point = (int)json ["event_reward_info"] ["current_point"];
				JsonData eventRewards = json ["event_reward_info"] ["achieved_reward_list"];
				item.eventRewardVOs = App.proxy.rankingEventProxy.BuildEventRewards (eventRewards);
			}
            if (json.Keys.Contains("open"))
            {
                item.open_areas = BuildOpenAreas(json["open"]);
            }

			return item;
		}

		/// <summary>
		/// Units in the current party form the single player party; every other field party unit
		/// becomes a carrier. Any unit not owned is flagged as a friend unit on the shared UnitVO
		/// itself.
		/// </summary>
		protected override void AddSelfBattleParties (BattleVO vo)
		{
			BattlePartyVO party = new BattlePartyVO ();
			party.player_name = App.core.playerVO.name;
			party.player_id = App.core.playerVO.id;
			List<UnitVO> carrierUnitVOs = new List<UnitVO> ();
			foreach (UnitVO unit in App.core.fieldPartyUnitVOs) {
				if (unit.in_current_party) {
					party.unitVOs.Add (unit);
				} else {
					carrierUnitVOs.Add (unit);
				}
				if (!unit.isOwn) {
					unit.is_friend_unit = true;
				}
			}

			party.UnitSortOrderAscending ();
			vo.battle_partyVOs.Add (party);
			vo.carrier_unitVOs = carrierUnitVOs;
		}

        /// <summary>
        /// Returns null when the data is not an array. Weekly entries keep only the first per
        /// region and blank the area name, so two weekly entries for region 4 yield one entry with
        /// area_name "". All values are strings, and "story" becomes "true" or "false".
        /// </summary>
        public List<Dictionary<string,string>> BuildOpenAreas(JsonData jsonData)
        {
            if (jsonData.IsArray)
            {
                List<int> weeklyRegionList = new List<int>();
                var areasData = new List<Dictionary<string, string>>();
                UnityEngine.Debug.Log("SoloBattleProxy.BuildOpenAreas");
                for (int i = 0; i < jsonData.Count; i++)
                {
                    var json = jsonData[i];
                    var areaData = new Dictionary <string, string>();
                    Boolean is_weekly = (Boolean)json["is_weekly"];
                    int region_code = (int)json["region_code"];
                    // Only weekly entries are deduplicated; non-weekly entries for the same region
                    // are all kept.
                    if (is_weekly && weeklyRegionList.Contains(region_code))
                    {
                        continue;
                    }
                    areaData["region_name"] = (string)json["region_name"];
                    areaData["region_code"] = ((int)json["region_code"]).ToString();
                    if (is_weekly)
                    {
                        areaData["area_name"] = string.Empty;
                        weeklyRegionList.Add(region_code);
                    }
                    else
                    {
                        areaData["area_name"] = (string)json["area_name"];
                    }
                    areaData["story"] = (bool)json["story"] == false ? "false" : "true";
                    UnityEngine.Debug.Log("open area exists region_name:" + (string)json["region_name"] + " area_name:" + (string)json["area_name"]);
                    areasData.Add(areaData);
                }
                return areasData;
            }
            return null;
        }
	}
}
