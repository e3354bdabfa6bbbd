/*
 * Calls the friend endpoints for listing friends, pending offers and raid candidates, and for
 * sending, answering and removing offers. The list calls build view objects from the JSON before
 * invoking the callback. The action calls ignore the response body and only signal completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	/// <summary>
	/// Each friend, offer and candidate entry is built as a VO plus a separate UnitVO taken from
	/// its "support_unit" object.
	/// </summary>
	public class FriendProxy : BaseProxy
	{
        //フレンド一覧取得
        public void FriendList(Action<List<FriendVO>> callback, AppLoader.ErrorCallback error_callback = null)
		{
			loader.GetJSON("/api/friends/list.json", null, (json) =>
            {
                List<FriendVO> vos = BuildFriendVOs(json);

                callback(vos);
            }, error_callback);
        }
		
		//フレンド申請一覧取得
		public void OfferdList(Action<List<FriendOfferdVO>, int, int> callback, AppLoader.ErrorCallback error_callback = null)
		{
			// The callback also receives the current friend count and the maximum.
			loader.GetJSON("/api/friends/offerd_list.json", null, (json) =>
            {
                int friend_count = (int)json["friend_count"];
                int friend_max_count = (int)json["friend_max_count"];

                List<FriendOfferdVO> vos = BuildFriendOfferdVOs(json["offerd_list"]);

                callback(vos, friend_count, friend_max_count);
            }, error_callback);
		}
		
		//フレンド申請送信
		public void SendOffer(int friendPlayerId, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["send_offer_player_id"] = friendPlayerId;
			
			// error_callback is forwarded here together with the extra false flag.
			loader.PostJSON("/api/friends/send_offer.json", param, (json) =>
            {
                callback();
            }, error_callback, false);
		}
		
		//フレンド募集
		public void RaidFriendList(int matchingId, Action<List<FriendCandidateVO>, int, int> callback, AppLoader.ErrorCallback error_callback = null)
		{
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["matching_id"] = matchingId.ToString();

            // This GET takes its query as a string dictionary, so the matching id is sent as text.
            loader.GetJSON("/api/friends/raid_friend_list.json", param, (json) =>
            {
                List<FriendCandidateVO> vos = BuildFriendCandidateVOs(json["member_list"]);

                int friend_count = (int)json["friend_count"];
                int friend_max_count = (int)json["friend_max_count"];

                callback(vos, friend_count, friend_max_count);
            }, error_callback);
		}
		
        //フレンド複数送信
        public void SendMultiOffer(List<int> offerIds, Action callback)
        {
            JsonData param = new JsonData();
            // The ids are collected into a JSON array under one key. Unlike the other actions, no
            // error callback is passed.
            param["send_offer_player_ids"] = new JsonData();
            for (int i = 0; i < offerIds.Count; ++i)
            {
                param["send_offer_player_ids"].Add(offerIds[i]);
            }

            loader.PostJSON("/api/friends/send_multi_offer.json", param, (json) =>
            {
                callback();
            });
        }

		//フレンド申請回答(1:ＯＫ、2:ＮＧ)
		public void AnswerOffer(int offerdId, int answerType, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["offer_id"] = offerdId;
			param["answer_type"] = answerType;
			
			loader.PostJSON("/api/friends/answer_offer.json", param, (json) =>
            {
                callback();
            }, error_callback, false);
		}
		
		//削除
		public void Remove(int friend_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["friend_id"] = friend_id;
			
			loader.PostJSON("/api/friends/remove.json", param, (json) =>
            {
                callback();
            }, error_callback, false);
		}
		
		//フレンド情報
		private FriendVO BuildFriendVO(JsonData json)
		{

            var vo = new FriendVO();
            var unit_vo = new UnitVO();

            // The same entry object fills the FriendVO and, below, the player VO, since friend
            // entries carry the player fields at top level.
            json2vo(vo, json);
            json2vo(unit_vo, json["support_unit"]);

			vo.friend_player_vo = App.proxy.playerProxy.BuildPlayerVO(json);
            vo.friend_unit_vo = unit_vo;

			return vo;
		}
		
		private List<FriendVO> BuildFriendVOs(JsonData json)
		{
			List<FriendVO> vos = new List<FriendVO>();

            for (int i = 0; i < json.Count; ++i)
            {
                FriendVO vo = BuildFriendVO(json[i]);
                vos.Add(vo);
            }

            return vos;
		}
		
		private FriendOfferdVO BuildFriendOfferdVO(JsonData json)
		{
            var vo = new FriendOfferdVO();
            var unit_vo = new UnitVO();

            json2vo(vo, json);
            json2vo(unit_vo, json["support_unit"]);

			// Offer entries also hold the sender's player fields at top level, as friend entries
			// do.
			vo.from_player_vo = App.proxy.playerProxy.BuildPlayerVO(json);
			vo.from_player_unit_vo = unit_vo;
			
			return vo;
		}
		
        private List<FriendOfferdVO> BuildFriendOfferdVOs(JsonData json)
        {
            List<FriendOfferdVO> vos = new List<FriendOfferdVO>();

            for (int i = 0; i < json.Count; ++i)
            {
                FriendOfferdVO vo = BuildFriendOfferdVO(json[i]);
                vos.Add(vo);
            }

            return vos;
        }
        private List<FriendCandidateVO> BuildFriendCandidateVOs(JsonData json)
        {
            List<FriendCandidateVO> vos = new List<FriendCandidateVO>();

            for (int i = 0; i < json.Count; i++)
            {
                FriendCandidateVO vo = new FriendCandidateVO();
                UnitVO unit_vo = new UnitVO();

                // Candidate entries nest player data under "player", unlike friend and offer
                // entries. player_id and friend_status are read explicitly after json2vo fills the
                // rest.
                json2vo(vo, json[i]);
                json2vo(unit_vo, json[i]["support_unit"]);

                vo.player_id = (int)json[i]["player"]["id"];
                vo.player_vo = App.proxy.playerProxy.BuildPlayerVO(json[i]["player"]);
                vo.support_unit_vo = unit_vo;
                vo.friend_status = (int)json[i]["friend_status"];

                vos.Add(vo);
            }

            return vos;
        }
	}
}
