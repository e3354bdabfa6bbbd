/*
 * Runs the tutorial solo battle. It loads the scene, then loads the effect assets, and only then
 * starts the BGM and creates units. When the base class begins syncing, it sends the start and
 * full-sync commands through the solo realtime proxy taken in the constructor. It also records
 * whether a particular player attack has been performed, which outside code can poll through
 * isTriggerAttack and IsTutorialStart. The continue flow either refills, saves and restarts the
 * player units or just marks the battle as not continuing, and both paths end by changing _mode.
 */
using System;
using System.Linq;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI.Com;
using Jalriren.SceneController;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.Battle.Solo;
using Jalriren.Battle.UI;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle
{
    /// <summary>
    /// チュートリアルゾロバトル用
    /// </summary>
    public class TutorialSoloBattle : BaseBattle
    {
        /// <summary>
        /// 攻撃が実行されたか
        /// </summary>
        /// <value>true:実行された, false:まだ</value>
        public bool isTriggerAttack { get { return _isTriggerAttack; } }

        /// <summary>
        /// チュートリアル用に攻撃を行ったか
        /// </summary>
        /// <value>true:行った, false:まだ</value>
        private bool _isTriggerAttack;

        /// <summary>
        /// 敵グループコード
        /// </summary>
        public int enemy_group_code;

        /// <summary>
        /// TutorialSoloBattleクラスのインスタンスを初期化
        /// </summary>
        public TutorialSoloBattle()
        {
            // The proxy is fetched once here, so every command this battle sends goes to whichever
            // solo realtime proxy is current at construction.
            _realtimeBattleProxy = Core.App.proxy.soloRealtimeBattleProxy;
        }

        /// <summary>
        /// シーン遷移
        /// </summary>
        public override void LoadScene()
        {
            // OnLoadScene is passed as the completion callback, so scene-dependent setup waits for
            // the load, while base.LoadScene runs right after the request is made.
            SceneLoader.Instance.LoadBattleSceneAsync("TutorialSoloBattle", OnLoadScene);
            base.LoadScene();
        }

        /// <summary>
        /// シーン読み込み完了時
        /// </summary>
        /// <param name="battleScene">バトルシーンのシーンコントローラー</param>
        protected override void OnLoadScene(SceneControllerBase battleScene)
        {
            base.OnLoadScene(battleScene);

            // BGM and unit creation wait for the effect asset bundle callback. The scene type
            // check and buff icon lookup below run right after the request, without waiting for
            // it.
            BattleAssets.Instance.LoadAssetBundle(effects, () =>
            {
                StartToPlayBGM();

                CreateUnits();
            });

            // Only a TutorialSoloBattleScene provides the buff icon asset, and any other
            // controller type makes this throw.
            var tutorialRaidScene = battleScene as TutorialSoloBattleScene;
            if (tutorialRaidScene == null)
            {
                throw new System.Exception("[RaidBattle.OnLoadScene] tutorialRaidScene == null");
            }

            _buffIconAsset = tutorialRaidScene.GetBuffIconAsset();
        }

        /// <summary>
        /// バトル開始処理を開始
        /// </summary>
        protected override void StartSyncAll()
        {
            base.StartSyncAll();

            //行動不能判定
            BattlePartyVO.DisableActionInquiry();

            // Start is sent before the full sync, and both come after action inquiry has been
            // disabled.
            _realtimeBattleProxy.BattleStartCmd();

            _realtimeBattleProxy.BattleSyncAllCmd();
        }


        /// <summary>
        /// コンティニュー時にバトルを始めから再開する
        /// </summary>
        /// <param name="callback">コンティニュー処理完了時に実行するコールバック</param>
        public void RestartBattleForContinue(Action callback = null)
        {
            var soloBattleServer = Core.App.proxy.soloRealtimeBattleProxy.battleClient.soloBattleServer;

            // HP and MP are reset to their maximums before the snapshot below, so the saved
            // UnitData holds full units together with their offense and defense exps.
            foreach (PlayerUnit battle_unit in soloBattleServer.player_units)
            {
                battle_unit.real_hp = battle_unit.max_hp;
                battle_unit.real_mp = battle_unit.max_mp;
            }
            SavableSingleton<SaveData>.Instance.unitDatas = soloBattleServer.player_units
                .Select(pu => new UnitData(pu.id, pu.real_hp, pu.real_mp, pu.OffenseExps, pu.DefenseExps))
                .ToList();
            SavableSingleton<SaveData>.Instance.Save();

            soloBattleServer.RestartBattleTickForContinue();

            // The callback runs before _mode changes, so it still sees the previous mode.
            if (callback != null)
            {
                callback();
            }

            _mode = BattleMode.SOLO_CONTINUE_YES;
        }

        /// <summary>
        /// コンティニュー時に引き続き戦うわない旨を伝える。
        /// </summary>
        public void AbortContinue()
        {
            _mode = BattleMode.SOLO_CONTINUE_NO;
        }

        /// <summary>
        /// チュチュートリアルが始まったかを判定する
        /// </summary>
        /// <returns>true:始まった, false:まだ</returns>
        public bool IsTutorialStart()
        {
            // Returns true only while _mode is BATTLE_LOOP; the continue modes and every other
            // mode count as not started.
            if(_mode == BattleMode.BATTLE_LOOP)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 行動実行
        /// </summary>
        /// <param name="a_info">アクション情報</param>
        /// <param name="a_after_battle_recover">行動によって体力が0になったときの救済フラグ</param>
        public override void Action(Battle.BattleInfo.ActionInfo a_info, bool a_after_battle_recover)
        {
            base.Action(a_info, a_after_battle_recover);

            // This class never clears the flag, so once set it stays true for the rest of this
            // instance.
            if (a_info.action.code == 7001 && a_info.actor.party_index == 1)//first party is player unit
            {
                _isTriggerAttack = true;
            }
        }
    }
}
