/*
 * Wraps the group chat HTTP endpoints. Each public method packs its arguments (JsonData for POST,
 * a string dictionary for GET), calls the inherited loader, and in the response lambda turns the
 * returned JSON array into group chat or member VOs before calling the caller's callback. Load,
 * Join, RejectApplication, Leave and RemoveChat also replace App.core.currentGroupChatVOs with the
 * returned list, so that shared list tracks the server's latest answer. Member VOs get a nested
 * player VO built by the player proxy when the server includes one.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;


namespace Jalriren.Proxy
{
	public class GroupChatProxy : BaseProxy
	{
		public GroupChatProxy()
		{
		}

		// POST /api/group_chats.json
		// Chatグループを作成する
		public void Create(string group_chat_name, Action callback)
		{
			// Only the name is sent, and the response body is never read, so the caller gets no
			// new VO; the shared group list changes only on a later Load or list-returning action.
			var param = new JsonData();
			param["name"] = group_chat_name;
			this.loader.PostJSON ("/api/group_chats.json", param, (json) => {
				callback();
			});
		}

		// GET /api/group_chats/owner_or_sub_leader_group_chats.json   
		public void LoadOwnerOrSubLeaderGroupChat(Action<List<GroupChatVO>> callback)
		{
			// Unlike Load, the result is not written to App.core.currentGroupChatVOs, so the
			// shared list keeps whatever the last Load or membership action stored.
			this.loader.GetJSON ("/api/group_chats/owner_or_sub_leader_group_chats.json", null, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				callback(vos);
			});
		}

		// GET /api/group_chats.json
		// Chatグループを取得する
		public void Load(Action<List<GroupChatVO>> callback)
		{
			this.loader.GetJSON ("/api/group_chats.json", null, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				// The shared list is replaced before the callback runs, so code inside the
				// callback already sees the new App.core.currentGroupChatVOs.
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		// POST /api/group_chats/invite.json
		// 他のユーザーにグループの参加を招待する
		public void Invite(int group_chat_id, int player_id, Action callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			param["player_id"] = player_id;
			// The reply is ignored; the callback only signals that the request returned through
			// the success path.
			this.loader.PostJSON ("/api/group_chats/invite.json", param, (json) => {
				callback();
			});
		}

		// POST /api/group_chats/join.json
		// グループに参加する
		public void Join(int group_chat_id, Action<List<GroupChatVO>> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			// The server answers with the full group chat list, not just the joined group, and
			// that list replaces the shared one; error_callback is handed to the loader, whereas
			// Leave and RemoveChat pass none.
			this.loader.PostJSON ("/api/group_chats/join.json", param, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			}, error_callback);
		}

		// POST /api/group_chats/reject_application.json
		// 参加の申請を拒否する
		public void RejectApplication(int group_chat_id, Action<List<GroupChatVO>> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			// Same handling as Join: the returned list becomes App.core.currentGroupChatVOs before
			// the callback.
			this.loader.PostJSON ("/api/group_chats/reject_application.json", param, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			}, error_callback);
		}


		// POST /api/group_chats/leave.json
		// グループを脱退する
		public void Leave(int group_chat_id, Action<List<GroupChatVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			// After leaving, the returned list is stored as the current one, so a group that no
			// longer appears in it drops out of App.core.currentGroupChatVOs.
			this.loader.PostJSON ("/api/group_chats/leave.json", param, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		// POST /api/group_chats/remove_chat.json
		// グループチャットを削除する
		public void RemoveChat(int group_chat_id, Action<List<GroupChatVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			this.loader.PostJSON ("/api/group_chats/remove_chat.json", param, (json) => {
				List<GroupChatVO> vos = this.BuildGroupChatVOs(json);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		// GET /api/group_chats/members.json
		// グループメンバを取得する
		public void Members(int group_chat_id, Action<List<GroupChatMemberVO>> callback)
		{
			// GET parameters travel as strings, so the id is converted here, e.g. 7 becomes "7";
			// the POST methods put the int straight into JsonData.
			Dictionary<string, string> param = new Dictionary<string, string>{
				{"group_chat_id", group_chat_id.ToString()}
			};
			this.loader.GetJSON ("/api/group_chats/members.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		// POST /api/group_chats/remove_member.json
		public void RemoveMember(int group_chat_id, int player_id, Action<List<GroupChatMemberVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			param["player_id"] = player_id;
			// The reply is read as the group's updated member list, which the caller gets in place
			// of the old one; the shared group chat list is not touched.
			this.loader.PostJSON ("/api/group_chats/remove_member.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		// POST /api/group_chats/assign_sub_leader.json
		public void AssignSubLeader(int group_chat_id, int player_id, Action<List<GroupChatMemberVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/group_chats/assign_sub_leader.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		// POST /api/group_chats/resign_sub_leader.json
		public void ResingSubLeader(int group_chat_id, Action<List<GroupChatMemberVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			this.loader.PostJSON ("/api/group_chats/resign_sub_leader.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		// POST /api/group_chats/devolution_group_chat_auth.json
		public void DevolutionAuth(int group_chat_id, int player_id, Action<List<GroupChatMemberVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/group_chats/devolution_group_chat_auth.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		// POST /api/group_chats/remove_application.json
		public void RemoveApplication(int group_chat_id, int player_id, Action<List<GroupChatMemberVO>> callback)
		{
			JsonData param = new JsonData();
			param["group_chat_id"] = group_chat_id;
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/group_chats/remove_application.json", param, (json) => {
				List<GroupChatMemberVO> vos = this.BuildGroupChatMemberVOs(json);
				callback(vos);
			});
		}

		/// <summary>
		/// Expects json to be a JSON array and keeps its order; an empty array yields an empty
		/// list, never null.
		/// </summary>
		public List<GroupChatVO> BuildGroupChatVOs(JsonData json)
		{
			int i;
			var vos = new List<GroupChatVO>();
			for(i=0; i<json.Count; i++)
			{
				vos.Add(this.BuildGroupChatVO(json[i]));
			}

			return vos;
		}

		public GroupChatVO BuildGroupChatVO(JsonData json)
		{
			GroupChatVO vo = new GroupChatVO();
			json2vo(vo, json);
			return vo;
		}

		/// <summary>
		/// Used only by the member endpoints; same array walk as BuildGroupChatVOs but each element
		/// may carry a nested player.
		/// </summary>
		private List<GroupChatMemberVO> BuildGroupChatMemberVOs(JsonData json)
		{
			int i;
			var vos = new List<GroupChatMemberVO>();
			for(i=0; i<json.Count; i++)
			{
				vos.Add(this.BuildGroupChatMemberVO(json[i]));
			}

			return vos;
		}

		private GroupChatMemberVO BuildGroupChatMemberVO(JsonData json)
		{
			GroupChatMemberVO vo = new GroupChatMemberVO();
			json2vo(vo, json);
			// player_info is optional; without it playerVO is left as GroupChatMemberVO's
			// constructor set it.
			if (json.Keys.Contains("player_info"))
			{
				vo.playerVO = App.proxy.playerProxy.BuildPlayerVO (json["player_info"]);
			}
			return vo;
		}
	}
}
