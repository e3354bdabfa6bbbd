/*
 * Wraps the game's HTTP API calls and turns their JSON replies into value objects held in the
 * app's shared core state. The account calls work in sequence. An access point lookup sets the
 * server config. Login then signs in with a stored uuid, or registers a fresh one, and saves the
 * credentials that come back. Init reads the game status and switches the main scene mode. Masters
 * fetches one large master-data reply and hands each section to a builder. Some builders return a
 * collection for Masters to store; others write to App.core themselves, and a few append to
 * existing core collections instead of replacing them.
 */
using System;
using System.Collections.Generic;

using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.SceneController;

using LitJson;
using UnityEngine;
using AssetBundleManager = Jalriren.Core.AssetBundle.AssetBundleManager;


namespace Jalriren.Proxy{


	public class GameProxy : BaseProxy{


		static AppLoader.ErrorCallback 	error_callback;
		static AppLoader.ErrorCallback 	masters_error_callback;
		static Action 					masters_ok_callback;
		static Action					masters_ng_callback;


		public GameProxy():base()
		{
		}

        /// <summary>
        /// Looks up the access point by id on the given host. The reply is applied to
        /// ServerConfig.Instance before the callback runs, so the auth server address passed to the
        /// callback is the one the reply just set.
        /// </summary>
        public void GetAccessPoint(string host, string id, Action<string> callback)
        {
            loader.GetJSON("/api/access_points/" + id, null, (JsonData json) => {
                // レスポンスの情報からサーバの設定
                ServerConfig.Instance.SetConfigFromAccessPoint(json);
                callback(ServerConfig.Instance.authServer);
            }, null, host, true,true);
        }

		// ログイン
		public void Login(Action callback = null)
		{
			Utils.Log ("Login called", Utils.LogLevel.INFO);

			//ログインID情報取得
			string uuid = LoginID.Instance.uuid;
		
			//param
			JsonData param = new JsonData();
		   
			// A saved uuid means an existing account logs in. An empty one means no account is
			// stored yet, so a new Guid is registered instead.
			if(uuid != string.Empty)
			{//uuid取得済みの場合

                Utils.Log("uuid found", Utils.LogLevel.INFO);
                param["uuid"] = uuid;
                // Posts to the auth server. On success the server config is applied first, then
                // the transfer code and password are saved, and only then does the callback run.
                // The casts expect both fields as JSON strings.
                loader.PostJSON("/api/users/login", param, (JsonData json) => {
                    Utils.Log("received mobile_login request", Utils.LogLevel.INFO);

                    //レスポンスの情報からサーバの設定
                    App.serverConfig.SetConfig(json);
                    LoginID loginID = LoginID.Instance;
                    loginID.transferCode = (string)json["transfer_code"];
                    loginID.transferPassword = (string)json["transfer_password"];
                    loginID.Save();

                    if (callback != null)
                    {
                        callback();
                    }
                },
                    (WWW www) => {
                        // Closes every open window before the error dialog opens, so the dialog is
                        // shown on its own.
                        WindowManager.CloseAllWindow();
                        // A network error or a body that is not the JSON envelope has no head.
                        JsonData head = null;
                        try { head = JsonMapper.ToObject(www.text)["response"]["head"]; } catch (Exception) { }
                        // A server-supplied message is shown with only a close button and leaves
                        // the player on the current scene. Any other failure, including an
                        // unreadable body, returns to the title scene once the dialog is closed.
                        if (head != null && head.Keys.Contains("message"))
                        {
                            var message = (string)head ["message"];
                            WindowManager.OpenWithModal (ConfirmWindow.Build ("確認", message, null, "閉じる"), true);
                        }
                        else {
                            WindowManager.OpenWithModal (ConfirmWindow.Build ("ログイン失敗", "ログインできませんでした。\nタイトル画面に戻ります。", () => { 
                                TapStartSceneController.Load();
                            }, "閉じる"), true);
                        }
                    },
                false, App.serverConfig.authServer, true, true);
			}
			else {//uuidが無い場合

                Utils.Log("uuid not found. genelate uuid.", Utils.LogLevel.INFO);
				// The uuid is generated on the client and sent to register. It is written to
				// LoginID only after the server accepts it, so a failed registration saves no uuid
				// and the next Login registers again with a new Guid.
				uuid = System.Guid.NewGuid().ToString();
				param["uuid"] = uuid;

                //登録処理
                loader.PostJSON("/api/users/register", param, (JsonData json) => {
                    Utils.Log("received mobile_register request", Utils.LogLevel.INFO);

                    //レスポンスの情報からサーバの設定
                    App.serverConfig.SetConfig(json);
                    // The callback runs before the new uuid is stored below, so code in the
                    // callback that reads LoginID.Instance.uuid still sees the empty value. Unlike
                    // login, registration saves no transfer code or password.
                    if (callback != null)
                    {
                        callback();
                    }
                    LoginID.Instance.uuid = uuid;
                    LoginID.Instance.Save();
                },
                (WWW www) => {
                    // Every registration failure gets the same dialog, which returns to the title
                    // scene when closed. The response body is not inspected.
                    WindowManager.CloseAllWindow();
                    WindowManager.OpenWithModal(ConfirmWindow.Build("プレイヤー登録失敗", "プレイヤーの登録に失敗しました。\nタイトル画面に戻ります。", () =>
                    {
                        TapStartSceneController.Load();
                    }
                    , "閉じる"), true);
                }, false, App.serverConfig.authServer, true, true);
			}
		}

		/// <summary>
		/// Logs in as the given user id through a GET to the debug endpoint, with the id sent as a
		/// string parameter. On success it applies the config and saves the transfer credentials
		/// the same way the normal login does. No error handler is passed.
		/// </summary>
		public void mobile_force_login(int user_id, Action callback){
			Dictionary<string, string> param_general = new Dictionary<string, string>();
			param_general ["user_id"] = user_id.ToString ();

			loader.GetJSON ("/debug/users/mobile_force_login", param_general, (JsonData json) => {
				//レスポンスの情報からサーバの設定
				App.serverConfig.SetConfig(json);
				
				LoginID loginID = LoginID.Instance;
				
				loginID.transferCode = (string)json["transfer_code"];
				loginID.transferPassword = (string)json["transfer_password"];
				loginID.Save();
				
				if (callback != null)
				{
					callback();
				}
			}, null, App.serverConfig.authServer, true, true);
		}

        #region Init
        //初期値登録
        public void Init(Action<bool> callback)
        {
			// Posts with no body. The reply alone decides which main scene mode is set.
			loader.PostJSON("/api/games/init.json", null, (JsonData json) => {

                // A maintenance status sets MAINTENANCE mode and never calls the callback, so
                // anything waiting on it does not continue. A reply without a status key is
                // treated as not in maintenance.
                if (json.Keys.Contains("status") && (int)json["status"] == (int)enum_app.enum_app_status.MAINTENANCE)
                {
					App.main.setMode((int)enum_main_scene_mode.MAINTENANCE);
                }
                else
                {
					// Outside maintenance, client_id is stored on the shared App.loader; the cast
					// expects a JSON string.
					App.loader.client_id = (string)json["client_id"];

                    // A missing player_created key counts as false: the mode becomes IN_AUTH and
                    // the callback gets false. Only an explicit true gives PLAY mode and true.
                    if (json.Keys.Contains("player_created") && (bool)json["player_created"])
                    {
						App.main.setMode((int)enum_main_scene_mode.PLAY);
                        callback(true);
                    }
                    else
                    {
						App.main.setMode((int)enum_main_scene_mode.IN_AUTH);
                        callback(false);
                    }
                }
            }, null, false, null, true, true);
        }
        #endregion

		#region Masters


		/// <summary>
		/// Fetches only the asset bundle and download scene sections, from the given host. Masters
		/// later rebuilds AssetBundleVOs from its own reply and replaces the dictionary set here.
		/// </summary>
		public void GetAssetBundleMasters(string host, Action callback)
		{
			loader.GetJSON("/api/games/asset_bundle_masters.json", null, (JsonData json) =>
			{	
				AssetBundleManager.AssetBundleVOs = BuildAssetBundleMasters(json["asset_bundle_masters"]);
				App.core.downloadSceneVOList = BuildDownloadSceneMasters(json["download_scene_masters"]);
				if (callback != null)
				{
					callback();
				}
			
			}, null, host, true, true);
		}
		
		/// <summary>
		/// マスターデータ取得
		/// </summary>
		public void Masters(Action callback){
			
			// The reply is expected to hold every section read below. Each builder looks up its
			// section by key.
			loader.GetJSON("/api/games/masters.json", null, (JsonData json) =>
			{
				// gameInfoVO is the shared App.core instance, so the assignments further down
				// change it in place instead of replacing it.
				GameInfoVO gameInfoVO = App.core.gameInfoVO;
				json2vo(gameInfoVO, json);
				// is_download_all_assets is optional; when it is absent, the value already in
				// App.core is kept.
				if (json.Keys.Contains("is_download_all_assets"))
				{
					App.core.isDownloadAllAssets = (bool)json["is_download_all_assets"];
				}
				
				FunctionOpenVO functionOpenVO = App.core.functionOpenVO;
				JsonData functionOpenMaster = json["function_open_master"];
				
				json2vo(functionOpenVO, functionOpenMaster);
				
				// Builders that return a value are stored here by Masters. The Build calls without
				// an assignment write App.core themselves.
				App.core.EnemyGroupVOs = BuildEnemyGroupVOs(json["enemy_group_masters"]);

				// job_masters is read twice: once for exp groups and once by BuildJobMasters,
				// which also builds the job voice table.
				BuildJobMeritMasters(json["job_merit_masters"]);
				BuildJobExpGroupMasters(json["job_masters"]);
				BuildNextJobExpMasters(json["job_level_masters"]);
				BuildAbleToEvoloveJobCode(json["job_evolve_masters"]);
				BuildActiveAbilityExpMasters(json["active_ability_exp_masters"]);
				BuildPassiveAbilityExpMasters(json["passive_ability_exp_masters"]);
				BuildProficientLevelMasters(json["proficient_level_masters"]);
				// BuildJobMasters adds to hairJobMasters, jobImageMasters and jobCapMasters
				// without clearing them first.
				BuildJobMasters(json["job_masters"], json["unit_hair_styles"], json["unit_hair_colors"]);
				BuildEventBannerVOs(json["event_banner_masters"]);

				gameInfoVO.production_equipment_codes = BuildProductionEquipmentCodes(json["production_equipment_codes"]);

				// The three ability name lists share one builder, and each keeps the reply's
				// order.
				gameInfoVO.magic_names = BuildAbilityNameMasters(json["magic_names"]);
				gameInfoVO.skill_names = BuildAbilityNameMasters(json["skill_names"]);
				gameInfoVO.passive_ability_names = BuildAbilityNameMasters(json["passive_ability_names"]);
				
				gameInfoVO.battle_effect_vos = BuildBattleEffectMasters(json["battle_effects"]);
				gameInfoVO.active_abilities = BuildActiveAbilities(json["active_ability_masters"]);
				gameInfoVO.dual_abilities = BuildDualAbilities(json["dual_ability_masters"]);
				gameInfoVO.soulItemMasters = BuildSoulItemMasters(json["soul_items"]);

				// Replaces any dictionary set earlier by GetAssetBundleMasters. A repeated
				// asset_bundle_name throws from Dictionary.Add, and the callback is then not
				// reached.
				AssetBundleManager.AssetBundleVOs = BuildAssetBundleMasters(json["asset_bundle_masters"]);

				App.core.sceneHelpMasterDict = BuildSceneHelpMasters(json["scene_help_masters"]);
				App.core.cribCategoryVOList = BuildCribCategoryList(json["crib_category_masters"]);
				App.core.tips.Initialize(BuildTipsList(json["tips_masters"]));
				App.core.PaymentCampaignVOList = PaymentCampaignList(json["payment_campaign_masters"]);
				App.core.stampMasters = BuildStampMasters(json["stamp_masters"]);
				// change_background is parsed from its string form with DateTime.Parse, which
				// follows the current culture. An unparseable value throws FormatException before
				// the callback runs.
				App.core.changeBackGroundTime = DateTime.Parse(json["change_background"].ToString());

				// The callback runs only after every section above has been built.
				if(callback != null) callback();
				
			}, null, null, true, true);
		}

		/// <summary>
		/// Build the enemy group V os.
		/// </summary>
		/// <returns>The enemy group V os.</returns>
		/// <param name="json">Json.</param>
		Dictionary<int, EnemyGroupVO> BuildEnemyGroupVOs(JsonData json){
			// Builds each enemy group with its drop items, its units, each unit's attacks and AI
			// tables, and the optional extra and mutant info. Groups are keyed by code, and Add
			// throws on a repeated code.
			Dictionary<int, EnemyGroupVO> enemyGroupVOs = new Dictionary<int, EnemyGroupVO>();
			for (int i = 0; i < json.Count; i++) {
				JsonData enemyGroupJSON = json [i];
				EnemyGroupVO enemyGroupVO = new EnemyGroupVO ();
				json2vo (enemyGroupVO, enemyGroupJSON);
				// drop_item_array and enemy_units are created new for each group, then filled from
				// the nested arrays in order.
				enemyGroupVO.drop_item_array = new List<DropItem> ();
				for (int j = 0; j < enemyGroupJSON["drop_item_array"].Count; j++) {
					JsonData dropItemJSON = enemyGroupJSON ["drop_item_array"] [j];
					DropItem dropItemVO = new DropItem ();
					json2vo (dropItemVO, dropItemJSON);
					enemyGroupVO.drop_item_array.Add (dropItemVO);
				}
				enemyGroupVO.enemy_units = new List<Enemy>();
				for (int j = 0; j < enemyGroupJSON ["enemy_units"].Count; j++) {
					JsonData enemyUnitJSON = enemyGroupJSON ["enemy_units"] [j];
					Enemy enemyUnitVO = new Enemy ();
					json2vo (enemyUnitVO, enemyUnitJSON);
					// attacks is a JSON object keyed by numeric strings. Each key is parsed, so
					// "2" fills attacks[2]; a non-numeric key throws FormatException. The attacks
					// dictionary itself is not created here.
					foreach(var key in (IEnumerable<string>)enemyUnitJSON ["attacks"].Keys)  {
						JsonData attack = enemyUnitJSON ["attacks"] [key];
						Attack attackVO = new Attack();
						json2vo(attackVO, attack);
						enemyUnitVO.attacks[int.Parse(key)] = attackVO;
					}
					enemyGroupVO.enemy_units.Add (enemyUnitVO);

					// Each AI entry is a two-element array of name and integer value. For example,
					// ["x", 60] sets ais["x"] = 60, and a later entry with the same name
					// overwrites it. ai_u50s and ai_u25s are read the same way, and none of the
					// three tables is created here.
					for (int k = 0; k < enemyUnitJSON["ais"].Count; k++) {
						JsonData aiJSON = enemyUnitJSON ["ais"] [k];
						enemyUnitVO.ais[(string)aiJSON[0]] = (int)aiJSON[1];
					}
					for (int k = 0; k < enemyUnitJSON["ai_u50s"].Count; k++) {
						JsonData aiJSON = enemyUnitJSON ["ai_u50s"] [k];
						enemyUnitVO.ai_u50s[(string)aiJSON[0]] = (int)aiJSON[1];
					}
					for (int k = 0; k < enemyUnitJSON["ai_u25s"].Count; k++) {
						JsonData aiJSON = enemyUnitJSON ["ai_u25s"] [k];
						enemyUnitVO.ai_u25s[(string)aiJSON[0]] = (int)aiJSON[1];
					}
					// extra_info is read only when the unit's extra flag is present and true.
					if (enemyUnitJSON.Keys.Contains ("extra") && (bool)enemyUnitJSON ["extra"]) {
						ExtraInfo extraInfo = new ExtraInfo ();
						json2vo(extraInfo, enemyUnitJSON ["extra_info"]);
						enemyUnitVO.extra_info = extraInfo;
					}
					// mutant_info is read only when the unit has that key.
					if (enemyUnitJSON.Keys.Contains ("mutant_info") && enemyUnitJSON.Count != 0) {
						MutantInfo mutantInfo = new MutantInfo ();
						json2vo (mutantInfo, enemyUnitJSON ["mutant_info"]);
						enemyUnitVO.mutant_info = mutantInfo;
					}

				}
				
				enemyGroupVOs.Add(enemyGroupVO.code, enemyGroupVO);
			}
			
			return enemyGroupVOs;
		}

		/// <summary>
		/// Builds the job exp group masters.
		/// </summary>
		/// <param name="jobMaster">Job master.</param>
		void BuildJobExpGroupMasters(JsonData jobMaster) {
			// Maps each job code to its exp_group; a repeated code keeps the last row.
			// BuildNextJobExpMasters keys its tables by the same exp_group, so the two together
			// give a job's next-level requirement.
			Dictionary<int, int> jobExpGroupMasters = new Dictionary<int, int>();
			for (int i = 0; i < jobMaster.Count; i++) {
				var job = jobMaster[i];
				jobExpGroupMasters[(int)job["code"]] = (int)job["exp_group"];
			}
			App.core.jobExpGroupMasters = jobExpGroupMasters;
		}
		
		/// <summary>
		/// ジョブメリットマスターのビルド
		/// </summary>
		/// <param name="jobMeritMasters">Job merit masters.</param>
		void BuildJobMeritMasters(JsonData jobMeritMasters) {
			// Keyed by each row's job_code through the indexer, so a repeated code keeps the last
			// row.
			Dictionary<int, JobMeritMasterVO> jobMeritMaster = new Dictionary<int, JobMeritMasterVO>();
			for (int i = 0; i < jobMeritMasters.Count; i++) {
				JobMeritMasterVO jobMeritMasterVO = new JobMeritMasterVO();
				json2vo(jobMeritMasterVO, jobMeritMasters[i]);
				jobMeritMaster[(int)jobMeritMasters[i]["job_code"]] = jobMeritMasterVO;
			}
			App.core.jobMeritMaster = jobMeritMaster;
		}

		/// <summary>
		/// Builds the active ability exp masters.
		/// </summary>
		/// <param name="activeAbilityExpMaster">Active ability exp master.</param>
		void BuildActiveAbilityExpMasters(JsonData activeAbilityExpMaster) {
			// Maps level to base_exp; a repeated level keeps the last row. The passive table below
			// is built the same way.
			Dictionary<int, int> activeAbilityExpMasters = new Dictionary<int, int>();
			Debug.logger.Log(activeAbilityExpMaster);
			for (int i = 0; i < activeAbilityExpMaster.Count; i++) {
				activeAbilityExpMasters[(int)activeAbilityExpMaster[i]["level"]] = (int)activeAbilityExpMaster[i]["base_exp"];
			}
			App.core.activeAbilityExpMasters = activeAbilityExpMasters;
		}
		
		/// <summary>
		/// Builds the passive ability exp masters.
		/// </summary>
		/// <param name="passiveAbilityExpMaster">Passive ability exp master.</param>
		void BuildPassiveAbilityExpMasters(JsonData passiveAbilityExpMaster) {
			Dictionary<int, int> passiveAbilityExpMasters = new Dictionary<int, int>();
			for (int i = 0; i < passiveAbilityExpMaster.Count; i++) {
				passiveAbilityExpMasters[(int)passiveAbilityExpMaster[i]["level"]] = (int)passiveAbilityExpMaster[i]["base_exp"];
			}
			App.core.passiveAbilityExpMasters = passiveAbilityExpMasters;
		}
		
		/// <summary>
		/// Builds the next job exp masters.
		/// </summary>
		/// <param name="jobLevelMasters">Job level masters.</param>
		void BuildNextJobExpMasters(JsonData jobLevelMasters) {
			// Builds a two-level table: exp_group, then level, then next_exp. For example, a row
			// with exp_group 1, level 3 and next_exp 120 sets nextJobExpMasters[1][3] = 120. The
			// inner dictionary is created from the first row of each group.
			Dictionary<int, Dictionary<int, int>> nextJobExpMasters = new Dictionary<int, Dictionary<int, int>>();
			for (int i = 0; i < jobLevelMasters.Count; i++) {
				if (!nextJobExpMasters.ContainsKey((int)jobLevelMasters[i]["exp_group"])) {
					nextJobExpMasters[(int)jobLevelMasters[i]["exp_group"]] = new Dictionary<int, int>();
				}
				nextJobExpMasters[(int)jobLevelMasters[i]["exp_group"]][(int)jobLevelMasters[i]["level"]] = (int)jobLevelMasters[i]["next_exp"];
			}
			App.core.nextJobExpMasters = nextJobExpMasters;
		}
		
		/// <summary>
		/// Builds the able to evoloved job code.
		/// </summary>
		/// <param name="jobEvolveMasters">Job evolve masters.</param>
		void BuildAbleToEvoloveJobCode(JsonData jobEvolveMasters) {
			// Adds each code to the existing App.core.ableToEvoloveJobCode, skipping codes already
			// there. Nothing is removed, so codes from earlier calls stay.
			for (int i = 0; i < jobEvolveMasters.Count; i++) {
				int code = (int)jobEvolveMasters[i];
				if (!App.core.ableToEvoloveJobCode.Contains(code)) {
					App.core.ableToEvoloveJobCode.Add(code);
				}
			}
		}
		
		/// <summary>
		/// 熟練度マスターのビルド
		/// </summary>
		/// <param name="plevelMasters">熟練度マスター</param>
		void BuildProficientLevelMasters(JsonData plevelMasters) {

			Dictionary<int, Dictionary<int, ProficientLevelMaster>> proficientLevelMasters = new Dictionary<int, Dictionary<int, ProficientLevelMaster>>();
			
			// Only kinds 1 and 2 are created in advance, so a row with any other kind throws
			// KeyNotFoundException at the indexer below.
			proficientLevelMasters[1] = new Dictionary<int, ProficientLevelMaster>();
			proficientLevelMasters[2] = new Dictionary<int, ProficientLevelMaster>();

			for (int i = 0; i < plevelMasters.Count; i++) {
				ProficientLevelMaster master = new ProficientLevelMaster();
				json2vo(master, plevelMasters[i]);
				proficientLevelMasters[master.kind][master.level] = master;
			}
			
			App.core.proficientLevelMaster = proficientLevelMasters;
			
			// 現在の最大の熟練度を算出.
			int kind = (int) ItemAttribute.Kind.offense;
			// Walks levels upward from 1 while each level exists, summing require_exp. Levels 1, 2
			// and 3 needing 10, 20 and 30 give a sum of 60, and the loop exits at lv 4. A gap at
			// level 2 stops the walk after level 1, even if higher levels exist. An empty kind
			// gives 0 exp and level 0.
			int lv = 1;
			int sum = 0;
			while( true ){

				if( !App.core.proficientLevelMaster.ContainsKey( kind ) ) break;
				if( !App.core.proficientLevelMaster[kind].ContainsKey(lv) ) break;
				var v = App.core.proficientLevelMaster[kind][lv];
				sum += v.require_exp;
				lv++;
			}
			App.core.proficientLevelMaxExpOffense   = sum;
			// 最大表示レベルはループから抜けた時点で1つ大きいので、-1する
			App.core.proficientLevelMaxLevelOffense = lv - 1;
			
			// The same walk for the defense kind.
			kind = (int) ItemAttribute.Kind.defense;
			lv = 1;
			sum = 0;
			while( true ){

				if( !App.core.proficientLevelMaster.ContainsKey( kind ) ) break;
				if( !App.core.proficientLevelMaster[kind].ContainsKey(lv) ) break;
				var v = App.core.proficientLevelMaster[kind][lv];
				sum += v.require_exp;
				lv++;
			}
			App.core.proficientLevelMaxExpDefense   = sum;
			App.core.proficientLevelMaxLevelDefense = lv - 1;
		}
		
		/// <summary>
		/// ジョブの一覧情報を取得
		/// </summary>
		/// <param name="job_masters">Job_masters.</param>
		/// <param name="unit_hair_styles">Unit_hair_styles.</param>
		/// <param name="unit_hair_colors">Unit_hair_colors.</param>
		void BuildJobMasters(JsonData job_masters, JsonData unit_hair_styles, JsonData unit_hair_colors) {
			
			
			//職ボイスの一覧情報をビルド
			BuildJobMessageMasters(job_masters);

			//式姫用のジョブマスターリストの作成
			for (int i = 0; i < unit_hair_styles.Count; i++) {
				// Produces one JobVO and one image key for each combination of hair style, hair
				// color and shikihime job. For example, 2 styles, 3 colors and 4 such jobs add 24
				// entries to each list.
				int hair_style = (int)unit_hair_styles [i];
				for (int j = 0; j < unit_hair_colors.Count; j++) {
					int hair_color = (int)unit_hair_colors [j];
					for (int k = 0; k < job_masters.Count; k++) {
						JsonData job_master = job_masters [k];
						// Jobs without a shikihime key, or with it false, are skipped in this
						// loop.
						if (job_master.Keys.Contains("shikihime") && (bool)job_master ["shikihime"]) {
							JobVO jobVO = new JobVO ();
							jobVO.code = (int)job_master ["code"];
							jobVO.description = (string)job_master ["description"];
							App.core.hairJobMasters.Add (jobVO);
							
							//髪の色、髪型、職ID から教会カード画像マスターのキー丁度作成.
							int codeKey = hair_style + hair_color;
							// The key uses only the sum of the style and color values plus "_0". A
							// style of 100 and a color of 3 give "103_0".
							int frontKey = 0; //前面で固定
							string keyStr = codeKey.ToString () + "_" + frontKey.ToString (); //画像CSVの画像キーのフォーマットを合わせている
							
							JobImageMastersVO jobImageMasterVO = new JobImageMastersVO (keyStr);
							App.core.jobImageMasters.Add (jobImageMasterVO);
						}
					}
				}	
			}
			//教会カード一覧の情報を作成
			for(int i = 0;i < job_masters.Count;i++){
				// In this pass every job gets a full JobVO in jobCapMasters. Shikihime jobs also
				// get an image key of "0_" plus their code, so code 15 gives "0_15".
				JsonData job_cap_master = job_masters [i];
				if (job_cap_master.Keys.Contains("shikihime") && (bool)job_cap_master ["shikihime"]) {
					int hair_syle_key = 0;
					int job_code_key = (int)job_cap_master ["code"];
					string cap_key = hair_syle_key.ToString () + "_" + job_code_key.ToString ();
					JobImageMastersVO jobImageMasterVO = new JobImageMastersVO (cap_key);
					App.core.jobImageMasters.Add (jobImageMasterVO);
				}
				JobVO jobVO = new JobVO ();
				json2vo (jobVO, job_cap_master);
				App.core.jobCapMasters.Add (jobVO);
			}
		}

		/// <summary>
		/// イベントバナー一覧情報のビルド.
		/// </summary>
		/// <param name="event_banner_masters">イベントバナー一覧情報.</param>
		void BuildEventBannerVOs(JsonData event_banner_masters){
			// Keeps the reply's order and replaces App.core.eventBannerVOs as a whole.
			var eventBannerVOs = new List<EventBannerVO> ();
			for (int i = 0; i < event_banner_masters.Count; ++i) {
				JsonData eventBannerJson = event_banner_masters [i];
				EventBannerVO eventBannerVO = new EventBannerVO ();
				json2vo (eventBannerVO, eventBannerJson);
				var beginTime = eventBannerJson["begin_time"];
				// A null begin_time becomes DateTime.MinValue and a null end_time becomes
				// DateTime.MaxValue, the widest bounds DateTime allows. Non-null values are parsed
				// from their string form.
				if ((object)beginTime != null)
				{
					eventBannerVO.begin_time = DateTime.Parse(beginTime.ToString());
				} 
				else 
				{
					eventBannerVO.begin_time = DateTime.MinValue;
				}
				var endTime = eventBannerJson["end_time"];
				if((object)endTime != null)
				{
					eventBannerVO.end_time = DateTime.Parse(endTime.ToString());
				}
				else
				{
					eventBannerVO.end_time = DateTime.MaxValue;
				}
				eventBannerVOs.Add(eventBannerVO);
			}
			App.core.eventBannerVOs = eventBannerVOs;
		}

		
		/// <summary>
		/// 職ボイスの一覧情報を作成.
		/// BuildJobMastersから呼ばれる
		/// </summary>
		/// <param name="job_masters">Job_masters.</param>
		void BuildJobMessageMasters(JsonData job_masters) {
			
			// Groups messages by the job_code and message_type read from each message, not from
			// the enclosing job. Messages sharing both values end up in one list in reply order.
			Dictionary<int, Dictionary<int, List<JobMessageMaster>>> jobMessageMasters = new Dictionary<int, Dictionary<int, List<JobMessageMaster>>>();
			
			for (int i = 0; i < job_masters.Count; i++) {
				JsonData jobJSON = job_masters[i];
				
				JsonData messages = jobJSON["messages"];
				for (int j = 0; j < messages.Count; j++) {
					JsonData messageJSON = messages[j];
					JobMessageMaster jobMessageMaster = new JobMessageMaster();
					json2vo(jobMessageMaster, messageJSON);
					if (!jobMessageMasters.ContainsKey(jobMessageMaster.job_code)) {
						jobMessageMasters[jobMessageMaster.job_code] = new Dictionary<int, List<JobMessageMaster>>();
					}
					if (!jobMessageMasters[jobMessageMaster.job_code].ContainsKey(jobMessageMaster.message_type)) {
						jobMessageMasters[jobMessageMaster.job_code][jobMessageMaster.message_type] = new List<JobMessageMaster>();
					}
					jobMessageMasters[jobMessageMaster.job_code][jobMessageMaster.message_type].Add(jobMessageMaster);
				}
			}
			App.core.jobMessageMasters = jobMessageMasters;
		}

		/// <summary>
		/// Builds the ability name masters.
		/// </summary>
		/// <returns>The ability name masters.</returns>
		/// <param name="ability_names">Ability names.</param>
		List<AbilityNameMasterVO> BuildAbilityNameMasters(JsonData ability_names) {
			// One entry per element, in reply order.
			List<AbilityNameMasterVO> abilityNameMasters = new List<AbilityNameMasterVO>();
			for (int i = 0; i < ability_names.Count; i++) {
				AbilityNameMasterVO abilityNameMasterVO = new AbilityNameMasterVO();
				json2vo(abilityNameMasterVO, ability_names[i]);
				abilityNameMasters.Add(abilityNameMasterVO);
			}
			return abilityNameMasters;
		}

		/// <summary>
		/// Builds the battle effect masters.
		/// </summary>
		/// <returns>The battle effect masters.</returns>
		/// <param name="json">Json.</param>
		Dictionary<string, BattleEffectVO> BuildBattleEffectMasters(JsonData json) {
			// Keyed by name through the indexer, so a repeated name keeps the last entry.
			Dictionary<string, BattleEffectVO> battleEffectVos = new Dictionary<string, BattleEffectVO>();
			for (int i = 0; i < json.Count; i++) {
				battleEffectVos[(string)json[i]["name"]] = BuildBattleEffectVO(json[i]);
			}
			return battleEffectVos;
		}

		/// <summary>
		/// Buildg the active abilities.
		/// </summary>
		/// <returns>The abilities.</returns>
		/// <param name="json">Json.</param>
		Dictionary<int, ActiveAbilityMasterVO> BuildActiveAbilities(JsonData json) {
			// Keyed by code through the indexer, so a repeated code keeps the last entry. The dual
			// abilities below work the same way.
			Dictionary<int, ActiveAbilityMasterVO> active_abilities = new Dictionary<int, ActiveAbilityMasterVO>();
			for (int i = 0; i < json.Count; i++) {
				active_abilities[(int)json[i]["code"]] = BuildActiveAbilityMaster(json[i]);
			}
			return active_abilities;
		}

		Dictionary<int, DualAbilityMasterVO> BuildDualAbilities(JsonData json) {
			Dictionary<int, DualAbilityMasterVO> dual_abilities = new Dictionary<int, DualAbilityMasterVO>();
			for (int i = 0; i < json.Count; i++) {
				dual_abilities[(int)json[i]["code"]] = BuildDualAbilityMaster(json[i]);
			}
			return dual_abilities;
		}

		/// <summary>
		/// Add throws ArgumentException on a repeated asset_bundle_name, which ends the calling
		/// reply handler.
		/// </summary>
		Dictionary<string, AssetBundleVO> BuildAssetBundleMasters(JsonData asset_bundle_masters)
		{
			Dictionary<string, AssetBundleVO> dictionary = new Dictionary<string, AssetBundleVO>();
			for (int i = 0; i < asset_bundle_masters.Count; i++)
			{
				AssetBundleVO assetBundleVO = new AssetBundleVO();
				json2vo(assetBundleVO, asset_bundle_masters[i]);
				dictionary.Add(assetBundleVO.asset_bundle_name, assetBundleVO);
			}
			return dictionary;
		}

		/// <summary>
		/// One entry per element, in reply order.
		/// </summary>
		List<DownloadSceneVO> BuildDownloadSceneMasters(JsonData download_scene_masters)
		{
			List<DownloadSceneVO> list = new List<DownloadSceneVO>();
			for (int i = 0; i < download_scene_masters.Count; i++)
			{
				DownloadSceneVO downloadSceneVO = new DownloadSceneVO();
				json2vo(downloadSceneVO, download_scene_masters[i]);
				list.Add(downloadSceneVO);
			}
			return list;
		}

		/// <summary>
		/// Keyed by scene_name; Add throws on a repeated name.
		/// </summary>
		Dictionary<string, SceneHelpMasterVO> BuildSceneHelpMasters(JsonData scene_help_masters)
		{
			Dictionary<string, SceneHelpMasterVO> dictionary = new Dictionary<string, SceneHelpMasterVO>();
			for (int i = 0; i < scene_help_masters.Count; i++)
			{
				SceneHelpMasterVO sceneHelpMasterVO = new SceneHelpMasterVO();
				json2vo(sceneHelpMasterVO, scene_help_masters[i]);
				dictionary.Add(sceneHelpMasterVO.scene_name, sceneHelpMasterVO);
			}
			return dictionary;
		}

		/// <summary>
		/// Each category's crib_masters are appended to its cribVOList, which is not created here.
		/// </summary>
		List<CribCategoryVO> BuildCribCategoryList(JsonData crib_categories)
		{
			List<CribCategoryVO> list = new List<CribCategoryVO>();
			for (int i = 0; i < crib_categories.Count; i++)
			{
				CribCategoryVO cribCategoryVO = new CribCategoryVO();
				json2vo(cribCategoryVO, crib_categories[i]);
				for (int j = 0; j < crib_categories[i]["crib_masters"].Count; j++)
				{
					CribVO cribVO = new CribVO();
					json2vo(cribVO, crib_categories[i]["crib_masters"][j]);
					cribCategoryVO.cribVOList.Add(cribVO);
				}
				list.Add(cribCategoryVO);
			}
			return list;
		}

		/// <summary>
		/// One entry per element, in reply order; the result goes to App.core.tips.Initialize.
		/// </summary>
		List<TipsVO> BuildTipsList(JsonData tips)
        {
            List<TipsVO> list = new List<TipsVO>();
            for (int i = 0; i < tips.Count; i++)
            {
                TipsVO tipsVO = new TipsVO();
                json2vo(tipsVO, tips[i]);
                list.Add(tipsVO);
            }
            return list;
        }

        /// <summary>
        /// One entry per element, in reply order.
        /// </summary>
        List<PaymentCampaignVO> PaymentCampaignList(JsonData master)
        {
            List<PaymentCampaignVO> list = new List<PaymentCampaignVO>();
            for (int i = 0; i < master.Count; ++i)
            {
                PaymentCampaignVO paymentVO = new PaymentCampaignVO();
                json2vo(paymentVO, master[i]);
                list.Add(paymentVO);
            }
            return list;
        }

		/// <summary>
		/// Soul items are keyed by code; Add throws on a repeated code.
		/// </summary>
		Dictionary<int, ItemVO> BuildSoulItemMasters(JsonData items)
		{
			Dictionary<int, ItemVO> dictionary = new Dictionary<int, ItemVO>();
			for (int i = 0; i < items.Count; i++)
			{
				var itemVO = BuildItemVO(items[i]);		
				dictionary.Add(itemVO.code, itemVO);
			}
			return dictionary;
		}

		/// <summary>
		/// Each element is cast to int, so a non-integer element throws InvalidCastException.
		/// </summary>
		List<int> BuildProductionEquipmentCodes(JsonData jsonData)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < jsonData.Count; i++)
			{
				int item = (int)jsonData[i];
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// One entry per element, in reply order.
		/// </summary>
		List<StampVO> BuildStampMasters(JsonData stamps)
		{
			List<StampVO> ret = new List<StampVO>();
			for (int i = 0; i < stamps.Count; i++)
			{
				StampVO stampVO = new StampVO();
				json2vo(stampVO, stamps[i]);
				ret.Add(stampVO);
			}
			return ret;
		}

		#endregion
	}
}
