/*
 * Test bench for raid matching whose public button handlers call server proxies directly.
 * MatchingList loads the open matchings and remembers one. JoinMatching and MatchBattleJoin act on
 * that remembered matching, so MatchingList must run first. Creating or joining a matching loads
 * the EntryList scene and initializes it with the returned MatchingVO. Most actions return an RSG
 * promise resolved with 1 on success, and both join actions reject at once when no matching has
 * been remembered.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController
{
	public class RaidRoomListSceneController : SceneControllerBase {

		/// <summary>
		/// Enemy code used both by the forced matching creation and by the direct enemy pop.
		/// </summary>
		public int target_boss_id = 2007;

		bool activeJoinButton = false;
		int matching_id = 0;
		MatchingVO matchingVO;

		override public string sceneName { get { return "RaidRoomList"; } }
		override public SceneControllerBase.DisplayType displayType { get { return SceneControllerBase.DisplayType.Main; } }

		protected override void Awake()
		{
			base.Awake();

			onReturnButtonClickDefault = SchoolSceneController.Load;

			// The matching list channel opens only after the private channel is ready.
			App.proxy.fayeProxy.OpenPrivateCh().Then(i => App.proxy.fayeProxy.OpenMatchingListCh());
		}

		protected override void Start()
		{
			base.Start();

			activeJoinButton = false;
		}

		// Update is called once per frame
		protected override void Update ()
		{
			// Sets the flag once, after showMatchingList has stored a positive matching id; Start
			// resets it to false.
			if (this.matching_id > 0 && this.activeJoinButton == false) {
				this.activeJoinButton = true;
			}
		}

		public void DebugSwitchHomeStatus(){
			DebugSwitchHome ();
		}

		public void DebugFieldMigrateStart(){
			DebugFieldMigrate ();
		}

		public void MatchingCreateStart(){
			MatchingForceCreate (target_boss_id);
		}

		public void DebugRaidEnemyPopStart(){
			DebugRaidEnemyPop (target_boss_id);
		}

		public void MatchingListStart(){
			MatchingList ();
		}

		public void JoinMatchingStart(){
			JoinMatching ();
		}

		public void MatchBattleJoinStart() {
			App.Instance.DisableMenuCamera();
			MatchBattleJoin();
		}

		public void PublishSyncAllStart(){
			PublishSyncAll ();
		}

		public void SallyStart(){
			App.proxy.fayeProxy.BattleSortieCmd ();
		}

		public void WaitStart(){
			App.proxy.fayeProxy.BattleWaitCmd ();
		}
		
		private void DebugSwitchHome () {
			App.proxy.debugProxy.SwitchHomeStatus (delegate (LitJson.JsonData json) {
				// The response's at_home flag chooses which of the two result texts the dialog
				// shows.
				string result = (bool)json["at_home"] ? "自宅です" : "屋外です";
				WindowManager.OpenWithModal(ConfirmWindow.Build("結果", result, null, "閉じる"), true);
			});
		}

		private void DebugFieldMigrate () {
			App.proxy.debugProxy.Migrate(null);
		}
		
		private RSG.Utils.Promise<int> MatchingForceCreate (int code) {
			RSG.Utils.Promise<int> p = new RSG.Utils.Promise<int> ();
			EnemyPopVO enemyPopVO = new EnemyPopVO ();
			enemyPopVO.code = code;
			
			// Only the enemy code is filled in on the pop VO sent to the server.
			App.proxy.matchingProxy.force_create(enemyPopVO, delegate(MatchingVO vo) {
				Log ("success: matching creation\n");
				// The first callback prepares EntryList's asset list, and the second initializes
				// the scene with the new matching. The promise resolves right after LoadSceneAsync
				// is called, not from its callbacks.
				SceneLoader.Instance.LoadSceneAsync("EntryList", delegate (SceneControllerBase controller) {
					EntryListSceneController entryListSceneController = controller as EntryListSceneController;
					entryListSceneController.BuildLoadAsseBundleNameList(vo);
				}, delegate (SceneControllerBase controller) {
					EntryListSceneController entryListSceneController = controller as EntryListSceneController;
					entryListSceneController.Initialize(vo);
				}, true);
				p.Resolve(1);
			});
			return p;
		}
		
		private RSG.Utils.Promise<int> DebugRaidEnemyPop(int code) {
			RSG.Utils.Promise<int> p = new RSG.Utils.Promise<int> ();
			
			// Unlike the owner start in EntryList, the player count here is fixed at 1.
			App.proxy.battleProxy.EnemyPop(code, 1, delegate (int mode_num) {
				App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
				if (App.core.currentRaidBattle != null) {
					App.core.currentRaidBattle.LoadScene();
				}
				p.Resolve(1);
			}, www => { });
			return p;
		}
		
		private RSG.Utils.Promise<int> MatchingList() {
			RSG.Utils.Promise<int> p = new RSG.Utils.Promise<int> ();
			
			App.proxy.matchingProxy.load (delegate() {
				// The promise is resolved before showMatchingList logs and stores the list.
				p.Resolve(1);
				showMatchingList();
			});
			
			return p;
		}
		
		private void showMatchingList() {
			Log(App.core.currentMatchingList.Count);
			
			if (App.core.currentMatchingList.Count > 0) {
				// Each entry overwrites the fields, so the last one wins. With three matchings,
				// the third one's id and VO are kept.
				foreach (MatchingVO result in App.core.currentMatchingList) {
					Log("name: " + result.enemyUnitVO.name + "\n");
					matching_id = result.id;
					matchingVO = result;
				}
			} else {
				Log("no matching list\n");
			}
		}

		private void traceMatchingVO(MatchingVO vo) {
			Log(
				"area_code:" + vo.area_code +
				" enemy_pop_code:" + vo.enemyPopVO.code +
				" rewardCurrencyVO:" + vo.rewardCurrencyVO.code +
				" " + vo.rewardCurrencyVO.point +
				" id:" + vo.id +
				" status:" + vo.status + "\n");
			Log("enemyUnitVO:" + vo.enemyUnitVO.name + " " + vo.enemyUnitVO.thumb_large_path + " " + vo.enemyUnitVO.thumb_small_path + "\n");
		}

		private RSG.Utils.Promise<int> JoinMatching() {
			RSG.Utils.Promise<int> p = new RSG.Utils.Promise<int> ();

			// Without a remembered matching, the promise is rejected immediately and no request is
			// sent.
			if (matchingVO == null) {
				p.Reject(new System.Exception());
				return p;
			}
			
			App.proxy.matchingProxy.join(matchingVO, delegate(MatchingVO vo) {
				SceneLoader.Instance.LoadSceneAsync("EntryList", delegate (SceneControllerBase controller) {
					EntryListSceneController entryListSceneController = controller as EntryListSceneController;
					entryListSceneController.BuildLoadAsseBundleNameList(vo);
				}, delegate (SceneControllerBase controller) {
					EntryListSceneController entryListSceneController = controller as EntryListSceneController;
					entryListSceneController.Initialize(vo);
				}, true);

				p.Resolve(1);
			}, errorReason => {
				string sysMessage = string.Empty;
				// Each known reason maps to a message. An unknown reason leaves the message empty
				// but still shows the dialog.
				switch(errorReason) {
				case (int)MatchingVO.ErrorReason.member_full:
					sysMessage = "人数が満員に達しています";
					break;
				case (int)MatchingVO.ErrorReason.battle_started:
					sysMessage = "戦闘出発済の部屋です";
					break;
				case (int)MatchingVO.ErrorReason.no_room:
					sysMessage = "解散済の部屋です";
					break;
				case (int)MatchingVO.ErrorReason.owner_timeout:
					sysMessage = "主催者不在のため、この募集は取り消されました";
					break;
				}
				WindowManager.OpenWithModal(
					ConfirmWindow.Build("参加できません", sysMessage, null, "閉じる")
				);
			}, null);

			return p;
		}

		private RSG.Utils.Promise<int> MatchBattleJoin() {
			RSG.Utils.Promise<int> p = new RSG.Utils.Promise<int> ();
			
			if (matchingVO == null) {
				p.Reject(new System.Exception());
				return p;
			}
			
			App.proxy.battleProxy.MatchJoin(delegate (int mode_num) {
				// A mode_num of 0 shows the not-ready dialog and rejects the promise. Any other
				// value opens the battle channel, loads the raid scene if one was set up, and
				// resolves.
				if (mode_num == 0) {
					WindowManager.OpenWithModal(ConfirmWindow.Build(
						"エラー",
						"戦闘の準備ができていません。",
						null,
						"閉じる")
					);
					p.Reject(new System.Exception());
				} else {
					App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
					if (App.core.currentRaidBattle != null) {
						App.core.currentRaidBattle.LoadScene();
					}
					p.Resolve(1);
				}
			});
			return p;
		}

		private void PublishSyncAll() {
			App.proxy.fayeProxy.BattleSyncAllCmd();
		}

		private void Log(string log){
			Utils.Log (log, Utils.LogLevel.INFO);
		}
		/// <summary>
		/// Integer overload, used to log the matching count.
		/// </summary>
		private void Log(int num){
			Log (num.ToString ());
		}
	}
}
