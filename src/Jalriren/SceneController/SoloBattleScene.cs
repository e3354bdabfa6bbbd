/*
 * Runs the solo battle scene. It drives the current solo battle frame by frame, shows the running
 * battle time, and handles pausing, the suspend menu, surrender and the exit to the field. Update
 * polls App.core.currentSoloBattle.OnEnterFrame while inSoloBattle is set, and once the battle
 * reports FIELD, ModeField picks the exit path from isSurrender and IsWon. Suspend freezes time,
 * taps, targeting and sound, OpenSuspendMenu shows the reward menu wired to Surrender and Resume,
 * and Resume undoes the freeze. When the battle is won, its time is added to
 * App.core.totalBattleTime and saved once.
 */
using UnityEngine;
using Jalriren.Battle;
using UnityEngine.UI;
using Scenes.ExpeditionMenu.Solo;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using Jalriren.Battle.UI;
using Jalriren.Battle.Unit;

namespace Jalriren.SceneController
{
    public class SoloBattleScene : SceneControllerBase
    {
        [SerializeField]
        private BattleUIManager uiManager;
        [SerializeField]
        private BattleUnitManager unitManager;
        [SerializeField]
        private BuffIconAsset iconAsset;
        [SerializeField]
        private Button suspendButton;
        [SerializeField]
        private GameObject suspendMenu;
        [SerializeField]
        private Loading loading;
        [SerializeField]
        private GameObject yesNoUsePointWindowPrefab;
        /// <summary>
        /// True while frames should be forwarded to the battle. OnEnable sets it, and it is cleared
        /// after a FIELD or HOME status so the exit handling runs once.
        /// </summary>
        private bool inSoloBattle;
        /// <summary>
        /// Set by Surrender; ModeField reads it to choose the abort path instead of the win or loss
        /// handling.
        /// </summary>
        private bool isSurrender;
        /// <summary>
        /// Guards the one-time addition of this battle's time to the saved total.
        /// </summary>
        private bool isTimeSaved = false;

        public override string sceneName
        {
            get
            {
                return "SoloBattle";
            }
        }

        public override string bgmName
        {
            get
            {
                return bgmNone;
            }
        }

        public override SceneControllerBase.DisplayType displayType
        {
            get
            {
                return SceneControllerBase.DisplayType.Battle;
            }
        }

        public BuffIconAsset GetBuffIconAsset()
        {
            return this.iconAsset;
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            this.inSoloBattle = true;
        }

        public static void Load(int pointCode, int enemyGroupCode)
        {
            // Inside the start callback, the realtime client is created for the configured solo
            // battle server before the battle's scene is loaded.
            App.proxy.soloBattleProxy.SoloBattleStart(pointCode, enemyGroupCode, (Action<SoloBattle>)(soloBattle =>
            {
                App.proxy.soloRealtimeBattleProxy.CreateClient(App.Instance.soloBattleServer);
                soloBattle.LoadScene();
            }));
        }

        /// <summary>
        /// Left empty, so the base Start does not run for this scene.
        /// </summary>
        protected override void Start()
        {

        }

        protected override void Update()
        {
            if (App.core.currentSoloBattle != null && this.inSoloBattle)
            {
                // OnEnterFrame advances the battle each frame. STAY and unlisted values keep the
                // polling going, and HOME stops it without loading any scene from here.
                BaseBattle.ReturnStatus returnStatus = App.core.currentSoloBattle.OnEnterFrame();
                switch (returnStatus)
                {
                    case BaseBattle.ReturnStatus.FIELD:
                        ModeField();
                        break;
                    case BaseBattle.ReturnStatus.HOME:
                        this.inSoloBattle = false;
                        break;
                    case BaseBattle.ReturnStatus.STAY:
                        break;
                    default:
                        break;
                }
            }

            if (isTimeSaved == false)
            {
                // The shown time is the saved total plus the server's running timer. Example: a
                // total of 120 and a timer of 45 show 165.
                uiManager.battleTimer.SetTime((App.core.totalBattleTime + App.Instance.soloBattleServer.battleTimer), App.core.currentAreaVO.is_time_attack);
                // On the first frame that reports a win, the timer is folded into the total and
                // saved. isTimeSaved then stops both the display update and any second addition.
                if (IsWon)
                {
                    isTimeSaved = true;
                    App.core.totalBattleTime += App.Instance.soloBattleServer.battleTimer;
                    SavableSingleton<Battle.Solo.SaveData>.Instance.battleTime = App.core.totalBattleTime;
                    SavableSingleton<Battle.Solo.SaveData>.Instance.Save();
                }
            }

        }

        private bool IsWon
        {
            get
            {
                // A battle_result of 1 counts as a win; while no result exists, the battle counts
                // as not won.
                return App.core.currentBattleVO.battleResultVO != null && App.core.currentBattleVO.battleResultVO.battle_result == 1;
            }
        }

        private void ModeField()
        {
            // Surrender takes priority over the result, so the field is aborted even if a result
            // exists.
            if (this.isSurrender)
            {
                App.core.currentSoloBattle.AbortContinue();
                SoloBattleFieldScene.Abort();
            }
            else
            {
                if (IsWon)
                {
                    SoloBattleFieldScene.LoadAfterWonBattle();
                }
                else
                {
                    // On a loss, a tip window is shown first, and the abort happens only when that
                    // window is closed.
                    TipsVO tipsVO = App.core.tips.Pick(TipsVO.TipsType.SoloLost);
                    ConfirmWindow confirmWindow = ConfirmWindow.Build(tipsVO.title, tipsVO.content, (Action)(() =>
                    {
                        App.core.currentSoloBattle.AbortContinue();
                        SoloBattleFieldScene.Abort();
                    }), "閉じる");
                    WindowManager.OpenWithModal(confirmWindow, true);
                }
            }

            // Cleared on every path, so Update stops forwarding frames and ModeField is not
            // entered again.
            this.inSoloBattle = false;
        }

        public override void Enter()
        {
            // Enter completes at once with no transition. Quit runs the same kind of callbacks,
            // with its local handler last.
            this.CallOnBeforeEnter();
            this.OnEnterCompleteLocal();
            this.CallOnEnterComplete();
        }

        public override void Quit()
        {
            this.CallOnBeforeQuit();
            this.CallOnQuitComplete();
            this.OnQuitCompleteLocal();
        }

        protected override void OnApplicationPause(bool pauseStatus)
        {
            // Once the battle is won, pause handling falls back to the base class. Otherwise,
            // going to the background suspends the battle, and coming back opens the suspend menu
            // while time stays frozen until the player resumes or gives up.
            if (IsWon == true)
            {
                base.OnApplicationPause(pauseStatus);
            }
            else
            {
                if (pauseStatus)
                {
                    Suspend();
                }
                else
                {
                    OpenSuspendMenu();
                }
            }
        }

        public void SuspendAndOpenMenu()
        {
            this.Suspend();
            this.OpenSuspendMenu();
        }

        public void Suspend()
        {
            // A timeScale of 0 freezes time-scaled updates; Resume sets it back to 1.
            Time.timeScale = 0;
            SceneLoader.Instance.DisableTapEffect();
            this.uiManager.targetManager.Suspend();
            SoundManager.Instance.sePlayer.PauseAll();
            SoundManager.Instance.bgmPlayer.Pause(App.core.currentBattleVO.bgm_path);
        }

        public void Resume()
        {
            Time.timeScale = 1;
            SceneLoader.Instance.EnableTapEffect();
            uiManager.targetManager.Resume();
            suspendMenu.SetActive(false);
            SoundManager.Instance.sePlayer.UnPauseAll();
            SoundManager.Instance.bgmPlayer.UnPause(App.core.currentBattleVO.bgm_path);
            loading.Hide();
            // The overlay alpha returns to 1, undoing the 0.5 dimming set by OpenSuspendMenu.
            loading.SetAlphaColor(1);
        }

        public void Surrender()
        {
            // This only records the surrender; the scene leaves later through ModeField, on the
            // next FIELD status. When the menu calls this, the window then runs Resume through its
            // close callback, which unfreezes time so the battle can reach that status.
            App.core.currentSoloBattle.Surrender();
            this.isSurrender = true;
        }

        public void OpenSuspendMenu()
        {
            Scenes.ExpeditionMenu.Solo.SoloBattleFieldMenuWindow component = this.suspendMenu.GetComponent<Scenes.ExpeditionMenu.Solo.SoloBattleFieldMenuWindow>();
            // Without the menu component, no menu is shown and the battle stays suspended.
            if (component == (UnityEngine.Object)null)
                return;
            Jalriren.Battle.Solo.SaveData instance = SavableSingleton<Jalriren.Battle.Solo.SaveData>.Instance;
            int rewardExp = instance.rewardExp;
            int rewardMon = instance.rewardMon;
            List<SoloBattleRewardVO.Reward> treasures = new List<SoloBattleRewardVO.Reward>();
            // Every saved reward item becomes an item-kind reward here; the window later
            // reclassifies any code found in the soul item masters.
            instance.rewardItems.ForEach((Action<Jalriren.Battle.Solo.Item>)(item => treasures.Add(new SoloBattleRewardVO.Reward(SoloBattleRewardVO.Kind.item, item.num, item.code, item.rarity))));
            // Resume serves as the close callback, and the false animation flag is passed through
            // to the give-up confirmation window.
            component.Initialize(rewardExp, rewardMon, treasures, new Action(this.Surrender), new Action(this.Resume), false);
            component.SetTitle(GetMapName(App.core.currentRegionVO, App.core.currentSoloBattleFieldVO));
            component.gameObject.SetActive(true);
            loading.Show();
            loading.SetAlphaColor(0.5f);
        }

        private static string GetMapName(RegionVO regionVO, SoloBattleFieldVO fieldVO)
        {
            return regionVO.name + " " + fieldVO.map_name;
        }
    }
}
