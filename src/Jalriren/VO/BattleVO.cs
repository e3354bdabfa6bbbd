/*
 * Holds the client-side state of one battle: its ID and the message channels derived from it, the
 * parties of each player, carrier units, and the player's battle units. Server updates enter
 * through FromBattleServerSyncAll, which passes each player entry to FromBattleServerPlayer. That
 * method finds the existing party by player id, flags a leave or join from the change in
 * party_index, copies the new values, hands the units to the party, syncs carrier unit stats by
 * battle_index and rebuilds the sorted party list. Parties must already be in battle_partyVOs,
 * because an unknown player id is only logged. UpdateBattleUnits merges the party units into
 * p_battle_unitVOs, skipping unit ids already there.
 */
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>バトルVO</summary>
    public class BattleVO
    {
        /// <summary>プレイヤーキャラを示す値</summary>
        public const int UNIT_TYPE_PLAYER = 1;
        /// <summary>敵キャラを示す値</summary>
        public const int UNIT_TYPE_ENEMY = 2;
        /// <summary>
        /// EXPEDITION takes SOLO's value 0, so a battleType of EXPEDITION compares equal to SOLO
        /// and checks on battleType cannot tell them apart.
        /// </summary>
        public enum BattleType
        {
            SOLO,
            RAID,
            /// <summary>The solo expedition; the same battle as SOLO.</summary>
            EXPEDITION = SOLO,
        }

        /// <summary>変化サマリーを示す値：なし</summary>
        public const int TYPE_NONE = 0;
        /// <summary>変化サマリーを示す値：上昇</summary>
        public const int TYPE_PLUS = 1;
        /// <summary>変化サマリーを示す値：低下</summary>
        public const int TYPE_MINUS = 2;

        /// <summary>バトルモードを示す値：エラー</summary>
        public const int BATTLE_MODE_ERROR = -1;
        /// <summary>バトルモードを示す値：バトル開始前</summary>
        public const int BATTLE_MODE_BEFORE_START = 0;
        /// <summary>バトルモードを示す値：バトルファイトフェイズ</summary>
        public const int BATTLE_MODE_IN_BATTLE = 1;
        /// <summary>バトルモードを示す値：バトルフォートゥーンフェイズ</summary>
        public const int BATTLE_MODE_IN_LOT = 2;
        /// <summary>バトルモードを示す値：ファイナライズ</summary>
        public const int BATTLE_MODE_FINALIZE = 3;
        /// <summary>バトルモードを示す値：バトル終了後</summary>
        public const int BATTLE_MODE_FINISHED = 10;
        /// <summary>バトルモードを示す値：回答受付中</summary>
        public const int BATTLE_MODE_ANSWER = 100;

        /// <summary>Modes of a battle start reply (ParseBattleStart), named after the battle modes above.</summary>
        public const int MODE_BATTLE_START = BATTLE_MODE_BEFORE_START;
        public const int MODE_BATTLE_CONTINUE = BATTLE_MODE_IN_BATTLE;
        public const int MODE_BATTLE_FINISH = BATTLE_MODE_FINISHED;
        /// <summary>
        /// This shares the value 100 with BATTLE_MODE_ANSWER, so a mode check against either name
        /// matches the same replies.
        /// </summary>
        public const int MODE_EXPEDITION_BATTLE_CHALLENGE = BATTLE_MODE_ANSWER;
        public const int MODE_BATTLE_ABORT = BATTLE_MODE_ERROR;


        /// <summary>
        /// Left unset, this is SOLO (0), the enum's zero value.
        /// </summary>
        public BattleType battleType;

        /// <summary>通信用：バトルID</summary>
        private int _id;
        /// <summary>通信用：バトル情報を受け取るためのメッセージチャンネル</summary>
        private string _infoCh;
        /// <summary>通信用：コマンドを送信するためのメッセージチャンネル</summary>
        private string _cmdCh;
        /// <summary>マッチングかどうかを示す値</summary>
        public bool matching_flg;
        /// <summary>指名バトルかどうかを示す値</summary>
        public bool named_encount_flg;
        // BGMファイルパス
        public string bgm_path;
        /// <summary>モード</summary>
        public int mode;
        public int owner_id;
        public int status;
        public int kind;
        public bool solo;
        public int join_permission;
        /// <summary>
        /// Holds one party per player, matched by player_id; entries must exist before server
        /// updates arrive, since FromBattleServerPlayer only updates entries that are already here.
        /// </summary>
        public List<BattlePartyVO> battle_partyVOs = new List<BattlePartyVO>();
        /// <summary>
        /// Matched to server units by battle_index in SyncCarrirUnits; units with no match here are
        /// skipped.
        /// </summary>
        public List<UnitVO> carrier_unitVOs = new List<UnitVO>();
        /// <summary>
        /// Unlike the other lists, this one starts as null until assigned.
        /// </summary>
        public List<EnemyUnitVO> enemy_unitVOs;
        /// <summary>
        /// Rebuilt from battle_partyVOs by PartySort, in party_index order 1, 2, 3.
        /// </summary>
        public List<BattlePartyVO> sort_battle_partyVOs = new List<BattlePartyVO>();
        public BattleResultVO battleResultVO;
        public ExpeditionResultVO expeditionResultVO;

        public int matching_id = -1;
        /// <summary>プレイヤーのバトルに参加しているキャラ</summary>
        public List<UnitVO> p_battle_unitVOs = new List<UnitVO>();
        public List<UnitVO> p_active_unitVOs = new List<UnitVO>();
        public int iEnemyGroupCode;

        /// <summary>パーティ変更時アクション(0:パーティ変更なし、1:パーティ離脱、2:パーティ加入)</summary>
        public Action<int> OnChangePartyAction = (n) => { };

        /// <summary>
        /// Null until id is assigned through its setter, because only that setter builds the
        /// channel paths.
        /// </summary>
        public string cmdCh { get { return _cmdCh; } }

        public string infoCh { get { return _infoCh; } }

        //-------------------------------------------------------------
        /// <summary>
        /// バトルIDを取得する
        /// IDを設定するとメッセージチャンネルも生成する
        /// </summary>
        //-------------------------------------------------------------
        public int id
        {
            get { return _id; }
            // Both channel paths are rebuilt on every assignment; for example, id = 42 gives
            // "/battle/42/info" and "/battle/42/command".
            set
            {
                _id = value;
                string idText = _id.ToString();

                _infoCh = "/battle/" + idText + "/info";
                _cmdCh = "/battle/" + idText + "/command";
            }
        }

        /// <summary>
        /// Scans the list in order and returns the first party with this player id, or null when
        /// the list is null or has no match.
        /// </summary>
        public BattlePartyVO GetBattlePartyVO(int a_player_id)
        {
            if (battle_partyVOs == null)
            {
                return null;
            }
            for (int i = 0; i < battle_partyVOs.Count; i++)
            {
                if (battle_partyVOs[i].player_id == a_player_id)
                {
                    return battle_partyVOs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first battle unit with this unit id, or null when the list is null or has no
        /// match.
        /// </summary>
        public UnitVO SearchUnitFromBattleUnitVOsByUnitId(int a_unit_id)
        {
            if (p_battle_unitVOs == null)
            {
                return null;
            }
            foreach (UnitVO unitVO in p_battle_unitVOs)
            {
                if (unitVO.id == a_unit_id)
                {
                    return unitVO;
                }
            }
            return null;
        }

        //-------------------------------------------------------------
        /// <summary>
        /// バトルに参加しているキャラの一覧更新
        /// SearchUnitFromBattleUnitVOsByUnitIdの戻り値がnullだったら追加
        /// </summary>
        //-------------------------------------------------------------
        public void UpdateBattleUnits()
        {
            // Every party unit gets its party's player_name, even one already listed, but only
            // unit ids not yet present are added; units are never removed, and a listed id keeps
            // its earlier UnitVO object.
            foreach (BattlePartyVO battlePartyVO in battle_partyVOs)
            {
                foreach (UnitVO unitVO in battlePartyVO.unitVOs)
                {
                    unitVO.player_name = battlePartyVO.player_name;
                    if (SearchUnitFromBattleUnitVOsByUnitId(unitVO.id) == null)
                    {
                        p_battle_unitVOs.Add(unitVO);
                    }
                }
            }
        }

        //-------------------------------------------------------------
        /// <summary>
        /// パーティのソート処理
        /// </summary>
        //-------------------------------------------------------------
        public void PartySort()
        {
            // Clears the list, then takes the first party found with index 1, then 2, then 3, so
            // at most three parties end up here; parties with any other index, and any second
            // party with the same index, are left out.
            this.sort_battle_partyVOs.Clear();
            foreach (BattlePartyVO battlePartyVO in this.battle_partyVOs)
            {
                if (battlePartyVO.party_index == 1)
                {
                    this.sort_battle_partyVOs.Add(battlePartyVO);
                    break;
                }
            }
            foreach (BattlePartyVO battlePartyVO2 in this.battle_partyVOs)
            {
                if (battlePartyVO2.party_index == 2)
                {
                    this.sort_battle_partyVOs.Add(battlePartyVO2);
                    break;
                }
            }
            foreach (BattlePartyVO battlePartyVO3 in this.battle_partyVOs)
            {
                if (battlePartyVO3.party_index == 3)
                {
                    this.sort_battle_partyVOs.Add(battlePartyVO3);
                    break;
                }
            }
        }

        /// <summary>
        /// True when any party has this player id.
        /// </summary>
        public bool HasPlayer(int a_player_id)
        {
            foreach (BattlePartyVO battlePartyVO in this.battle_partyVOs)
            {
                if (battlePartyVO.player_id == a_player_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts every party, including those with party_index 0 or below, unlike ActivePartyCnt.
        /// </summary>
        public int NumPartys()
        {
            return this.battle_partyVOs.Count;
        }

        public void FromBattleServerPlayer(BattleInfo.PlayerDetail a_player)
        {
            int player_id = a_player.player_id;
            BattlePartyVO battlePartyVO = GetBattlePartyVO(player_id);
            if (battlePartyVO == null)
            {
                Utils.LogError("fromBattleServerJoin : error player id" + player_id, false);
                return;
            }
            int party_index = a_player.party_index;
            // The stored index is still the old one here, which is why the copy comes later. A
            // positive index changing to 0 or below counts as leaving: for example, 2 becoming 0
            // stores old_party_index 2 and sets changeParty to 1. An index of 0 or below becoming
            // positive counts as joining and sets changeParty to 2. A move between two positive
            // indexes sets no flag. The callback fires only when the player is the local player.
            if (battlePartyVO.party_index != party_index)
            {
                if (battlePartyVO.party_index > 0)
                {
                    if (party_index <= 0)
                    {
                        battlePartyVO.old_party_index = battlePartyVO.party_index;
                        battlePartyVO.changeParty = 1;
                        if (Core.App.core.playerVO.id == player_id)
                        {
                            OnChangePartyAction(1);
                        }
                    }
                }
                else if (party_index > 0)
                {
                    battlePartyVO.changeParty = 2;
                    if (Core.App.core.playerVO.id == player_id)
                    {
                        OnChangePartyAction(2);
                    }
                }
            }
            // These values are copied only after the transition check, because that check compares
            // the stored index with the incoming one.
            battlePartyVO.player_name = a_player.name;
            battlePartyVO.party_index = party_index;
            battlePartyVO.knockback = a_player.knockback;
            battlePartyVO.FromBattleServerJoin(a_player.units);
            // Runs after the party has taken its units, then re-sorts so sort_battle_partyVOs
            // reflects the new party_index.
            SyncCarrirUnits(a_player.units);
            this.PartySort();
        }

        /// <summary>
        /// Matches each server unit to the first carrier unit with the same battle_index; a missing
        /// one is logged and skipped. real_hp is written to both battle_real_hp and real_hp.
        /// </summary>
        private void SyncCarrirUnits(List<Battle.BattleInfo.Unit> units)
        {
            foreach (Battle.BattleInfo.Unit unit in units)
            {
                int battle_index = unit.battle_index;
                UnitVO unitVO = this.carrier_unitVOs.FirstOrDefault((UnitVO u) => u.battle_index == battle_index);
                if (unitVO == null)
                {
                    Utils.LogWarning("SyncCarrirUnits: unit not found " + battle_index, false);
                }
                else
                {
                    unitVO.battle_real_hp = unit.real_hp;
                    unitVO.real_hp = unit.real_hp;
                    unitVO.real_mp = unit.real_mp;
                    unitVO.sp = unit.sp;
                    unitVO.until_next_turn = unit.until_next_turn;
                }
            }
        }

        public void FromBattleServerSyncAll(List<BattleInfo.PlayerDetail> a_info)
        {
            foreach (BattleInfo.PlayerDetail playerDetail in a_info)
            {
                // Only entries whose party_type is "player" are applied; any other entry is
                // ignored.
                if (playerDetail.party_type == "player")
                {
                    this.FromBattleServerPlayer(playerDetail);
                }
            }
            // Sorts once more at the end, so the list is rebuilt even when a_info has no player
            // entries.
            this.PartySort();
        }

        /// <summary>
        /// Counts only parties with party_index above 0, which leaves out those that
        /// FromBattleServerPlayer treats as having left.
        /// </summary>
        public int ActivePartyCnt()
        {
            int num = 0;
            foreach (BattlePartyVO battlePartyVO in this.battle_partyVOs)
            {
                if (battlePartyVO.party_index > 0)
                {
                    num++;
                }
            }
            return num;
        }
    }
}
