/*
 * Loads and changes the player's passive skills. LoadPassives refreshes ability and status data
 * from one GET. LoadBoard fetches one page of the board, writes the remaining passive points onto
 * the shared player, and builds a PassiveBoardVO. Obtain sends a tree node's code, then reloads
 * the party units before reporting the server's page_complete flag. CheckReset hands back the raw
 * reply, and Reset reports only that it finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy {
	public class PassiveProxy : BaseProxy {
		public PassiveProxy() : base() {

		}

		public void LoadPassives(Action callback) {
			loader.GetJSON("/api/passives.json", null, json => {
				UpdatePassiveAbilityVOs(json["passive_abilities"]);
				UpdatePassiveStatusVOs(json["passive_statuses"]);
				callback();
			});
		}

		public void LoadBoard(int page, Action<PassiveBoardVO> callback) {
			// A negative page sends no page parameter at all. For example, page 2 sends page=2,
			// while page -1 sends an empty query.
			Dictionary<string, string> queryParams = page >= 0 ? new Dictionary<string, string>() {
				{"page", page.ToString()}
			} : new Dictionary<string, string>();
				
			loader.GetJSON("/api/passives/board.json", queryParams, json => {
				// The points are stored on App.core.playerVO before the board is built, so
				// anything reading the player sees the new value by the time callback runs.
				App.core.playerVO.passive_point = (int)json["passive_point"];

				var passiveBoardVO = BuildPassiveBoard(json);

				callback(passiveBoardVO);
			});
		}

		public void Obtain(PassiveTreeVO passiveTreeVO, Action<bool> callback, AppLoader.ErrorCallback error_callback = null) {
			var json = new JsonData();
			json["code"] = passiveTreeVO.code;

			loader.PostJSON("/api/passives/obtain.json", json, json2 => {
				App.proxy.unitProxy.LoadSelfPartyUnits(() => {
					// The callback waits for the unit reload, and json2, the obtain reply, is
					// still read inside it.
					callback((bool)json2["page_complete"]);
				});
			}, error_callback);
		}

		public void CheckReset(Action<JsonData> callback, AppLoader.ErrorCallback error_callback = null) {
			loader.GetJSON("/api/passives/check_reset.json", null, json => {
				callback(json);
			}, error_callback);
		}

		public void Reset(Action callback, AppLoader.ErrorCallback error_callback = null) {
			loader.PostJSON("/api/passives/reset.json", null, json => {
				callback();
			}, error_callback);
		}

		private PassiveBoardVO BuildPassiveBoard(JsonData json) {
			var vo = new PassiveBoardVO();

			var jsonLeafs = json["leafs"];
			PassiveTreeVO passiveTreeVO = null;
			// Each leaf becomes one PassiveTreeVO in array order. The page and slot counts are
			// read after the loop, and a missing key there makes the int cast fail.
			for (var i = 0; i < jsonLeafs.Count; i++) {
				passiveTreeVO = new PassiveTreeVO();
				json2vo(passiveTreeVO, jsonLeafs[i]);
				vo.passiveTreeVOs.Add(passiveTreeVO);
			}

			vo.current_page = (int)json["current_page"];
			vo.max_page = (int)json["max_page"];
			vo.free_slot = (int)json["free_slot"];
			vo.max_slot = (int)json["max_slot"];
			vo.reset_item_count = (int)json["reset_item_count"];

			return vo;
		}
	}
}
