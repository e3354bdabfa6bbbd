/*
 * Talks to the matching endpoints and keeps the shared App.core matching state in step with the
 * replies: currentMatchingList and reserveMatchingList hold browse results, currentMatchingVO
 * holds the match the player is in, and currentReserveMatchingVO holds the reservation. create,
 * force_create and a successful join, password_join or join_random set currentMatchingVO and open
 * the realtime channel for its id through fayeProxy; a successful cancel and quit close that
 * channel and clear the field. member_list merges the server's roster into the existing reactive
 * player collection rather than replacing it, so subscribers see individual adds and removes. All
 * matching JSON passes through buildMatchingVO, which also assembles players, party units, the
 * enemy, rewards and items. member_list, poll and quit expect currentMatchingVO to have been set
 * by an earlier create or join.
 */
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.Proxy
{
    /*******************************
     * マルチプレイ関連のプロクシです
     *******************************/
    public class MatchingProxy : BaseProxy
    {
        /*****************************
         * 自分のマッチングのロード
         *****************************/
        public void load(System.Action callback)
        {
            // The reply wraps two arrays, "matchings" and "reserve_enemy_pops"; both core lists
            // are cleared first because buildMatchingVOs only appends.
            loader.GetJSON ("/api/matchings.json", null, (JsonData json) =>
            {
                App.core.currentMatchingList.Clear ();
                App.core.reserveMatchingList.Clear ();

                buildMatchingVOs (json ["matchings"], App.core.currentMatchingList);

				buildMatchingVOs (json ["reserve_enemy_pops"], App.core.reserveMatchingList);

                if (callback != null) {
                    callback ();
                }
            }, null, null, true, true);
        }

        /*****************************
         * 指定ドロップ可能ボスのリストをロード
         *****************************/
        public void LoadOpenPossibleEnemyList(int dropType, System.Action<List<MatchingVO>> callback, AppLoader.ErrorCallback errorCallback = null)
        {
            JsonData post_params = new JsonData ();
            // drop_type is sent as a string, e.g. 3 becomes "3".
            post_params ["drop_type"] = dropType.ToString();

            loader.PostJSON ("/api/matchings/open_possible_enemy_list.json", post_params, (JsonData json) =>
            {
                // Results go into a new local list rather than a core list, so this lookup leaves
                // App.core untouched; the reply itself is the array, with no wrapper key.
                List<MatchingVO> matching_list = new List<MatchingVO>();
                matching_list = buildMatchingVOs (json, matching_list);

                if (callback != null) {
                    callback (matching_list);
                }
            }, (WWW www) =>
            {
                // Wraps the optional error callback so the loader always receives a handler; the
                // WWW is forwarded only when a callback was supplied.
                if (errorCallback != null)  errorCallback(www);
            }, false, null, true, true);
        }

        /*****************************
         * 他人のマッチングのロード
         *****************************/
        public void LoadEnemyPopList(EnemyPopVO enemyPopVO, System.Action<List<MatchingVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData post_params = new JsonData ();
            post_params ["enemy_pop_code"] = enemyPopVO.code;

            loader.PostJSON ("/api/matchings/enemy_pop_list.json", post_params, (JsonData json) =>
            {
                // Replaces the shared currentMatchingList with the matchings for this enemy pop,
                // and the callback receives that same shared list.
                App.core.currentMatchingList.Clear ();

                buildMatchingVOs (json ["matchings"], App.core.currentMatchingList);
                //他の配列にはEnemyPopVOのデータが無いため、探し出した段階で作成する
                foreach (MatchingVO vo in App.core.currentMatchingList)
                {
                    // Every returned matching is given the same EnemyPopVO instance the caller
                    // passed in.
                    vo.enemyPopVO = enemyPopVO;
                }

                if (callback != null)
                {
                    callback (App.core.currentMatchingList);
                }
            }, error_callback, false, null, true, true);
        }
        /*****************************
         * マッチング作成
         *****************************/
        public void create(EnemyPopVO enemyPop, int have_require_item_num, int have_require_upper_item_num, string password, System.Action<MatchingVO> callback)
        {
            JsonData post_params = new JsonData ();
            // Only the code and password are sent; the two item counts never reach the server and
            // are written onto the returned VO afterwards.
            post_params ["code"] = enemyPop.code;
            post_params ["password"] = password;

            //マッチング作成
            loader.PostJSON ("/api/matchings.json", post_params, (JsonData json) =>
            {
                MatchingVO matchingVO = buildMatchingVO (json);
                matchingVO.enemyPopVO = enemyPop;
                matchingVO.have_require_item_num = have_require_item_num;
                matchingVO.have_require_upper_item_num = have_require_upper_item_num;

                //現在のマッチングをコアに登録.PVPで利用するためのもの
                App.core.currentMatchingVO = matchingVO;
                // The channel is opened for the id of the match just stored in core, so channel
                // and stored match agree.
                App.proxy.fayeProxy.OpenMatchingCh (matchingVO.id);
            
                if (callback != null)
                {
                    callback (App.core.currentMatchingVO);
                }
            }, null, false, null ,true, true);
        }
        
        /*****************************
         * 強制マルチ化
         *****************************/
        public void force_create(EnemyPopVO enemyPop, System.Action<MatchingVO> callback)
        {
            JsonData post_params = new JsonData ();
            post_params ["code"] = enemyPop.code;
            
            //マッチング作成
            loader.PostJSON ("/api/matchings/force_create.json", post_params, (JsonData json) =>
            {
                // Unlike create, the result keeps whatever enemyPopVO buildMatchingVO produced,
                // and no item counts are set on it.
                MatchingVO matchingVO = buildMatchingVO (json);
                
                //現在のマッチングをコアに登録.PVPで利用するためのもの
                App.core.currentMatchingVO = matchingVO;
                App.proxy.fayeProxy.OpenMatchingCh (matchingVO.id);
                
                if (callback != null)
                {
                    callback (matchingVO);
                }
            }, null, false, null, true, true);
        }
        
		/*****************************
		 * マッチングに参加
		 *****************************/
		public void join(MatchingVO matchingVO, System.Action<MatchingVO> callback, System.Action<int> matchErrorCallback = null, AppLoader.ErrorCallback errorCallBack = null)
		{
			loader.PostJSON ("/api/matchings/" + matchingVO.id + "/join.json", null, (JsonData json) =>
			{
                // reason 0 means the join succeeded and the match data is under "match"; any other
                // value goes to matchErrorCallback, and nothing happens when that callback is
                // null.
                int reason = (int)json["reason"];
                if (reason == 0)
                {
                    //参加成功
                    App.proxy.fayeProxy.OpenMatchingCh(matchingVO.id);

                    MatchingVO vo = buildMatchingVO (json ["match"]);
                    // The enemy pop is carried over from the VO the caller joined from onto the
                    // freshly built one.
                    vo.enemyPopVO = matchingVO.enemyPopVO;

                    //現在のマッチングをコアに登録.PVPで利用するためのもの
                    App.core.currentMatchingVO = vo;

                    if (callback != null)
                    {
                        callback (App.core.currentMatchingVO);
                    }
                }
                else if (matchErrorCallback != null)
                {
                    matchErrorCallback(reason);
                }
            }, errorCallBack, false, null , true, true);
		}

        /*****************************
         * 合言葉入力によるマッチングへの参加
         *****************************/
        public void password_join(string password, System.Action<MatchingVO> callback, System.Action<int> matchErrorCallback = null, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData post_params = new JsonData ();
            post_params ["password"] = password;

            loader.PostJSON ("/api/matchings/password_join.json", post_params, (JsonData json) =>
            {
                // Same reason protocol as join, but no VO is known beforehand, so the channel id
                // is read from the built reply.
                int reason = (int)json["reason"];
                if (reason == 0)
                {
                    
                    //参加成功
                    MatchingVO vo = buildMatchingVO (json ["match"]);
                    App.proxy.fayeProxy.OpenMatchingCh (vo.id);
                                       
                    vo.enemyPopVO = vo.enemyPopVO;

                    //現在のマッチングをコアに登録.PVPで利用するためのもの
                    App.core.currentMatchingVO = vo;

                    if (callback != null)
                    {
                        callback (App.core.currentMatchingVO);
                    }
                }
                else if (matchErrorCallback != null)
                {
                    matchErrorCallback(reason);
                }
            }, errorCallBack, false, null , true, true);
        }

        /*****************************
         * 解除パスワード解除
         *****************************/
        public void unlock_password(System.Action callback)
        {
            // Posts an empty JSON object rather than null; the reply content is ignored.
            loader.PostJSON ("/api/matchings/unlock_password.json", new JsonData (), (JsonData json) =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, null, false, null, true, true);
        }

        /*****************************
         * マッチングの参加者リストをロード、更新
         *****************************/
        public void member_list(System.Action callback = null, AppLoader.ErrorCallback error_callback = null)
        {
            loader.GetJSON ("/api/matchings/member_list.json", null, (JsonData json) =>
            {
                // If the current match was cleared while the request was in flight, the
                // connection-error callback is reset with the END status and a modal error sends
                // the player back to the main menu; the reply is then discarded.
                if (App.core.currentMatchingVO == null) {
					App.proxy.fayeProxy.SetConnectionErrorCallback(null, (int)MatchingVO.Status.END);
                    SceneController.ConfirmWindow confirmWindow = SceneController.ConfirmWindow.Build("エラー", "エラーが発生したため、自宅に戻ります。", 
                        () =>
                        {
							SceneController.MainMenuSceneController.Load ();
                        }, "閉じる");
                        SceneController.WindowManager.OpenWithModal (confirmWindow, true);
					return;
				}

				// When in_match is false the reply holds no roster, so only the status reverts to
				// WAITING and the callback is not invoked.
				if ((bool)json ["in_match"]) {
					MatchingVO matchingVO = buildMatchingVO (json ["info"]);

					// Both rosters are needed for the merge that follows; if either is missing the
					// same return-home modal is shown.
					if (matchingVO.raidPlayers == null || App.core.currentMatchingVO.raidPlayers == null) {
						App.proxy.fayeProxy.SetConnectionErrorCallback(null, (int)MatchingVO.Status.END);
                        SceneController.ConfirmWindow confirmWindow = SceneController.ConfirmWindow.Build("エラー", "マッチング情報にエラーが発生したため、自宅に戻ります。",
                            () =>
                            {
								SceneController.MainMenuSceneController.Load ();
                            }, "閉じる"); 
                            SceneController.WindowManager.OpenWithModal (confirmWindow, true);
						return;
					}

					// 新たに参加したプレイヤーをマッチング参加プレイヤーに追加
					foreach (RaidPlayerVO raidPlayer in matchingVO.raidPlayers) {
						// Adds only players whose id is not already present, so existing
						// RaidPlayerVO objects and their party units stay in place. Example:
						// current ids {1,2}, server {2,3}: 3 is added here, 1 is removed below,
						// leaving {2,3}.
						if (App.core.currentMatchingVO.raidPlayers.FirstOrDefault (f => f.playerVO.id == raidPlayer.playerVO.id) == null) {
							App.core.currentMatchingVO.raidPlayers.Add (raidPlayer);
						}
					}

					// 参加プレイヤーから退出プレイヤーを除外
					// ReactiveCollectionの都合上、どうしてもWhereで弾いたのは上手くいかなかったので無理やり回避
					UniRx.ReactiveCollection<RaidPlayerVO> currentRaidPlayers = App.core.currentMatchingVO.raidPlayers;
					// ToList materialises the leavers first, because removing items while
					// enumerating the same collection would throw.
					List<RaidPlayerVO> exitPlayerList = currentRaidPlayers.Where (r => matchingVO.raidPlayers.Count (x => x.playerVO.id == r.playerVO.id) == 0)
						.ToList ();
					exitPlayerList.ForEach (r => {
						currentRaidPlayers.Remove (r);
					});


					// Only member_count and the roster are taken from the fresh VO; its other
					// fields are dropped.
					App.core.currentMatchingVO.member_count = matchingVO.member_count;

					if (callback != null) {
						callback ();
					}
				} else {
					App.core.currentMatchingVO.status.Value = ((int)MatchingVO.Status.WAITING);
				}
			}, error_callback, null, true, true);
        }

		/**********************************
		 *  ランダムマッチングへの参加
		 **********************************/
		public void join_random(System.Action<MatchingVO> joinedCallback, System.Action failJoinCallBack)
		{
            loader.GetJSON ("/api/matchings/join_random.json", null, (JsonData json) =>
            {
				// An empty reply string means no match could be joined; failJoinCallBack is
				// invoked without a null check, so callers must always pass one.
				if (json.ToString() != System.String.Empty) {
                    MatchingVO matchingVO = buildMatchingVO (json);
					matchingVO.enemyPopVO = matchingVO.enemyPopVO;

					App.core.currentMatchingVO = matchingVO;
					App.proxy.fayeProxy.OpenMatchingCh (App.core.currentMatchingVO.id);
                    if (joinedCallback != null) {
						joinedCallback (App.core.currentMatchingVO);
					}
				} else {
					failJoinCallBack.Invoke();
				}
			}, null, null, true, true);
		}
		
		/*****************************
		 * マッチングのキャンセル
		 *****************************/
		public void cancel(System.Action<bool> callback, AppLoader.ErrorCallback error_callback = null)
		{
			loader.PostJSON ("/api/matchings/cancel.json", null, (JsonData json) =>
			{
                // The callback runs before core state is cleared, so currentMatchingVO is still
                // set while it executes; the channel is closed and the field cleared only on
                // success with a match present.
                bool success = (bool)json ["success"];
				if (callback != null)
				{
                    callback (success);
                }
                if (success && App.core.currentMatchingVO != null) {
                    App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                    App.core.currentMatchingVO = null;
                }
            }, error_callback, false, null, true, true);
		}

        /*****************************
         * マッチングの退出
         *****************************/
        public void quit(System.Action callback, AppLoader.ErrorCallback error_callback = null)
        {
            // There is no success flag or null check here: currentMatchingVO must still be set
            // when the reply arrives, since its id closes the channel.
            loader.PostJSON ("/api/matchings/quit.json", null, (JsonData json) =>
            {
                //現在のマッチングキャンセル
                App.proxy.fayeProxy.CloseMatchingCh (App.core.currentMatchingVO.id);
                App.core.currentMatchingVO = null;

                if (callback != null)
                {
                    callback ();
                }
            }, error_callback, false, null, true, true);
        }
        
        /*****************************
         * マッチングの強制退出
         *****************************/
        public void kick(int player_id, System.Action callback)
        {
            JsonData post_params = new JsonData ();
            // The kicked player's id is sent under the key "id".
            post_params ["id"] = player_id;
            
            loader.PostJSON ("/api/matchings/kick.json", post_params, (JsonData json) =>
            {
                callback ();
            }, null, false, null, true, true);
        }

        /*****************************
         * スタンプ
         *****************************/
        public void stamp(int stamp_id, System.Action callback)
        {
            JsonData post_params = new JsonData ();
            // Sends only the stamp id; the match it belongs to is not in the body.
            post_params ["stamp_id"] = stamp_id;
            
            loader.PostJSON ("/api/matchings/stamp.json", post_params, (JsonData json) =>
            {
                callback ();
            }, null, false, null, false, true);
        }

		/*****************************
		 * マッチングの状態を監視
		 *****************************/
		public void poll(System.Action callback = null, AppLoader.ErrorCallback error_callback = null)
		{
            // Without a current match no request is sent and the callback never fires.
            if (App.core.currentMatchingVO == null) return;

            JsonData post_params = new JsonData ();
			post_params ["player_id"] = App.core.playerVO.id;
			post_params ["matching_id"] = App.core.currentMatchingVO.id;

			loader.PostJSON ("/api/matchings/poll.json", post_params, (JsonData json) =>
			{
				if (callback != null)
				{
					callback ();
				}
			}, error_callback, false, null, false, true);
		}

		//-------------------------------
		//    以下は集会所
		//-------------------------------
		/*****************************
		 * 集会所への予約
		 *****************************/
		public void reserve(MatchingVO matchingVO, System.Action<MatchingVO> callback)
		{
			JsonData post_params = new JsonData ();
			// Reads matchingVO.enemyPopVO.code, so the passed VO must carry an enemy pop.
			post_params ["code"] = matchingVO.enemyPopVO.code;
			
			loader.PostJSON ("/api/matching_reserves.json", post_params, (JsonData json) =>
			{
				MatchingVO vo = buildMatchingVO(json);
                // The server's reservation replaces any reservation already stored in core.
                App.core.currentReserveMatchingVO = vo;

				if (callback != null)
				{
					callback (vo);
				}
			}, null, false, null, true, true);
		}

		/*****************************
		 * 集会所への予約取消
		 *****************************/
		public void reserveCancel(System.Action callback)
		{
			loader.PostJSON ("/api/matching_reserves/cancel.json", null, (JsonData json) =>
			{
                // The stored reservation is cleared on any successful reply, whatever its
                // contents.
                App.core.currentReserveMatchingVO = null;
				if (callback != null)
				{
					callback ();
				}
			}, null, false, null, true, true);
		}

		/*****************************
		 * 集会所への予約から、マッチングへの参加を要求
		 *****************************/
		public void reserveToJoin(System.Action callback)
		{
			loader.PostJSON ("/api/matching_reserves/join.json", null, (JsonData json) =>
			{
				MatchingVO matchingVO = buildMatchingVO (json);

				//現在のマッチングをコアに登録.PVPで利用するためのもの
				App.core.currentMatchingVO = matchingVO;
                // Marks the stored reservation as playing, so currentReserveMatchingVO must be
                // non-null when the reply arrives; no realtime channel is opened here.
                App.core.currentReserveMatchingVO.status.Value = ((int)MatchingVO.Status.PLAYNG);

				if (callback != null)
				{
					callback ();
				}
			}, null, false, null, true, true);
		}

		/*****************************
		 * 集会所のポーリング
		 *****************************/
		public void reserveInfo(System.Action<MatchingVO> callback)
		{
			loader.GetJSON ("/api/matching_reserves/info.json", null, (JsonData json) =>
			{
				MatchingVO matchingVO = buildMatchingVO (json);

                // Each call replaces the stored reservation with a fresh VO rather than updating
                // the old one.
                App.core.currentReserveMatchingVO = matchingVO;
				if (callback != null)
				{
					callback (matchingVO);
				}
			}, null, null, true, true);
		}

		//-------------------------------
		//   以下はmapからフィールドを生成する
		//-------------------------------
		List<EnemyPopVO>BuildEnemyPopVOs(JsonData json)
		{
			List<EnemyPopVO> list = new List<EnemyPopVO> ();

			for (int i = 0;i < json.Count;i++)
			{
				EnemyPopVO enemyPopVO = new EnemyPopVO();

				list.Add (enemyPopVO);
			}

			return list;
		}
		
		//------------------------
		//   以下はライブラリへの注入
		//------------------------
		List<MatchingVO> buildMatchingVOs(JsonData json,List<MatchingVO> vos)
		{
            // Appends to the list it is given and returns that same list; it never clears it.
            for (int i = 0; i < json.Count; i++)
            {
				vos.Add (buildMatchingVO (json [i]));
			}
			
			return vos;
		}

        public MatchingVO buildMatchingVO(JsonData json)
        {
			// A null element yields null rather than an empty VO.
			if (json == null) return null;

            MatchingVO vo = new MatchingVO();
            json2vo(vo, json);

			//SimpleFactoryしたから、VOの値に矛盾が生じた保険.
			if(json.Keys.Contains("max_member_num")&&!json.Keys.Contains("matching_player_max")) vo.matching_player_max = (int)json ["max_member_num"];
			if(json.Keys.Contains("min_member_num")&&!json.Keys.Contains("matching_player_min")) vo.matching_player_min = (int)json ["min_member_num"];


			//JsonからUniRxへ
			if (json.Keys.Contains ("status")) {
				// status is rewrapped as a ReactiveProperty, and the later writes in member_list
				// and reserveToJoin go through its Value so that observers are notified.
				vo.status = new UniRx.ReactiveProperty<int>((int)json ["status"]);
				vo.InitReactiveProperty ();
			}


			//以下はvoからvoへ
			List<UnitVO> ownerPartyUnitVOList = null;
			// Flattens an array of per-player unit arrays, e.g. [[u1,u2],[u3]] becomes [u1,u2,u3];
			// the units are regrouped by player_id further down.
			if (json.Keys.Contains ("current_party_units_json_except_owner")) {
				ownerPartyUnitVOList = new List<UnitVO>();
				for (int i = 0; i < json ["current_party_units_json_except_owner"].Count; i++) {
					JsonData ownerUnitLists = json ["current_party_units_json_except_owner"] [i];
					for (int x = 0; x < ownerUnitLists.Count; x++) {
						UnitVO ownderUnitVO = new UnitVO ();
						var ownerUnitVOList = ownerUnitLists [x];
						json2vo (ownderUnitVO, ownerUnitVOList);
						ownerPartyUnitVOList.Add (ownderUnitVO);
					}
				}
			}


			//プレイヤー名を取得
			if (json.Keys.Contains("players_json"))
			{
				// BuildPlayerVO is called separately for players and for raidPlayers, so the two
				// collections are built from independent calls over the same JSON.
				vo.players = new UniRx.ReactiveCollection<PlayerVO> ();
				JsonData players_json = json ["players_json"];
				for (int i = 0;i < players_json.Count;i++)
				{
					vo.players.Add (App.proxy.playerProxy.BuildPlayerVO(players_json [i])); // プレイヤー名を取得出来るPLAYERVO

				}

				vo.raidPlayers = new UniRx.ReactiveCollection<RaidPlayerVO> ();
				for (int i = 0; i < players_json.Count; i++)
				{
					RaidPlayerVO raidPlayers = new RaidPlayerVO ();
					raidPlayers.playerVO = App.proxy.playerProxy.BuildPlayerVO (players_json [i]); // PLAYERVO取得
					// Each raid player gets the units whose player_id equals its player id; when
					// the flattened list is absent, partyUnitVOs is left unassigned.
					if (ownerPartyUnitVOList != null) {
						//パーティのユニットのプレイヤーIDとプレイヤーを取得したRaidPlayerVOのプレイヤーIDが一緒なら追加
						var raidPlayerVO = (from unitVO in ownerPartyUnitVOList
						                    where unitVO.player_id == raidPlayers.playerVO.id
						                    select unitVO).ToList ();
						raidPlayers.partyUnitVOs = raidPlayerVO;
					}

					vo.raidPlayers.Add (raidPlayers); // プレイヤー情報と顔画像などを取得

				}
			}
			//オーナーのユニット情報を取得
			if (json.Keys.Contains("owner_current_party_units_json"))
			{
				// Owner units come as a flat array and are stored in order without grouping.
				vo.ownerUnitLists = new List<UnitVO>();
				JsonData ownerPartyUnitVOList_json = json ["owner_current_party_units_json"];
				for (int i = 0; i < ownerPartyUnitVOList_json.Count; i++)
				{
					UnitVO ownderUnitVO = new UnitVO ();
					json2vo (ownderUnitVO, ownerPartyUnitVOList_json [i]);
					vo.ownerUnitLists.Add (ownderUnitVO);
				}
			}

			//ボスのユニット情報を取得
			if (json.Keys.Contains("enemy_unit_info"))
			{
				JsonData bossUnit_json = json ["enemy_unit_info"];
				//ボスのユニット情報があったときのみ
				if (bossUnit_json != null) {
					vo.enemyUnitVO = App.proxy.battleProxy.BuildEnemyUnitVO (bossUnit_json);
				}
			}

			//獲得出来るコイン数を取得
			if (json.Keys.Contains("reward_currency_info"))
			{
				JsonData reward_currency_info_json = json ["reward_currency_info"];
				// Same key-present-but-null guard as the enemy block, applied to the reward
				// currency.
				if (reward_currency_info_json != null) {
					vo.rewardCurrencyVO = BuildCurrencyVO (reward_currency_info_json);
				}
			}



			// The item blocks below write into vo.enemyPopVO, so it must be non-null after this
			// call whenever require_item, require_upper_item or drop_item is in the reply.
			vo.setEnemyPopVO (json);	

            if (json.Keys.Contains("require_item"))
            {
                vo.enemyPopVO.require_item = new ItemVO();
                json2vo(vo.enemyPopVO.require_item, json["require_item"]);
            }
            if (json.Keys.Contains("require_upper_item"))
            {
                vo.enemyPopVO.require_upper_item = new ItemVO();
                json2vo(vo.enemyPopVO.require_upper_item, json["require_upper_item"]);
            }
            
            if (json.Keys.Contains("drop_item"))
            {
                // A fresh list replaces any drop items already on the enemy pop, filled in array
                // order.
                vo.enemyPopVO.drop_items = new List<ItemVO>();
                for (int i = 0; i < json["drop_item"].Count; i++)
                {
                    ItemVO itemVO = new ItemVO();
                    json2vo(itemVO, json["drop_item"][i]);
                    vo.enemyPopVO.drop_items.Add(itemVO);
                }
            }

            return vo;
        }
    }
}
