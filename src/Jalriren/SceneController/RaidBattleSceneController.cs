/*
 * Runs a raid battle frame by frame and routes the player out of it when it ends. Update polls
 * App.core.currentRaidBattle while inRaidBattle is set. A HOME or FIELD status ends the battle: a
 * winner goes to the RaidResult scene after unit bonus totals are refreshed, and a loser goes to
 * the join boss list with a tip dialog. Resuming the app reconnects the push channels and asks the
 * server for the battle mode, which decides between continuing and loading results.
 */
using UnityEngine;
using Jalriren.Battle;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UniLinq;

namespace Jalriren.SceneController
{
	public class RaidBattleSceneController : SceneControllerBase {
		public override string sceneName { get { return "RaidBattle"; } }
		public override DisplayType displayType { get { return DisplayType.Battle; } }
		bool inRaidBattle;

		// 依存：RaidBattleSceneController -> Scenes.ExpeditionMenu.Battle;
		[SerializeField]
		Scenes.ExpeditionMenu.Battle.BuffIconAsset iconAsset;

		public Scenes.ExpeditionMenu.Battle.BuffIconAsset GetBuffIconAsset() {
			return iconAsset;
		}

		protected override void OnEnable() {
			base.OnEnable();
			// Turns the polling in Update back on each time the scene becomes active.
			inRaidBattle = true;
		}

		protected override void Start() {}

		protected override void Update() {
			// STAY keeps polling, and status values not listed here do nothing.
			if (App.core.currentRaidBattle != null && inRaidBattle) {
				BaseBattle.ReturnStatus status = App.core.currentRaidBattle.OnEnterFrame();
				switch (status) {
				case BaseBattle.ReturnStatus.HOME:
				case BaseBattle.ReturnStatus.FIELD:
					ModeFieldOrHome();
					break;
				case BaseBattle.ReturnStatus.STAY:
					break;
				}
			}
		}

		private void ModeFieldOrHome() {
			// 勝ったら結果表示
			bool win = App.core.currentBattleVO.battleResultVO.battle_result == 1;
			if (win) {
				var expeditionResultVO = App.core.currentBattleVO.expeditionResultVO;
				var matchingId = App.core.currentBattleVO.matching_id;
				var unitVOs = App.core.currentBattleVO.p_battle_unitVOs;
				// Unit ids are sent as strings. Each returned unit's bonus_total is copied onto
				// the battle unit with the same id, so RaidResult receives the updated totals.
				// First throws if a returned id is not among the battle's units.
				App.proxy.unitProxy.GetAllRaidUnitInfo(unitVOs.Select(a => a.id.ToString()).ToList(), delegate (List<UnitVO> vos) {
					foreach(var vo in vos) {
						var target = unitVOs.First(a => a.id == vo.id);
						target.bonus_total = vo.bonus_total;
					}
					// The first callback prepares the result scene's asset list. The second enters
					// the overlay and hands over the expedition result, the units and the matching
					// id.
					SceneLoader.Instance.LoadSceneAsync("RaidResult", delegate(SceneControllerBase scene) {
						RaidResultSceneController raidResultSceneController = scene as RaidResultSceneController;
						raidResultSceneController.BuildLoadAssetBundleNameList(unitVOs);
						}, delegate (SceneControllerBase scene) {
							SceneLoader.Instance.EnterOverlay();
							RaidResultSceneController raidResultSceneController = scene as RaidResultSceneController;
							raidResultSceneController.Initialize(expeditionResultVO, unitVOs, matchingId);
							}, true);
				});
			} else {
				JoinBossListSceneController.Load(delegate () {
					SceneLoader.Instance.blackOutInLayer.BlackIn();
					SceneLoader.Instance.EnterOverlay();
					var tips = App.core.tips.Pick(TipsVO.TipsType.RaidLost);
					var cw = ConfirmWindow.Build(tips.title, tips.content, null, "閉じる");
					WindowManager.OpenWithModal(cw);
				});
			}

			// These are cleared right after the requests are started, so Update does not call this
			// method again for the same battle.
			App.core.currentRaidBattle = null;
			inRaidBattle = false;
		}

		protected override void OnApplicationPause(bool pauseStatus) {
			// The callback given to the base handler goes to the main menu when there is no
			// current battle. Otherwise it reopens the private channel, then the battle channel,
			// and only after that asks for a full sync.
			base.OnApplicationPause(pauseStatus, delegate() {
				if (App.core.currentBattleVO == null) {
					MainMenuSceneController.Load();
					return;
				}
				App.proxy.fayeProxy.OpenPrivateCh().Done(delegate(int i) {
					App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, delegate() {
						App.proxy.fayeProxy.BattleSyncAllCmd();
					});
				});
			});
			if (pauseStatus) {

			} else {
				// On resume the server mode decides what happens. 0 and 1 only log Started, 2 logs
				// a warning, and 3 and 10 load results, or the main menu if no raid battle
				// remains. Other values do nothing.
				App.proxy.battleProxy.BattleMode(delegate(int mode_num) {
					switch(mode_num) {
					case 0:
					case 1:
						Utils.Log("ResumeRaidBattle: Started", Utils.LogLevel.INFO);
						break;
					case 2:
						Utils.LogWarning("ResumeRaidBattle: LOT");
						break;
					case 3:
					case 10:
						Utils.Log("ResumeRaidBattle: Finish", Utils.LogLevel.INFO);
						if (App.core.currentRaidBattle == null) {
							MainMenuSceneController.Load();
						} else {
							App.core.currentRaidBattle.StartLoadResult();
						}
						break;
					}
				});
			}
		}

		public override void Enter() {
			CallOnBeforeEnter();
			OnEnterCompleteLocal();
			CallOnEnterComplete();
		}

		/// <summary>
		/// Unlike Enter, the local quit step runs after the quit-complete callbacks.
		/// </summary>
		public override void Quit() {
			CallOnBeforeQuit();
			CallOnQuitComplete();
			OnQuitCompleteLocal();
		}
	}
}
