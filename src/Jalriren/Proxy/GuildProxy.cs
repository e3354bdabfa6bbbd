/*
 * Wraps the guild endpoints: searching, showing, creating and editing a guild and managing
 * applications and member roles. Results come back through one of three paths: actions that return
 * the guild hand it to UpdateSelfGuildVO, which replaces App.core.currentGuildVO; actions that
 * change the player's own standing (create, break up, apply, cancel) reload the player via
 * playerProxy.LoadSelf and call back only after that second request; and Leave updates the player
 * VO straight from its response. BuildGuildVO builds every member through the player proxy, so
 * guild and player data share one VO shape. Every method passes its optional error_callback to the
 * loader.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;


namespace Jalriren.Proxy
{
	public class GuildProxy : BaseProxy
	{
		public GuildProxy()
		{
		}

        // guild一覧 条件検索API
        // GET /api/guilds.json
        public void Search(string name, int policy, int page, Action<List<GuildVO>, GuildVO, PagerVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            Dictionary<string, string> vars = new Dictionary<string, string>();
            // A null name leaves the filter out entirely; an empty string is still sent as name.
            if (name != null)
            {
                vars["name"] = name;
            }
            // policy 0 means no policy filter, so it is omitted from the query.
            if (policy != 0)
            {
                vars["policy"] = policy.ToString();
            }
            // Pages start at 1: a page of 0 or -3 is sent as "1", while 2 is sent unchanged.
            if (page <= 0)
            {
                page = 1; //ページの初期値
            }
            vars["page"] = page.ToString();

            // The list is created before the request and filled only inside the response lambda,
            // once the "guilds" array arrives.
            List<GuildVO> guildVOs = new List<GuildVO>();
            this.loader.GetJSON("/api/guilds.json", vars, (json) =>
            {
                for (int i = 0; i < json["guilds"].Count; i++)
                {
                    guildVOs.Add(BuildGuildVO(json["guilds"][i]));
                }

                //ページング
                PagerVO pagerVO = BuildPagerVO(json["pager"]);
                //プレイヤーが申請してあるギルドVO
                GuildVO applyingGuildVO = null;
                // applying_guild is null when the player has no pending application; the callback
                // then receives null as its second argument.
                if (json["applying_guild"] != null)
                {
                    applyingGuildVO = BuildGuildVO(json["applying_guild"]);
                }

                // The caller's callback waits for a second request that refreshes the player's own
                // data, so the screen sees guild results and player state from the same moment.
                App.proxy.playerProxy.LoadSelf(() =>
                {
                    callback(guildVOs, applyingGuildVO, pagerVO);
                });
            }, error_callback);
        }

		// GET /api/guilds/*.json
		// guildを取得する
		public void Show(int guild_id, Action<GuildVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
            // The id goes into the path, e.g. 42 becomes "/api/guilds/42.json"; no query
            // parameters are sent.
            this.loader.GetJSON("/api/guilds/" + guild_id.ToString() + ".json", null, (json) =>
            {
                GuildVO vo = BuildGuildVO(json["guild"]);

                //加入申請一覧
                List<GuildApplicationVO> applications = new List<GuildApplicationVO>();
                // Applications are filled by json2vo alone, with no nested player build, unlike
                // guild members.
                for (int i = 0; i < json["applications"].Count; i++)
                {
                    GuildApplicationVO av = new GuildApplicationVO();
                    json2vo(av, json["applications"][i]);
                    applications.Add(av);
                }
                // Applications hang off the returned guild VO; App.core.currentGuildVO is not
                // updated by Show.
                vo.applications = applications;
                callback(vo);
            }, error_callback);
		}

		// GET /api/guilds/permit_item.json
		public void PermitItem(Action<string, bool> callback, AppLoader.ErrorCallback error_callback = null)
		{
			Debug.logger.Log ("PERMITITEM");
			this.loader.GetJSON ("/api/guilds/permit_item.json", null, (json) => {
				Debug.logger.Log ("PERMITITEM2");
				// Both keys are cast straight from JsonData, so the response must hold a string
				// name and a boolean result.
				var name = (string)json["name"];
				var result = (bool)json["result"];
				callback(name, result);
            }, error_callback);
		}

		// POST /api/guilds.json
		public void Create(string name, string comment, int policy, int symbol_code, int base_code, Action<GuildVO> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["name"] = name;
			param["comment"] = comment;
			param["policy"] = policy;
			param["symbol_code"] = symbol_code;
			param["base_code"] = base_code;
			// The response body itself is read as the guild object, not wrapped under a "guild"
			// key as in Show.
			this.loader.PostJSON ("/api/guilds.json", param, (json) => {
				var vo = this.BuildGuildVO(json);
				// The callback runs only after the player reload completes, carrying the guild
				// built from the create response.
				App.proxy.playerProxy.LoadSelf(
					() => {
						callback(vo);
					});
            }, error_callback);
		}
		
		// POST /api/guilds/update_info.json
		public void Update(string comment, bool accept, int policy, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["comment"] = comment;
			param["accept"] = accept;
			param["policy"] = policy;
			// The response is the edited guild, which becomes the current one before the callback
			// fires.
			this.loader.PostJSON ("/api/guilds/update_info.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}
		
		// POST /api/guilds/break_up.json
		public void Breakup(Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			// No body is sent; the caller's callback is handed straight to LoadSelf as its
			// completion, so it fires after the player reload.
			this.loader.PostJSON ("/api/guilds/break_up.json", null, (json) => {
				App.proxy.playerProxy.LoadSelf(callback);
            }, error_callback);
		}

		// POST /api/guilds/send_application.json
		public void SendApplication(int guild_id, string comment, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			// The guild id is sent under the key "id", not "guild_id".
			param["id"] = guild_id;
			param["comment"] = comment;
			this.loader.PostJSON ("/api/guilds/send_application.json", param, (json) => {
				App.proxy.playerProxy.LoadSelf(callback);
            }, error_callback);
		}

		// POST /api/guilds/cancel_application.json
		public void CancelApplication(Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			this.loader.PostJSON ("/api/guilds/cancel_application.json", null, (json) => {
				App.proxy.playerProxy.LoadSelf(callback);
            }, error_callback);
		}

		// POST /api/guilds/leave.json
		public void Leave(Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			this.loader.PostJSON ("/api/guilds/leave.json", null, (json) => {
				// Unlike Breakup, no second request is made; the leave response is read as the
				// player's own data.
				App.proxy.playerProxy.UpdateSelfPlayerVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/allow_application.json
		public void AllowApplication(int application_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["application_id"] = application_id;
			// Allowing an application answers with the whole guild, which replaces
			// App.core.currentGuildVO, so its members and applications reflect the change.
			this.loader.PostJSON ("/api/guilds/allow_application.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/reject_application.json
		public void RejectApplication(int application_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["application_id"] = application_id;
			this.loader.PostJSON ("/api/guilds/reject_application.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/change_guild_master.json
		public void ChangeGuildMaster(int player_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["player_id"] = player_id;
			// The role actions from here down all share this shape: send player_id, store the
			// returned guild as current, then call back.
			this.loader.PostJSON ("/api/guilds/change_guild_master.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/assign_sub_guild_master.json
		public void AssignSubGuildMaster(int player_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/guilds/assign_sub_guild_master.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/resign_sub_guild_master.json
		public void ResignSubGuildMaster(int player_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/guilds/resign_sub_guild_master.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		// POST /api/guilds/dismiss_member.json
		public void DismissMember(int player_id, Action callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData param = new JsonData();
			param["player_id"] = player_id;
			this.loader.PostJSON ("/api/guilds/dismiss_member.json", param, (json) => {
				this.UpdateSelfGuildVO(json);
				callback();
            }, error_callback);
		}

		/// <summary>
		/// The shared guild is replaced with a new object rather than updated in place, so anything
		/// still holding the old reference keeps the old data.
		/// </summary>
		public void UpdateSelfGuildVO(JsonData json)
		{
			App.core.currentGuildVO = this.BuildGuildVO(json);
		}

		public GuildVO BuildGuildVO(JsonData json)
		{
			// A null json gives null, which lets Search pass an absent applying_guild through
			// unchanged.
			if (json == null)
			{
				return null;
			}
			GuildVO vo = new GuildVO();
			json2vo(vo, json);
			// Members are rebuilt from scratch each time, so the response must carry a "members"
			// array even for a guild with no other players.
			vo.members = new List<PlayerVO>();
			for (int i = 0; i < json["members"].Count; i++)
			{
				PlayerVO member = App.proxy.playerProxy.BuildPlayerVO(json["members"][i]);
				vo.members.Add(member);
			}
			return vo;
		}
	}
}
