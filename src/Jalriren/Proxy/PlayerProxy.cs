/*
 * Handles the logged-in player's account: creation, loading, polling, settings, login bonuses and
 * looking up other players. Most reads write into shared state on App.core, App.main or App.loader
 * instead of returning values. UpdateSelfPlayerVO fills App.core.playerVO in place through
 * BuildPlayerVO and marks it as self, while UpdateConfigVO copies audio and effect settings into
 * App.main. BuildPlayerVO also builds fresh objects for other players. SetLoginBonuses turns each
 * bonus block from ReceiveLoginBonus into a LoginBonusVO, stored on App.core by its kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy {
	public class PlayerProxy : BaseProxy {
		public PlayerProxy() : base() {

		}

		/// <summary>
		/// Sends the same character fields as Create, without the transfer code, password and
		/// os_type, and hands back the raw reply. No error callback is given.
		/// </summary>
		public void Confirm(string name, string invite_code, int job_code, int hair_style, int hair_color, Action<JsonData> callback) {
			var json = new JsonData();
			json["name"] = name;
			json["invite_code"] = invite_code;
			json["job_code"] = job_code;
			json["hair_style"] = hair_style;
			json["hair_color"] = hair_color;

			loader.PostJSON("/api/players/confirm.json", json, json2 => {
				callback(json2);
			}, null, false);
		}

		public void Create(string name, string invite_code, int job_code, int hair_style, int hair_color, string transfer_code, string transfer_pass, Action<JsonData> callback = null, AppLoader.ErrorCallback errorCallback = null) {
			var json = new JsonData();
			json["name"] = name;
			json["invite_code"] = invite_code;
			json["job_code"] = job_code;
			json["hair_style"] = hair_style;
			json["hair_color"] = hair_color;
			json["transfer_code"] = transfer_code;
			json["transfer_pass"] = transfer_pass;
			json["os_type"] = 2;

			// The callback is optional here and is skipped when null.
			loader.PostJSON("/api/players.json", json, json2 => {
				if (callback != null) callback(json2);
			}, errorCallback);
		}

		public void CheckPlayerCreated(Action<bool> callback) {
			loader.GetJSON("/api/players/check_player_created.json", null, json => {
				// client_id is stored on the shared loader before the callback runs. A missing
				// player_created key makes the bool cast fail.
				App.loader.client_id = (string)json["client_id"];
				var player_created = (bool)json["player_created"];
				callback(player_created);
			});
		}

		public void CanRestart(Action<bool, bool> callback) {
			loader.GetJSON("/api/players/can_restart.json", null, json => {
				callback((bool)json["can_solo_restart"], (bool)json["can_raid_restart"]);
			});
		}

		public void LoadSelf(Action callback) {
			loader.GetJSON("/api/players.json", null, json => {
				UpdateSelfPlayerVO(json);
				callback();
			});
		}

		public void Polling(Action callback, bool isShowModal = true) {
			// isShowModal is passed through to the loader. The player block is always applied, and
			// travels are merged only when the key is present.
			loader.GetJSON("/api/players/info.json", null, json => {
				UpdateSelfPlayerVO(json["player"]);
				if(json.Keys.Contains("travels")) {
					UpdateSelfTravelUnitVOs(json["travels"]);
				}
				callback();
			}, null, null, isShowModal);
		}

		public void LoadFieldBuffs() {
			loader.GetJSON("/api/players/field_buffs.json", null, json => {
				UpdateFieldBuffVOs(json["buffs"]);

				var json_named_battle_ids = json["named_battle_ids"];
				// The named battle ids are cleared first and then re-added, so App.core ends up
				// holding exactly the ids in the latest reply.
				App.core.ClearNamedBattleIds();
				for (var i = 0; i < json_named_battle_ids.Count; i++) {
					App.core.AddNamedBattleId((int)json_named_battle_ids[i]);
				}
			});
		}

		public void LoadOther(int playerId, Action<PlayerVO, List<UnitVO>> callback) {
			loader.GetJSON("/api/players/"  + playerId + ".json", null, json => {
				var playerVO = BuildPlayerVO(json);
				var unitVOs = new List<UnitVO>();
				for (var i = 0; i < json.Count; i++) {
					var unitJson = json[i];
					var unitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(unitJson);
					unitVOs.Add(unitVO);
				}
				callback(playerVO, unitVOs);
			});
		}

		public void LoadOtherFromDisplayId(int displayId, Action<PlayerVO, UnitVO> callback) {
			var json = new JsonData();
			json["display_id"] = displayId;

			// The same reply feeds both the player and its support_unit, and support_unit goes
			// through unitProxy.BuildOrUpdateUnitVO.
			loader.PostJSON("/api/players/search_display_id.json", json, json2 => {
				var playerVO = BuildPlayerVO(json2);
				var unitVO = App.proxy.unitProxy.BuildOrUpdateUnitVO(json2["support_unit"]);
				
				callback(playerVO, unitVO);
			}, null);
		}

		public void UpdateName(string name, Action callback, AppLoader.ErrorCallback error_callback = null) {
			var json = new JsonData();
			json["name"] = name;

			loader.PostJSON("/api/players/update_name.json", json, new_json => {
				// The name the server returns is stored, not the one sent. It is copied onto the
				// first unit with player_unit_flg, and First throws if there is no such unit.
				App.core.playerVO.name = (string)new_json["name"];
				App.core.unitVOs.First(vo => vo.player_unit_flg).name = App.core.playerVO.name;
				callback();
			}, error_callback);
		}

		public void UpdateConfig(ConfigVO configVO, Action callback, AppLoader.ErrorCallback error_callback = null) {
			// The reply goes through UpdateConfigVO, so volume and effect changes reach App.main
			// before callback runs.
			var json = configVO.ToParams();

			loader.PostJSON("/api/players/update_config.json", json, new_json => {
				UpdateConfigVO(new_json);
				callback();
			}, error_callback);
		}

		public void UpdateEmotion(int emotion, string comment, Action callback, AppLoader.ErrorCallback error_callback) {
			var json = new JsonData();
			json["emotion"] = emotion;
			json["comment"] = comment;

			loader.PostJSON("/api/players/update_emotion.json", json, new_json => {
				// The reply is written into the existing emotionVO in place.
				json2vo(App.core.playerVO.emotionVO, new_json);
				callback();
			}, error_callback);
		}

		public void UpdateChatFilter(ConfigVO configVO, Action callback) {
			// Only the chat fields of the config are sent, but the reply is applied like a full
			// config update.
			var json = configVO.ToParamsForChat();

			loader.PostJSON("/api/players/update_chat_filter.json", json, new_json => {
				UpdateConfigVO(new_json);
				callback();
			}, null);
		}

		//アーリバル（到着状態を取得）
		public void NewArrival(Action<NewArrivalVO> callback) {
			loader.GetJSON("/api/players/mypage_new_arrival.json", null, json => {
				var vo = BuildNewArrivalVO(json);
				// The quest and enemy catalog flags are set through Value before the optional
				// callback. SchoolNewArrival does the same with its own VO.
				App.core.isCompleteQuest.Value = vo.is_quest;
				App.core.isCompleteEnemyCatalog.Value = vo.is_enemy_catalog;
				if (callback != null) callback(vo);
			});
		}

		//アーリバル（到着状態を取得）
		public void SchoolNewArrival(Action<SchoolNewArrivalVO> callback) {
			loader.GetJSON("/api/players/school_new_arrival.json", null, json => {
				var vo = BuildSchoolNewArrivalVO(json);
				App.core.isCompleteQuest.Value = vo.is_quest;
				App.core.isCompleteEnemyCatalog.Value = vo.is_enemy_catalog;
				if (callback != null) callback(vo);
			});
		}

		public void RceivedFriendGachaPoint(Action<RceivedFriendGachaPointVO> callback) {
			loader.PostJSON("/api/players/receive_friend_gacha_point.json", null, json => {
				var vo = new RceivedFriendGachaPointVO();
				json2vo(vo, json);
				callback(vo);
			});
		}

		//ログインボーナス受取
		public void ReceiveLoginBonus(Action callback) {
			// Each bonus block is handled only when its key is present. The kinds 1, 101 and 102
			// decide both the day-count field and the App.core slot inside SetLoginBonuses.
			loader.PostJSON("/api/players/receive_login_bonus.json", null, json => {
				if (json.Keys.Contains("normal_bonus")) {
					SetLoginBonuses(1, json["normal_bonus"]);
				}
				if (json.Keys.Contains("beginner_bonus")) {
					SetLoginBonuses(101, json["beginner_bonus"]);
				}
				if (json.Keys.Contains("special_bonus")) {
					SetLoginBonuses(102, json["special_bonus"]);
				}
				callback();
			}, null, false);
		}

		public void SetLoginBonuses(int kind, JsonData json) {
			var loginBonusVO = new LoginBonusVO();
			var loginBonusItemVOs = new List<LoginBonusItemVO>();
			json2vo(loginBonusVO, json);
			// Without bonus_list, the VO keeps whatever bonus_list json2vo or its defaults gave
			// it.
			if (json.Keys.Contains("bonus_list")) {
				var jsonLogin = json["bonus_list"];
				for (var i = 0; i < jsonLogin.Count; i++) {
					var loginBonuses = new LoginBonusItemVO();
					json2vo(loginBonuses, jsonLogin[i]);
					// The day-count key depends on kind: day_count for 1, beginner_day_count for
					// 101 and special_day_count for 102. Any other kind logs an error and leaves
					// day_count as json2vo set it.
					switch(kind) {
					case 1:
						loginBonuses.day_count = (int)jsonLogin[i]["day_count"];
						break;
					case 101:
						loginBonuses.day_count = (int)jsonLogin[i]["beginner_day_count"];
						break;
					case 102:
						loginBonuses.day_count = (int)jsonLogin[i]["special_day_count"];
						break;
					default:
						Debug.logger.LogError("Error", "[PlayerProxy:SetLoginBonuses] invalid LoginBonus kind, kind:" + kind);
						break;
					}
					if (jsonLogin[i].Keys.Contains("reward_master")) {
						// Reward types 1 to 6 build an equipment VO and 7 to 9 an item VO. Both
						// get an icon path from graphic_id, so graphic_id "sword01" gives
						// /assets/belongings/sword01.png. Types 10, 11 and any others build
						// nothing.
						switch(loginBonuses.reward_type) {
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							loginBonuses.equipmentVO = BuildEquipmentVO(jsonLogin[i]["reward_master"]);
							loginBonuses.equipmentVO.icon_path = "/assets/belongings/" + (string)jsonLogin[i]["reward_master"]["graphic_id"] + ".png";
							// The equipment type is overwritten with the reward type, so it is a
							// number from 1 to 6.
							loginBonuses.equipmentVO.type = loginBonuses.reward_type;
							break;
						case 7:
						case 8:
						case 9:
							loginBonuses.itemVO = BuildItemVO(jsonLogin[i]["reward_master"]);
							loginBonuses.itemVO.icon_path = "/assets/belongings/" + (string)jsonLogin[i]["reward_master"]["graphic_id"] + ".png";
							break;
						case 10:
							break;
						case 11:
							break;
						default:
							break;
						}
					}
					if (kind == 1 && jsonLogin.Count != loginBonusVO.days_of_month
					    && i == jsonLogin.Count - 1) {
						loginBonusItemVOs[loginBonusVO.days_of_month - 1] = loginBonuses;
						loginBonusItemVOs[loginBonusVO.days_of_month - 1].day_count = loginBonusVO.days_of_month;
					}
					loginBonusItemVOs.Add(loginBonuses);
				} // for
				loginBonusVO.bonus_list = loginBonusItemVOs;
			} // if

			// kind is stored on the VO and again picks the App.core slot. An unknown kind logs an
			// error and the VO is dropped.
			loginBonusVO.kind = kind;
			switch(kind) {
			case 1:
				App.core.loginBonusVO = loginBonusVO;
				break;
			case 101:
				App.core.beginnerLoginBonusVO = loginBonusVO;
				break;
			case 102:
				App.core.specialLoginBonusVO = loginBonusVO;
				break;
			default:
				Debug.logger.LogError("Error", "[PlayerProxy:SetLoginBonuses] invalid LoginBonus kind, kind:" + kind);
				break;
			}
		} // SetLoginBonuses

		public void UpdateSelfPlayerVO(JsonData json) {
            // Writes into the existing App.core.playerVO, so references to it elsewhere stay
            // valid. is_self is set after BuildPlayerVO because that method always resets it to
            // false.
            var playerVO = App.core.playerVO;
			BuildPlayerVO(json, playerVO);
			playerVO.is_self = true;
			var keys = json.Keys;
			if (keys.Contains("configs")) {
				UpdateConfigVO(json["configs"]);
			}
		}

		public PlayerVO BuildPlayerVO(JsonData json, PlayerVO vo = null) {
			if (vo == null) vo = new PlayerVO();
			json2vo(vo, json);
			var keys = json.Keys;
			if (keys.Contains("emotion")) {
				json2vo(vo.emotionVO, json["emotion"]);
			}
			// client_tutorial_step is copied from tutorial_step only while it is still 0, so once
			// it holds a nonzero value, later loads do not overwrite it.
			if (keys.Contains("tutorial_step") && vo.client_tutorial_step == 0) {
				vo.client_tutorial_step = vo.tutorial_step;
			}
			if (keys.Contains("last_accessed_at")) {
				// A null timestamp leaves last_accessed_at as it was. DateTime.Parse uses the
				// current culture and throws on a string it cannot read.
				var str = json["last_accessed_at"];
				if (str != null) {
					vo.last_accessed_at = DateTime.Parse(str.ToString());
				}
			}
			vo.is_self = false;
			return vo;
		}

		/// <summary>
		/// For each travel entry, every local unit whose id matches unit_id gets left_sec and
		/// returnable. Entries that match no unit change nothing.
		/// </summary>
		private void UpdateSelfTravelUnitVOs(JsonData json) {
			for (var i = 0; i < json.Count; i++) {
				foreach (UnitVO vo in App.core.unitVOs) {
					JsonData jsonData = json[i];
					int unitID = (int)jsonData["unit_id"];
					if (vo.id == unitID) {
						vo.id = unitID;
						vo.left_sec = (int)jsonData["left_sec"];
						vo.returnable = (bool)jsonData["returnable"];
					}
				}
			}
		}

		private void UpdateConfigVO(JsonData json) {
			json2vo(App.core.configVO, json);
			// App.main takes the volumes and battle effect type from configVO after json2vo has
			// filled it.
			App.main.main_volume = App.core.configVO.main_volume;
			App.main.bgm_volume = App.core.configVO.bgm_volume;
			App.main.se_volume = App.core.configVO.se_volume;
			App.main.battle_effect_type = App.core.configVO.battle_effect_type;
		}

		private void UpdateFieldBuffVOs(JsonData json) {
		}

		private NewArrivalVO BuildNewArrivalVO(JsonData json) {
			var vo = new NewArrivalVO();
			json2vo(vo, json);
			// new_notice_time is parsed only when the value is not null, and otherwise keeps its
			// default.
			var str = json["new_notice_time"];
			if (str != null) {
				vo.new_notice_time = DateTime.Parse(str.ToString());
			}

			return vo;
		}

		private SchoolNewArrivalVO BuildSchoolNewArrivalVO(JsonData json) {
			var vo = new SchoolNewArrivalVO();
			json2vo(vo, json);
			
			return vo;
		}
	}
}
