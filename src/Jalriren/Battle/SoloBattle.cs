/*
 * Runs a single-player battle in two classes. SoloBattle extends BaseBattle: it loads the
 * "SoloBattle" scene, then the effects asset bundle, and only then starts the BGM and creates
 * units. It also sends start and sync commands and handles the continue-or-abort choice.
 * SoloBattleClient links the battle to an in-process SoloBattleServer. Its Cmd and Set methods
 * forward player input to the server, and its Resp and Notify methods pass server results to the
 * battle object captured when the client was built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Jalriren.Core;
using Jalriren.Util;
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Battle;
using Jalriren.Battle.Solo;

namespace Jalriren.Battle
{
    /// <summary>
    /// Solo variant of BaseBattle that uses a SoloBattleScene and the solo realtime proxy for
    /// surrender and continue handling.
    /// </summary>
    public class SoloBattle : BaseBattle
    {
        public int   enemy_group_code;

        public SoloBattle()
        {
            // The proxy reference is taken once at construction, so StartSyncAll talks to
            // whichever proxy App.proxy held at that moment.
            _realtimeBattleProxy = App.proxy.realtimeBattleProxy;
        }
        
        #region IBattle
        public override void LoadScene()
        {
            // The scene loads asynchronously, so base.LoadScene runs right after the request,
            // before OnLoadScene and before the scene is ready.
            SceneLoader.Instance.LoadBattleSceneAsync("SoloBattle", OnLoadScene);
            
            base.LoadScene();
        }
        
        protected override void OnLoadScene(SceneControllerBase battleScene)
        {
            App.Instance.DisableMenuCamera();

            base.OnLoadScene(battleScene);

            // BGM and unit creation wait for the effects bundle callback, so units never appear
            // before the effects are loaded.
            BattleAssets.Instance.LoadAssetBundle(effects, () =>
                                                  {
                                                      StartToPlayBGM();
                                                      CreateUnits();
                                                  });
            
            // The loaded scene must be a SoloBattleScene. Any other controller throws here, after
            // the asset bundle load has already been requested.
            SoloBattleScene soloBattleScene = battleScene as SoloBattleScene;
            if (soloBattleScene == null)
            {
                throw new System.Exception("[RaidBattle.OnLoadScene] raidScene == null");
            }
            
            _buffIconAsset = soloBattleScene.GetBuffIconAsset();
        }
        #endregion
        
        protected override void StartSyncAll()
        {
            // Base sync setup runs first. Player action inquiry is then turned off, and the start
            // command goes out before the full-state sync command.
            base.StartSyncAll();
            BattlePartyVO.DisableActionInquiry();
            _realtimeBattleProxy.BattleStartCmd();
            _realtimeBattleProxy.BattleSyncAllCmd();
        }

        #region IBattle
        /// <summary>
        /// Continues a battle by refilling the party, saving it and resuming the server tick. The
        /// optional callback runs before _mode changes.
        /// </summary>
        public void RestartBattleForContinue(System.Action callback = null)
        {
            SoloBattleServer server = App.proxy.soloRealtimeBattleProxy.battleClient.soloBattleServer;
            
            // Every player unit on the server is healed to its maximum. For example, a unit at
            // real_hp 0 with max_hp 120 comes back at 120, and MP is refilled the same way.
            foreach (PlayerUnit player in server.player_units)
            {
                player.real_hp = player.max_hp;
                player.real_mp = player.max_mp;
            }

            // The saved unitDatas list is replaced with a fresh snapshot taken after healing, so
            // the save holds full HP and MP plus current offense and defense experience.
            SavableSingleton<SaveData>.Instance.unitDatas =
                server.player_units.Select(pu => new UnitData(pu.id, pu.real_hp, pu.real_mp,
                                                              pu.OffenseExps, pu.DefenseExps)).ToList();
            SavableSingleton<SaveData>.Instance.Save();

            // The battle tick resumes only after the save has been written.
            server.RestartBattleTickForContinue();
            
            if (callback != null)
            {
                callback();
            }

            // This is set after the callback, so the callback still sees the previous mode.
            _mode = BattleMode.SOLO_CONTINUE_YES;
        }

        /// <summary>戦闘を終了する</summary>
        public void AbortContinue()
        {
            // The surrender command is sent before the mode changes and ExitPross runs.
            App.proxy.soloRealtimeBattleProxy.BattleSurrenderCmd();

            _mode = BattleMode.SOLO_CONTINUE_NO;
            
            ExitPross();
        }
        #endregion

        /// <summary>
        /// Unlike AbortContinue, this only sends the surrender command. It leaves _mode unchanged
        /// and does not call ExitPross.
        /// </summary>
        public void Surrender()
        {
            App.proxy.soloRealtimeBattleProxy.BattleSurrenderCmd();
        }
    }
    
    
    public class SoloBattleClient
    {
        private SoloBattleServer _soloBattleServer;
        private BaseBattle       currentSoloBattle;
        
        public SoloBattleClient(SoloBattleServer soloBattleServer)
        {
            _soloBattleServer = soloBattleServer;
            // Registers itself on the server so the server can call the Resp and Notify methods
            // below.
            _soloBattleServer.soloBattleClient = this;
            // Captured once: if App.core.currentBattle changes later, responses still go to this
            // battle.
            currentSoloBattle = App.core.currentBattle;
        }
        
        public SoloBattleServer soloBattleServer
        {
            get{ return _soloBattleServer; }
        }
        
        public void BattleStart()
        {
            Utils.Log("SoloBattleClient.BattleStart.", Utils.LogLevel.INFO);
            // The server is initialized before StartBattle is called.
            _soloBattleServer.Init();
            _soloBattleServer.StartBattle();
        }
        
        // ————————————————————————————————
        // SyncAll
        // ————————————————————————————————
        public void SyncAllCmd()
        {
            _soloBattleServer.BattleSyncAllCmd();
        }
        
        public void SyncAllResp(List<BattleInfo.PlayerDetail> playerDetails)
        {
            // Response half of the sync-all round trip started by SyncAllCmd.
            currentSoloBattle.SyncAll(playerDetails);
        }
        
        // ————————————————————————————————
        // プレイヤーIDs
        // ————————————————————————————————
        public void PlayerIdsCmd()
        {
            _soloBattleServer.BattlePlayerIdsCmd();
        }
        
        public void PlayerIdsResp(List<int> playerIds)
        {
            currentSoloBattle.PlayerIds(playerIds);
        }
        
        // ————————————————————————————————
        // SyncPlayer
        // ————————————————————————————————
        public void SyncPlayerCmd()
        {
            _soloBattleServer.BattleSyncPlayerCmd();
        }
        
        public void SyncPlayerResp(BattleInfo.PlayerDetail playerDetail)
        {
            currentSoloBattle.SyncPlayers(playerDetail);
        }
        
        // ————————————————————————————————
        // 通知
        // ————————————————————————————————
        public void ActionNotify(BattleInfo.ActionInfo action, bool a_after_battle_recover = false)
        {
            currentSoloBattle.Action(action, a_after_battle_recover);
        }

        public void PopEnemyNotify(BattleInfo.Unit unit)
        {
            currentSoloBattle.PopEnemy(unit);
        }

        public void StancePrepareNotify(BattleInfo.StancePrepareInfo info)
        {
            currentSoloBattle.StancePrepare(info);
        }

        public void BuffNotify(BattleInfo.Buff buff)
        {
            // Logs the actor index, ability kind, attribute and start flag of each buff before
            // passing it on.
            Utils.Log(string.Format("BuffNotify index: {0}, kind: {1}, attr: {2}, start: {3}", buff.actor.battle_index, buff.ability_kind, buff.attr, buff.start), Utils.LogLevel.INFO);
            currentSoloBattle.BuffNotify(buff);
        }

        public void HotNotify(BattleInfo.HotDotInfo hotInfo)
        {
            currentSoloBattle.HpHot(hotInfo);
        }

        public void MpHotNotify(BattleInfo.HotDotInfo hotInfo)
        {
            currentSoloBattle.MpHot(hotInfo);
        }

        public void HpBurstNotify(BattleInfo.HpBurstInfo hpBurstInfo)
        {
            currentSoloBattle.HpBurst(hpBurstInfo);
        }

        public void DotNotify(BattleInfo.HotDotInfo dotInfo)
        {
            currentSoloBattle.Dot(dotInfo);
        }
        
        // ————————————————————————————————
        // 戦闘中断
        // ————————————————————————————————
        public void BattleSurrender()
        {
            // Only records the surrender on the server; no battle state changes here.
            _soloBattleServer.SetSurrenderCommand();
        }
        
        public void BattleAttackSelectedTargetCmd( UnitVO a_unitVO, UnitVO a_target_unitVO )
        {
            // Units are identified to the server only by battle_index.
            _soloBattleServer.SetBattleCommand(a_unitVO.battle_index, a_target_unitVO.battle_index);
        }

        public void BattleItemOneCommandCmd( UnitVO a_unitVO, UnitVO a_targetUnitVO, ItemVO a_itemVO )
        {
            _soloBattleServer.SetItemCommand(a_unitVO.battle_index, a_targetUnitVO.battle_index, a_itemVO.code);
        }

        public void BattleItemPartyCommandCmd( UnitVO a_unitVO, ItemVO a_itemVO )
        {
            // Party and all targets are sent as target 0, as the raid battle channel does.
            _soloBattleServer.SetItemCommand(a_unitVO.battle_index, 0, a_itemVO.code);
        }

        public void BattleItemAllCommandCmd( UnitVO a_unitVO, ItemVO a_itemVO )
        {
            // Sends the same arguments as BattleItemPartyCommandCmd, target 0.
            _soloBattleServer.SetItemCommand(a_unitVO.battle_index, 0, a_itemVO.code);
        }

        public void BattleAbilityEnemyOneCommandCmd( UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO )
        {
            // Argument layout: actor, player target, enemy target, ability code, 0, side. -1 marks
            // the target slot that does not apply, and 0 stands for all targets on that side.
            _soloBattleServer.SetAbilityCommand(a_unitVO.battle_index, -1, a_enemyUnitVO.battle_index, a_activeAbilityVO.code, 0, "enemy");
        }

        public void BattleAbilityEnemyAllCommandCmd( UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO )
        {
            // Enemy target 0 means every enemy, with the player slot set to -1.
            _soloBattleServer.SetAbilityCommand(a_unitVO.battle_index, -1, 0, a_activeAbilityVO.code, 0, "enemy");
        }

        public void BattleAbilityOneCommandCmd( UnitVO a_unitVO, UnitVO a_targetUnitVO, ActiveAbilityVO a_activeAbilityVO )
        {
            _soloBattleServer.SetAbilityCommand(a_unitVO.battle_index,  a_targetUnitVO.battle_index, -1, a_activeAbilityVO.code, 0, "player");
        }

        public void BattleAbilityPartyAllCommandCmd( UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO )
        {
            // BattleAbilityPlayerAllCommandCmd sends exactly the same arguments.
            _soloBattleServer.SetAbilityCommand(a_unitVO.battle_index,  0, -1, a_activeAbilityVO.code, 0, "player");
        }

        public void BattleAbilityPlayerAllCommandCmd( UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO )
        {
            _soloBattleServer.SetAbilityCommand(a_unitVO.battle_index,  0, -1, a_activeAbilityVO.code, 0, "player");
        }

        public void BattleSetAutoTargetCommand( EnemyUnitVO a_enemyUnitVO )
        {
            // Sets the enemy that automatic attacks aim at, by battle_index.
            _soloBattleServer.SetAutoTargetCommand(a_enemyUnitVO.battle_index);
        }

        public void BattleCommandFailedNotify( BattleInfo.FailedInfo info )
        {
            currentSoloBattle.CommandFailed(info);
        }

        public void SetAICmd(bool is_set)
        {
            _soloBattleServer.SetAICmd(is_set);
        }

        public void BattleChangeUnitCmd(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
        {
            // Asks the server to swap the unit in slot a with the unit in slot b. The result comes
            // back as ChangeUnitNotify or FailedChangeUnitNotify.
            _soloBattleServer.SetChangeUnitCommand(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
        }

        public void ChangeUnitNotify(int a_slotNo, int a_battle_index, int b_slotNo, int b_battle_index)
        {
            currentSoloBattle.ChangeUnitNotify(a_slotNo, a_battle_index, b_slotNo, b_battle_index);
        }

        public void FailedChangeUnitNotify()
        {
            currentSoloBattle.FailedChangeUnitNotify();
        }

        public void NextAutoTargetNotify( BattleInfo.NextAutoTargetInfo info )
        {
            currentSoloBattle.NextAutoTarget( info );
        }
        
        // バトル結果通知
        public void ResultNotify(BattleResultVO result)
        {
            // The result is passed to the battle with the flag set to true.
            currentSoloBattle.BattleResult(result, true);
        }
        
        #region IBattleFinisher
        // バトル終了通知
        public void FinishNotify()
        {
            // Final call of the battle flow, after ResultNotify.
            currentSoloBattle.BattleFinished();
        }
        #endregion
    }
}
