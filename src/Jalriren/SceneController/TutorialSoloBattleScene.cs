/*
 * Drives the tutorial version of the solo battle. Load starts the tutorial battle through the
 * proxy, creates the realtime client and loads the scene. Each Update then advances the battle and
 * reacts to its return status. Unless the tutorial is already complete, Awake sets up three
 * one-shot observers that show tutorial steps at fixed points and pause the game with Suspend.
 * isSuspend records that pause, so Update, the observers and OnApplicationPause know when to
 * resume play or keep time stopped.
 */
using Jalriren.Battle;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.Battle.UI;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.SceneController
{
	public class TutorialSoloBattleScene : SceneControllerBase
	{
		[SerializeField]
		private Jalriren.Battle.UI.BattleUIManager uiManager;
		[SerializeField]
		private Jalriren.Battle.Unit.BattleUnitManager unitManager;
		[SerializeField]
		private BuffIconAsset iconAsset;
		[SerializeField]
		private Button suspendButton;
		[SerializeField]
		private GameObject suspendMenu;
		[SerializeField]
		private Loading loading;

		[SerializeField]
		private TutorialManager tutorialManager;

		[SerializeField]
		private GameObject targetSkillPanel;

		[SerializeField]
		private GameObject targetActiveFrame;

		[SerializeField]
		private GameObject yesNoUsePointWindowPrefab;

		[SerializeField]
		private GameObject suspendTouchFaceIconLayer;

		/// <summary>
		/// True while the battle should be stepped each frame. It is set on enable and cleared once
		/// the battle reports FIELD or HOME.
		/// </summary>
		private bool inSoloBattle;
		/// <summary>
		/// Set while a tutorial step holds the game suspended. It arms the checks that resume play
		/// and stops the app-resume handler from restarting time.
		/// </summary>
		private bool isSuspend = false;

		public override string sceneName
		{
			get { return "TutorialSoloBattle"; }
		}
		public override string bgmName
		{
			get { return bgmNone; }
		}

		public override SceneControllerBase.DisplayType displayType
		{
			get
			{
				return SceneControllerBase.DisplayType.Battle;
			}
		}

		public BuffIconAsset GetBuffIconAsset ()
		{
			return this.iconAsset;
		}

		protected override void OnEnable ()
		{
			base.OnEnable();
			this.inSoloBattle = true;
		}

		public static void Load(int pointCode, int enemyGroupCode)
		{
			App.proxy.soloBattleProxy.TutorialSoloBattleStart(pointCode, enemyGroupCode, delegate (TutorialSoloBattle soloBattle) { 
				Jalriren.Core.App.proxy.soloRealtimeBattleProxy.CreateClient(Core.App.Instance.soloBattleServer);
				soloBattle.LoadScene();
			});
		}

		protected override void Awake ()
		{ 
			Tutorial ();

		}

		private void Tutorial ()
		{
			// A player who has finished the tutorial gets no observers, and the touch-blocking
			// layer is hidden.
			if (Core.App.core.playerVO.soloBattleTutorialComplete) {
				this.suspendTouchFaceIconLayer.SetActive (false);
				return ;
			}
			// Fires once, a second after the tutorial battle reports that it has started. It shows
			// step 0 and then step 1, and freezes the game until the skill panel opens.
			Observable.Where (this.UpdateAsObservable(), _ => Core.App.core.currentTutorialSoloBattle.IsTutorialStart())
				.First()
				.Delay(TimeSpan.FromMilliseconds(1000))
				.Subscribe(_ =>
			{
					this.suspendTouchFaceIconLayer.SetActive (false);
					
					SceneLoader.Instance.blackOutInLayer.gameObject.SetActive (false);
					tutorialManager.execStepSoloBattle (0, () => {
						tutorialManager.execStepSoloBattle (1, null);
					});
					this.Suspend();

					isSuspend = true;
			});

			// Fires the first time the game is suspended for the tutorial while the target frame
			// is active; it closes the tutorial display and shows step 2.
			Observable.Where (this.UpdateAsObservable(), _ => isSuspend && targetActiveFrame.activeSelf)
				.First()
				.Subscribe(_ =>
				{
					tutorialManager.DisposeSoloBattle ();
					tutorialManager.execStepSoloBattle (2, null);
				});


			// When the attack trigger is first seen, waits 130 ms, shows step 3 and freezes the
			// game. Finishing that step ends the tutorial steps and resumes play.
			Observable.Where (this.UpdateAsObservable (), _ => Core.App.core.currentTutorialSoloBattle.isTriggerAttack)
				.First ()
				.Delay (TimeSpan.FromMilliseconds (130))
				.Subscribe (_ => {
					SceneLoader.Instance.blackOutInLayer.gameObject.SetActive (false);
					isSuspend = true;
					tutorialManager.execStepSoloBattle (3, () => {
						tutorialManager.endStepSoloBattle ();
						isSuspend = false;
						this.Resume ();
					});
					this.Suspend();
				});
		}

		protected override void Update ()
		{
			base.Update();
			if (Core.App.core.currentTutorialSoloBattle != null && this.inSoloBattle) { 
				var status = Core.App.core.currentTutorialSoloBattle.OnEnterFrame();
				switch (status) {
					case Jalriren.Battle.BaseBattle.ReturnStatus.FIELD :
						this.ModeField();
						break;
					case Jalriren.Battle.BaseBattle.ReturnStatus.HOME :
						this.inSoloBattle = false;
						break;
					case Jalriren.Battle.BaseBattle.ReturnStatus.STAY :
						break;
				}
			}

			// Opening the skill panel during a tutorial pause dismisses the tutorial display and
			// resumes play.
			if (targetSkillPanel != null && isSuspend && targetSkillPanel.activeSelf) {
				tutorialManager.DisposeSoloBattle ();
				isSuspend = false;
				this.Resume ();
			}
		}

		private void ModeField ()
		{
			// A battle_result of 1 counts as a win. Any other value aborts the continue and leaves
			// the field through the abort path.
			var isWin = Core.App.core.currentBattleVO.battleResultVO.battle_result == 1;
			if (isWin) {
				SoloBattleFieldScene.LoadAfterWonBattle ();
			} else {
				Core.App.core.currentTutorialSoloBattle.AbortContinue ();
				SoloBattleFieldScene.Abort ();
			}
			this.inSoloBattle = false;
		}

		public override void Enter()
		{
			CallOnBeforeEnter();
			OnEnterCompleteLocal();

			CallOnEnterComplete();
		}

		public override void Quit()
		{
			CallOnBeforeQuit();
			// Quit runs the quit-complete callbacks before this scene's local cleanup.
			CallOnQuitComplete();
			OnQuitCompleteLocal();
		}

		public void Suspend()
		{
			// A time scale of 0 freezes scaled game time. Resume reverses each call made here and
			// also hides the suspend menu and the loading screen.
			Time.timeScale = 0;
			SceneLoader.Instance.DisableTapEffect();
			this.uiManager.targetManager.Suspend();
			SoundManager.Instance.sePlayer.PauseAll();
			SoundManager.Instance.bgmPlayer.Pause(Core.App.core.currentBattleVO.bgm_path);
		}

		public void Resume()
		{
			Time.timeScale = 1;
			SceneLoader.Instance.EnableTapEffect();
			this.uiManager.targetManager.Resume();
			this.suspendMenu.SetActive(false);//ポーズ解除時だけ
			SoundManager.Instance.sePlayer.UnPauseAll();
			SoundManager.Instance.bgmPlayer.UnPause(Core.App.core.currentBattleVO.bgm_path);
			this.loading.Hide();
			this.loading.SetAlphaColor(1);
		}

		protected override void OnApplicationPause(bool pauseStatus)
		{
			Debug.logger.Log("[SceneControllerBase.OnApplicationPause] called");

			if (pauseStatus)
			{
				Debug.logger.Log("applicationWillResignActive or onPause");
				Time.timeScale = 0;
				SoundManager.Instance.bgmPlayer.PauseAll();
                SoundManager.Instance.sePlayer.PauseAll();
                App.proxy.fayeProxy.SuspendState();
			}
			else
			{
				Debug.logger.Log("applicationDidBecomeActive or onResume");
				// Returning to the foreground restarts time only when no tutorial step holds the
				// game suspended. Sound and the faye state resume in either case.
				if (!this.isSuspend)
				{
					Time.timeScale = 1;
				}
                SoundManager.Instance.bgmPlayer.UnPauseAll();
                SoundManager.Instance.sePlayer.UnPauseAll();
                App.proxy.fayeProxy.ResumeState(null);

				// ポーリング
				if (App.core.playerVO.id != 0) {
					App.proxy.playerProxy.Polling (() => {
					}, false);
				}
			}
		}
	}
}
