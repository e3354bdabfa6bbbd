/*
 * Builds, tracks and drives the on-screen player and enemy units of one battle, reading the battle
 * state from App.core.currentBattleVO. CreateUnit clears old units, builds player units through
 * unitPrefabAsset (own units also go to an own list, carrier units only when swapping is enabled),
 * builds the enemies and then picks the boss. IsCreatedUnit is then polled until every unit
 * reports ready, at which point the enemies are placed. SetPositionUnitPlayer lays players out per
 * party, rebuilds the active unit list and applies enter and leave states. The other methods find
 * units by battle_index and apply healing, damage over time, attack effects, target masks and slot
 * swaps to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Sound;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;
using Jalriren.Battle.BattleInfo;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// Keeps four private lists: all player units, own units, carrier units and enemy units. Every
    /// lookup and effect method searches them. Each list property except carrierBattleUnitList
    /// returns a new sorted copy.
    /// </summary>
    public class BattleUnitManager : MonoBehaviour
    {
        /// <summary>
        /// Every built player unit, own or not. GetUnitPlayer and the mask, finish and readiness
        /// checks walk this list.
        /// </summary>
        private List<PlayerBattleUnit> _playerBattleUnitList;
        /// <summary>
        /// Each read sorts again by world x and returns a fresh list, left to right. Callers can
        /// reorder or change the result without touching the internal list.
        /// </summary>
        public List<PlayerBattleUnit> playerBattleUnitList
        {
            get { return _playerBattleUnitList.OrderBy(battleUnit => battleUnit.transform.position.x).ToList(); }
        }
        /// <summary>
        /// Own units only, a subset of _playerBattleUnitList. UpdateOwnBattleUnit moves members
        /// between this list and the carrier list.
        /// </summary>
        private List<OwnBattleUnit> _ownBattleUnitList;
        public List<OwnBattleUnit> ownBattleUnitList
        {
            get { return _ownBattleUnitList.OrderBy(battleUnit => battleUnit.transform.position.x).ToList(); }
        }
        private List<OwnBattleUnit> _carrierBattleUnitList;
        /// <summary>
        /// Unlike the other list properties, this returns the internal list itself, unsorted.
        /// Changes a caller makes to it therefore reach the manager.
        /// </summary>
        public List<OwnBattleUnit> carrierBattleUnitList
        {
            get { return _carrierBattleUnitList; }
        }
        public List<PlayerBattleUnit> playerBattleUnitInBattleList
        {
            get
            {
                // Filters by the ids in p_active_unitVOs, which UpdateActiveUnits rebuilds, so
                // before that has run the result reflects older data. The result follows x order,
                // not the order of p_active_unitVOs.
                var inBattleIdList = App.core.currentBattleVO.p_active_unitVOs.Select(unitVO => unitVO.id).ToList();
                return _playerBattleUnitList.OrderBy(battleUnit => battleUnit.transform.position.x)
                    .Where(unit => inBattleIdList.Contains(unit.unitVO.id)).ToList();
            }
        }
        /// <summary>
        /// CreateEnemyUnit replaces this list with a new one, and GetUnitEnemy and the boss search
        /// read it.
        /// </summary>
        private List<EnemyBattleUnit> _enemyBattleUnitList;
        public List<EnemyBattleUnit> enemyBattleUnitList
        {
            get { return _enemyBattleUnitList.OrderBy(battleUnit => battleUnit.transform.position.x).ToList(); }
        }
        
        /// <summary>
        /// Scene references assigned in the Unity inspector. unitPrefabAsset builds every player
        /// and enemy unit in this class.
        /// </summary>
        public BuffIconAsset buffIconAsset;
        /// <summary>
        /// Parents for built units. The parent transform of each player unit goes under
        /// playerUnitsGO, while each enemy unit's own transform goes under enemyUnitsGO, whose
        /// local position raids also shift.
        /// </summary>
        public GameObject playerUnitsGO;
        public GameObject enemyUnitsGO;
        public PartyNames partyNames;
        public BattleNumAsset battleNumAsset;
        public UnitPrefabAsset unitPrefabAsset;
        /// <summary>
        /// appearSE and escapeSE are played at most once per SetInOut call, however many units
        /// enter or leave.
        /// </summary>
        public SEContainer appearSE;
        public SEContainer escapeSE;
        /// <summary>
        /// Boss data chosen by CreateUnit or SetBossUnit. It stays null until one of them finds a
        /// boss.
        /// </summary>
        private EnemyUnitVO bossUnit;
        public EnemyUnitVO GetBossUnitVO()
        {
            return bossUnit;
        }
        /// <summary>
        /// The built enemy whose battle_index matches the boss. It is left unchanged when no match
        /// is found.
        /// </summary>
        private EnemyBattleUnit bossBattleUnit;
        public EnemyBattleUnit GetBossBattleUnit()
        {
            return bossBattleUnit;
        }

        /// <summary>
        /// Creates the lists before anything else runs, so the properties, lookups and mask methods
        /// can be called before CreateUnit without meeting a null list.
        /// </summary>
        private void Awake()
        {
            _playerBattleUnitList = new List<PlayerBattleUnit>();
            _ownBattleUnitList = new List<OwnBattleUnit>();
            _carrierBattleUnitList = new List<OwnBattleUnit>();
            _enemyBattleUnitList = new List<EnemyBattleUnit>();
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Own and carrier lists are only cleared, never destroyed here. CreatePlayerUnit also adds
        /// every unit of those lists to _playerBattleUnitList, whose loop below tears it down.
        /// </summary>
        public void ClearUnit()
        {
            if (_ownBattleUnitList != null)
            {
                _ownBattleUnitList.Clear();
            }
            if (_carrierBattleUnitList != null)
            {
                _carrierBattleUnitList.Clear();
            }
            if (_playerBattleUnitList != null)
            {
                foreach (PlayerBattleUnit unit in _playerBattleUnitList)
                {
                    // Each unit's own cleanup runs, then Unity's Destroy is given the component.
                    // The list is cleared only after the loop, since changing a List inside
                    // foreach throws.
                    unit.Destructor();
                    Destroy(unit);
                }
                _playerBattleUnitList.Clear();
            }
            if (_enemyBattleUnitList != null)
            {
                foreach (EnemyBattleUnit unit in _enemyBattleUnitList)
                {
                    unit.Destructor();
                    Destroy(unit);
                }
                _enemyBattleUnitList.Clear();
            }
        }
        /// <summary>
        /// The order of steps matters. ClearUnit comes first so the duplicate check in
        /// CreatePlayerUnit does not find old units, and the boss search needs the enemy list that
        /// CreateEnemyUnit fills.
        /// </summary>
        public void CreateUnit()
        {
            ClearUnit();
            // playerUnit
            CreatePlayerUnits();
            // enemyUnit
            bossUnit = CreateEnemyUnit();
            // When CreateEnemyUnit returns no boss, bossBattleUnit keeps whatever value it had.
            if (bossUnit != null)
            {
                foreach (EnemyBattleUnit ebu in _enemyBattleUnitList)
                {
                    // The match is by battle_index. If several enemies match, the last one in the
                    // list wins.
                    if (bossUnit.battle_index == ebu.enemyUnitVO.battle_index)
                    {
                        bossBattleUnit = ebu;
                    }
                }
            }
        }
        /// <summary>
        /// If no enemy has the given index, bossUnit keeps its old value and the loop below finds
        /// no match, so bossBattleUnit is unchanged too.
        /// </summary>
        public void SetBossUnit(int battle_index)
        {
            // 指定されたバトルインデックスの敵がいたら
            EnemyBattleUnit tEnemyBattleUnit = GetUnitEnemy(battle_index);
            if (tEnemyBattleUnit != null)
            {
                bossUnit = tEnemyBattleUnit.enemyUnitVO;
            }

            if (bossUnit != null)
            {
                foreach (EnemyBattleUnit ebu in _enemyBattleUnitList)
                {
                    if (battle_index == ebu.enemyUnitVO.battle_index)
                    {
                        bossBattleUnit = ebu;
                    }
                }
            }
        }

        /// <summary>
        /// Builds units from p_battle_unitVOs into the own list first. Carrier units go into the
        /// carrier list only when BaseBattle.isEnableSwapUnit is set, and both kinds are also added
        /// to _playerBattleUnitList.
        /// </summary>
        public void CreatePlayerUnits()
        {
            foreach (UnitVO unit in App.core.currentBattleVO.p_battle_unitVOs)
            {
                CreatePlayerUnit(this._ownBattleUnitList, unit);
            }

            ///企画仕様より最初はoffで拡張性のみ開けておく
            if (!BaseBattle.isEnableSwapUnit)
            {
                return;
            }
            foreach (UnitVO unit in App.core.currentBattleVO.carrier_unitVOs)
            {
                CreatePlayerUnit(this._carrierBattleUnitList, unit);
            }
        }
        
        ///
        /// キャリア(入れ替え)とそれ以外で分ける，リストの足し算をすると計算誤差入りそうだからリストを分けただけ
        ///
        private void CreatePlayerUnit(List<OwnBattleUnit> ownUnitList, UnitVO unitVO)
        {
            // Buffs are cleared on every UnitVO passed in, including one that is then skipped.
            unitVO.ClearBuff();
            // Skips a UnitVO whose battle_index already has a built unit, so a duplicate in the
            // input is built only once. Units with bBattleJoin false are skipped as well.
            if (GetUnitPlayer(unitVO.battle_index) == null && unitVO.bBattleJoin)
            {
                PlayerBattleUnit unit;
                // Own-with-friend units are built as OwnBattleUnit and also added to the given
                // list. All other units are built as plain player units.
                if (unitVO.isOwnWithFriend)
                {
                    OwnBattleUnit tOwnBattleUnit = unitPrefabAsset.BuildOwnBattleUnit(this, unitVO);
                    unit = tOwnBattleUnit as PlayerBattleUnit;
                    ownUnitList.Add(tOwnBattleUnit);
                }
                else
                {
                    unit = unitPrefabAsset.BuildPlayerBattleUnit(this, unitVO);
                }
                _playerBattleUnitList.Add(unit);
                // The unit's parent transform, not the unit itself, is moved under playerUnitsGO
                // and keeps its world position. The OwnPartyEffect component is also looked up on
                // that parent.
                unit.transform.parent.SetParent(playerUnitsGO.transform, true);
            }
        }

        /// <summary>
        /// Builds every enemy from enemy_unitVOs and returns the boss data, or null. Boss mode is
        /// on when the solo field is a boss field or the battle type is RAID. Because &amp;&amp;
        /// binds tighter than ||, each side of the condition is tested on its own.
        /// </summary>
        private EnemyUnitVO CreateEnemyUnit()
        {
            EnemyUnitVO result = null;
            bool isBoss = false;

            // A new list replaces the old one. When this runs through CreateUnit, ClearUnit has
            // already torn down the previous enemies.
            this._enemyBattleUnitList = new List<EnemyBattleUnit>();

            ///ソロのみ．
            if (App.core.currentSoloBattleFieldVO != null && App.core.currentSoloBattleFieldVO.boss_field 
                || App.core.currentBattleVO != null && App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                isBoss = true;
                if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID && App.core.currentMatchingVO != null)
                {
                    ///レイド(マルチ)での敵の位置をオフセットしてみる
                    int row = App.core.currentMatchingVO.enemyPopVO.row;
                    int column = App.core.currentMatchingVO.enemyPopVO.column;
                    Debug.logger.Log("CreateEnemyUnit offsetX:" + row + " offsetY:" + column);
                    // The offset is added to the current local position: row moves x, column moves
                    // z, and y is set to 0. For example, (1, 0.5, 2) with row 3 and column -1
                    // becomes (4, 0, 1). A second call adds the offset again.
                    Vector3 v = enemyUnitsGO.transform.localPosition;
                    enemyUnitsGO.transform.localPosition = new Vector3(v.x + row, 0f, v.z + column);
                }

            }
            foreach (EnemyUnitVO unit in App.core.currentBattleVO.enemy_unitVOs)
            {
                // The isBoss flag is passed for every enemy in boss mode, not only for the boss
                // itself.
                EnemyBattleUnit enemyUnit = unitPrefabAsset.BuildEnemyBattleUnit(this, unit, isBoss);
                _enemyBattleUnitList.Add(enemyUnit);
                enemyUnit.transform.SetParent(enemyUnitsGO.transform, true);
                if (isBoss)
                {
                    // In boss mode the returned boss is the last enemy with pos above 0. Enemies
                    // with pos of zero or below never count.
                    if (unit.pos > 0)
                    {
                        result = unit;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Lays out player units party by party, then rebuilds the active list and applies enter
        /// and leave states. UpdateActiveUnits must run before SetInOut, because SetInOut resets
        /// every party's changeParty to 0 and UpdateActiveUnits reads that value.
        /// </summary>
        public void SetPositionUnitPlayer()
        {
            HideAllHateIcons();
            if (partyNames != null)
            {
                partyNames.ClearPartyNames();
            }

            // Parties with bBattleJoinParty false get no name shown here and their units are not
            // repositioned.
            foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                ///交代要求してないパーティーの人は通らない
                if (!battlePartyVO.bBattleJoinParty)
                {
                    continue;
                }

                if (partyNames != null)
                {
                    partyNames.SetPartyName(battlePartyVO);
                }

                for (int i = 0; i < battlePartyVO.unitVOs.Count; i++)
                {
                    UnitVO unit = battlePartyVO.unitVOs[i];
                    PlayerBattleUnit unitPlayer = GetUnitPlayer(unit.battle_index);
                    // current_party_index is 1-based, hence the minus one. For example, a unit
                    // with current_party_index 2 in party 1 gives i = 1 and slot 5.
                    int l_index = GetPositionIndex(battlePartyVO, unit.current_party_index-1);
                    Debug.logger.LogWarning("BattleUnitManager.SetPositionUnitPlayer",
                        "name:" + unit.name + ", current_party_index:" + unit.current_party_index + ", l_index:" + l_index);
                    // The slot and party_index are passed to the unit, which places itself.
                    unitPlayer.SetInitPosition(l_index, battlePartyVO.party_index);
                }
            }       

            UpdateActiveUnits();
            SetInOut();
        }

        /// <summary>
        /// Hides the hate icon on every built player unit, joined or not, before positions are
        /// reset.
        /// </summary>
        private void HideAllHateIcons()
        {
            // hide all hate icons
            _playerBattleUnitList.ForEach(delegate (PlayerBattleUnit unit)
            {
                unit.HideHateIcon();
            });
        }

        /// <summary>
        /// パーティー番号はクエストだと1,2,3
        /// </summary>
        public static int GetPositionIndex(BattlePartyVO l_battlePartyVO, int i)
        {
            // Maps a party and a 0-based member index to a display slot. Member indexes not listed
            // for that party return -1. Party 1 covers up to five members, parties 2 and 3 up to
            // three each.
            int l_index = -1;
            // The party number comes from PartyNames.GetPartyIndex, not from party_index. Any
            // result other than 1, 2 or 3 throws.
            var l_party_index = PartyNames.GetPartyIndex(l_battlePartyVO);
            if (l_party_index == 1)
            {
                // Party 1 fans out from the middle: members 0 to 4 go to slots 4, 5, 3, 6 and 2.
                if (i == 0)        l_index = 4;
                else if (i == 1)   l_index = 5;
                else if (i == 2)   l_index = 3;
                else if (i == 3)   l_index = 6;
                else if (i == 4)   l_index = 2;
            }
            else if (l_party_index == 2)
            {
                // Party 2 uses slots 7, 8 and 6 for members 0, 1 and 2.
                if (i == 0)        l_index = 7;
                else if (i == 1)   l_index = 8;
                else if (i == 2)   l_index = 6;
            }
            else if (l_party_index == 3)
            {
                // Party 3 uses slots 1, 2 and 0 for members 0, 1 and 2.
                if (i == 0)       l_index = 1;
                else if (i == 1)  l_index = 2;
                else if (i == 2)  l_index = 0;
            }
            else
            {
                throw new Exception("[BattleUnitManager.SetPositionUnitPlayer] l_party_index is invalid, l_party_index:" + l_party_index);
            }
            Debug.logger.LogWarning("GetPositionIndex", "l_party_index:" + l_party_index + " i:" + i + " l_index:" + l_index);
            return l_index;
        }
        /// <summary>
        /// Rebuilds p_active_unitVOs from scratch. Parties with changeParty 1 are skipped, and the
        /// rest are added in three passes: party_index 3 first, then 1, then 2. The resulting order
        /// therefore does not follow sort_battle_partyVOs, and a party_index outside 1 to 3 adds
        /// nothing.
        /// </summary>
        private void UpdateActiveUnits()
        {
            // _battle_party_infosは、インデックスがおかしいのでこちらのアルゴリズムでだめだった
            // 変換した変数を使う必要がある
            App.core.currentBattleVO.p_active_unitVOs.Clear();
            foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battlePartyVO.changeParty == 1)
                {
                    continue;
                }
                if (battlePartyVO.party_index == 3)
                {
                    //山型に並び替える
                    battlePartyVO.unitVOs.Sort(UnitVO.OrderAscending);
                    // A party with 0 members or more than 5 adds nothing.
                    if (battlePartyVO.unitVOs.Count == 1)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    else if (battlePartyVO.unitVOs.Count == 2)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    else if (battlePartyVO.unitVOs.Count == 3)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    else if (battlePartyVO.unitVOs.Count == 4)
                    {
                        // For four members party 3 adds indexes 3, 1, 0, 2, whereas party 1 uses
                        // 1, 3, 0, 2. Five members are added as 3, 1, 0, 2, 4 in every pass.
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    else if (battlePartyVO.unitVOs.Count == 5)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[4]);
                    }
                }
            }
            foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battlePartyVO.changeParty == 1)
                {
                    continue;
                }
                if (battlePartyVO.party_index == 1)
                {
                    // Same sort-then-pick as the party 3 pass. The separate if statements act like
                    // else-if, since only one count can match.
                    battlePartyVO.unitVOs.Sort(UnitVO.OrderAscending);
                    if (battlePartyVO.unitVOs.Count == 1)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    if (battlePartyVO.unitVOs.Count == 2)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    if (battlePartyVO.unitVOs.Count == 3)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    if (battlePartyVO.unitVOs.Count == 4)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    if (battlePartyVO.unitVOs.Count == 5)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[4]);
                    }
                }
            }
            foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battlePartyVO.changeParty == 1)
                {
                    continue;
                }
                if (battlePartyVO.party_index == 2)
                {
                    // Party 2 follows the party 3 pick order for every count, including four.
                    battlePartyVO.unitVOs.Sort(UnitVO.OrderAscending);
                    if (battlePartyVO.unitVOs.Count == 1)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    if (battlePartyVO.unitVOs.Count == 2)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                    }
                    if (battlePartyVO.unitVOs.Count == 3)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    if (battlePartyVO.unitVOs.Count == 4)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                    }
                    if (battlePartyVO.unitVOs.Count == 5)
                    {
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[3]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[1]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[0]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[2]);
                        App.core.currentBattleVO.p_active_unitVOs.Add(battlePartyVO.unitVOs[4]);
                    }
                }
            }

        }
        /// <summary>
        /// Reads changeParty for every party in the unsorted battle_partyVOs. A value of 1 makes
        /// units leave or be knocked back, 2 makes them enter, and any other value changes nothing.
        /// UnitVOs with no built unit are skipped.
        /// </summary>
        private void SetInOut()
        {
            bool appearSEFlag = false;
            bool escapeSEFlag = false;
            foreach (BattlePartyVO battlePartyVO in App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (UnitVO unitVO in battlePartyVO.unitVOs)
                {
                    PlayerBattleUnit unit = GetUnitPlayer(unitVO.battle_index);
                    if (unit != null)
                    {
                        if (battlePartyVO.changeParty == 1)
                        {

                            // Knocked-back units play no escape sound; only OutSet sets
                            // escapeSEFlag.
                            if (battlePartyVO.knockback)
                            {
                                /// ノックバック
                                unit.KnockbackSet();
                            }
                            else 
                            {
                                unit.OutSet();
                                escapeSEFlag = true;
                            }
                        }
                        else if (battlePartyVO.changeParty == 2)
                        {
                            unit.InSet();
                            appearSEFlag = true;
                        }
                    }
                }
                // Reset for every party, including one with no built units, so a later call does
                // not apply the same change again.
                battlePartyVO.changeParty = 0;
            }

            // Each sound plays once per call, however many units moved.
            if (appearSEFlag)
            {
                appearSE.PlaySE();
            }
            if (escapeSEFlag)
            {
                escapeSE.PlaySE();
            }
        }

        /// <summary>
        /// Enemies with a negative pos are left where they are.
        /// </summary>
        public void InitPositionUnitEnemy()
        {
            foreach (EnemyBattleUnit unitEnemy in _enemyBattleUnitList)
            {
                if (unitEnemy.enemyUnitVO.pos < 0)
                {
                    continue;
                }
                unitEnemy.SetInitPosition();
            }
        }

        /// <summary>
        /// Meant to be polled; it returns false at the first unit that is not ready. A true result
        /// also places the enemies, so every call that returns true repeats that placement.
        /// </summary>
        public bool IsCreatedUnit()
        {
            foreach (PlayerBattleUnit unit in _playerBattleUnitList)
            {
                // 作成されていなければ
                if (!unit.ReadyCheck())
                {
                    // falseを返す
                    return false;
                }
            }
            foreach (EnemyBattleUnit unit in _enemyBattleUnitList)
            {
                // 作成されていなければ
                if (!unit.ReadyCheck())
                {
                    // falseを返す
                    return false;
                }
            }

            InitPositionUnitEnemy();

            return true;
        }

        /// <summary>
        /// unit_type 1 is a player and 2 an enemy. The unit is synced to the server state before
        /// the recovery number is shown, and only players get BuffCheck.
        /// </summary>
        public void HpHot(HotDotInfo a_info)
        {
            BattleInfo.Unit actor = a_info.actor;
            int unitType = actor.unit_type;
            PlayerBattleUnit unitPlayer = null;
            EnemyBattleUnit unitEnemy = null;
            if (unitType == 1)
            {
                unitPlayer = GetUnitPlayer(actor.battle_index);
                unitPlayer.SyncUnit(actor, false);
                unitPlayer.SetRecoveryHpNum(a_info.value, null, unitPlayer.unitVO.name, 7, true);
                unitPlayer.BuffCheck();
            }
            else if (unitType == 2)
            {
                unitEnemy = GetUnitEnemy(actor.battle_index);
                unitEnemy.SyncUnit(actor, false);
                unitEnemy.SetRecoveryHpNum(a_info.value, null, unitEnemy.enemyUnitVO.name, 7, false);
            }
            // Any unit_type other than 1 reads the enemy's name here.
            string name;
            if (unitType == 1)
            {
                name = unitPlayer.unitVO.name;
            }
            else
            {
                name = unitEnemy.enemyUnitVO.name;
            }
            Debug.logger.Log("HOT: " + name + "が" + a_info.value + "回復\n");
        }

        /// <summary>
        /// Uses GetBattleUnit, which treats every unit_type other than 1 as an enemy, and returns
        /// early when no unit has the battle index. Players also get BuffCheck after the MP number
        /// is shown.
        /// </summary>
        public void MpHot(HotDotInfo a_info)
        {
            BattleInfo.Unit actor = a_info.actor;
            BattleUnitBase unit = GetBattleUnit(actor.unit_type, actor.battle_index);
            if (unit == null)
            {
                return;
            }
            unit.SyncUnit(actor, false);
            if (actor.unit_type == 1)
            {
                unit.SetRecoveryMpNum(a_info.value, null, unit.unitVOBase.name, 7, true);
                unit.BuffCheck();
            }
            else
            {
                unit.SetRecoveryMpNum(a_info.value, null, unit.unitVOBase.name, 22, false);
            }
            Debug.logger.Log("HOT: " + unit.unitVOBase.name + "が" + a_info.value + " MP回復\n");
        }

        /// <summary>
        /// Works like HpHot but passes the ability name and checks each lookup for null. A
        /// unit_type other than 1 or 2 does nothing.
        /// </summary>
        public void HpBurst(HpBurstInfo a_info)
        {
            BattleInfo.Unit actor = a_info.actor;
            bool isPlayerUnit = actor.unit_type == 1;
            if (isPlayerUnit)
            {
                PlayerBattleUnit unitPlayer = GetUnitPlayer(actor.battle_index);
                if (unitPlayer != null)
                {
                    unitPlayer.SyncUnit(actor, false);
                    unitPlayer.SetRecoveryHpNum(a_info.value, a_info.ability_name, unitPlayer.unitVO.name, 29, true);
                    unitPlayer.BuffCheck();
                }
            }
            else
            {
                bool isEnemyUnit = actor.unit_type == 2;
                if (isEnemyUnit)
                {
                    EnemyBattleUnit unitEnemy = GetUnitEnemy(actor.battle_index);
                    if (unitEnemy != null)
                    {
                        unitEnemy.SyncUnit(actor, false);
                        unitEnemy.SetRecoveryHpNum(a_info.value, a_info.ability_name, unitEnemy.enemyUnitVO.name, 29, false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows over-time damage through SetDamageNum with count 1 and index 0, as a single hit.
        /// Players are synced and buff-checked; enemies are only synced.
        /// </summary>
        public void Dot(HotDotInfo a_info)
        {
            BattleInfo.Unit actor = a_info.actor;
            int unitType = actor.unit_type;
            PlayerBattleUnit unitPlayer = null;
            EnemyBattleUnit unitEnemy = null;
            if (unitType == 1)
            {
                unitPlayer = GetUnitPlayer(actor.battle_index);
                if (unitPlayer != null)
                {
                    unitPlayer.SyncUnit(actor, false);
                    unitPlayer.SetDamageNum(a_info.value, string.Empty, unitPlayer.unitVO.name, 12, true, 1, 0, false, false, true);
                    unitPlayer.BuffCheck();
                }
            }
            else if (unitType == 2)
            {
                unitEnemy = GetUnitEnemy(actor.battle_index);
                if (unitEnemy != null)
                {
                    unitEnemy.SyncUnit(actor, false);
                    unitEnemy.SetDamageNum(a_info.value, string.Empty, unitEnemy.enemyUnitVO.name, 12, false, 1, 0, false, false, true);
                }
            }
            // If the lookup failed, an empty name is logged.
            string name;
            if (unitType == 1)
            {
                name = unitPlayer != null ? unitPlayer.unitVO.name : string.Empty;
            }
            else
            {
                name = unitEnemy != null ? unitEnemy.enemyUnitVO.name : string.Empty;
            }
            Debug.logger.Log("DOT: " + name + "が" + a_info.value + "ダメージ\n");
        }
        
        /// <summary>
        /// True if any built player unit belongs to the given player_id, whether it is in the party
        /// or a carrier.
        /// </summary>
        public bool HasPlayer(int a_player_id)
        {
            return _playerBattleUnitList.Any((PlayerBattleUnit u) => u.unitVO.player_id == a_player_id);
        }
        
        /// <summary>
        /// unit_type 1 searches players; every other value, not only 2, searches enemies.
        /// </summary>
        public BattleUnitBase GetBattleUnit(int unit_type, int battle_index)
        {
            if (unit_type == 1)
            {
                return GetUnitPlayer(battle_index);
            }
            return GetUnitEnemy(battle_index);
        }

        /// <summary>
        /// Returns the first match or null. CreatePlayerUnit builds no second unit for a
        /// battle_index it has already built.
        /// </summary>
        public PlayerBattleUnit GetUnitPlayer(int battle_index)
        {
            return _playerBattleUnitList.FirstOrDefault((PlayerBattleUnit u) => u.unitVO.battle_index == battle_index);
        }

        public EnemyBattleUnit GetUnitEnemy(int battle_index)
        {
            return _enemyBattleUnitList.FirstOrDefault((EnemyBattleUnit e) => e.enemyUnitVO.battle_index == battle_index);
        }
        
        /// <summary>
        /// A battle_index of -1 marks an empty slot and returns null at once. Otherwise own units
        /// are searched before carrier units.
        /// </summary>
        public OwnBattleUnit FindOwnBattleUnit(int battle_index)
        {
            if (battle_index == -1)
            {
                return null;
            }
            OwnBattleUnit tOwnBattleUnit = _ownBattleUnitList.FirstOrDefault((OwnBattleUnit u) => u.unitVO.battle_index == battle_index);

            return tOwnBattleUnit ?? _carrierBattleUnitList.FirstOrDefault(u => u.unitVO.battle_index == battle_index);
        }
        
        /// <summary>
        /// Applies each target's effects and returns the local-x midpoint of the player units hit,
        /// or -1 when no hit unit was a player. Targets without a built unit are skipped, and the
        /// caller's list is emptied afterwards.
        /// </summary>
        public float AttackTargets(List<BattleTargetVO> a_battleTargets, bool a_self)
        {
            List<BattleUnitBase> list = new List<BattleUnitBase>();
            foreach (BattleTargetVO battleTarget in a_battleTargets)
            {
                BattleUnitBase unit = GetBattleUnit(battleTarget.unit_type, battleTarget.battle_index);
                if (unit == null)
                {
                    continue;
                }
                bool isPlayer = battleTarget.unit_type == 1;
                if (isPlayer)
                {
                    list.Add(unit);
                }
                AttackEffect(battleTarget, unit, isPlayer, a_self);
            }
            a_battleTargets.Clear();
            // For example, player targets at local x -2, 0 and 3 give min -2 and max 3, so the
            // result is -2 + 5 * 0.5 = 0.5.
            float min = float.MaxValue;
            float max = float.MinValue;
            float targetEffectPosition = -1f;
            foreach (BattleUnitBase unit in list)
            {
                if (min > unit.transform.localPosition.x)
                {
                    min = unit.transform.localPosition.x;
                }
                if (max < unit.transform.localPosition.x)
                {
                    max = unit.transform.localPosition.x;
                }
            }
            if (list.Count != 0)
            {
                targetEffectPosition = min + (max - min) * 0.5f;
            }
            return targetEffectPosition;
        }

        /// <summary>
        /// Each effect entry can change both HP and MP, then plays either the miss effect or its
        /// named effect.
        /// </summary>
        private void AttackEffect(BattleTargetVO battleTarget, BattleUnitBase a_battleUnitChar, bool a_player, bool a_self)
        {
            string name = string.Empty;
            string font_color = string.Empty;
            foreach (EffectInfos effectInfos in battleTarget.effect_infos)
            {
                // typeが1はHP回復
                //　typeが2はHP減少（救世主の押し返し，みかがみ施し，パニッシュ）
                if (effectInfos.hp_type == 1)
                {
                    // Shows one recovery number and plays one PlusHPEffect per value in hp_value.
                    // The auto-recovery effect is added only for targets with after_battle_recover
                    // set.
                    foreach (int hp in effectInfos.hp_value)
                    {
                        a_battleUnitChar.SetRecoveryHpNum(hp, font_color, name, effectInfos.ability_kind, a_player);
                        if (battleTarget.after_battle_recover)
                        {
                            a_battleUnitChar.AutoRecoveryHPEffect();
                        }
                        a_battleUnitChar.PlusHPEffect();
                    }
                }
                else if (effectInfos.hp_type == 2)
                {
                    // HP loss passes the whole entry to SetDamageNums, which receives all of its
                    // values at once.
                    a_battleUnitChar.SetDamageNums(font_color, name, effectInfos, a_player, a_self);
                    a_battleUnitChar.MinusHPEffect();
                }

                // typeが1はMP回復
                // typeが2はMP減少（ドレインアタック）
                if (effectInfos.mp_type == 1)
                {
                    // Unlike HP recovery, PlusMPEffect runs once after the loop, even when
                    // mp_value is empty.
                    foreach (int mp in effectInfos.mp_value)
                    {
                        a_battleUnitChar.SetRecoveryMpNum(mp, font_color, name, effectInfos.ability_kind, a_player);
                        if (battleTarget.after_battle_recover)
                        {
                            a_battleUnitChar.AutoRecoveryMPEffect();
                        }
                    }
                    a_battleUnitChar.PlusMPEffect();
                }
                else if (effectInfos.mp_type == 2)
                {
                    // Each MP loss number gets the total count and its 0-based position; three
                    // values get index 0, 1 and 2.
                    int index = 0;
                    foreach (int mp in effectInfos.mp_value)
                    {
                        a_battleUnitChar.SetDamageNum(mp, font_color, name, effectInfos.ability_kind, a_player, effectInfos.mp_value.Count, index++, effectInfos.critical, a_self, false);
                    }
                    a_battleUnitChar.MinusMPEffect();
                }

                //回避と通常時でアニメーションの呼び出しを変更
                if (effectInfos.miss)
                {
                    a_battleUnitChar.PlayMissEffect();
                }
                else
                {
                    a_battleUnitChar.SetEffect(effectInfos.effectName);
                }
            }
        }
        
        /// <summary>
        /// True when every active unit has finished. Inactive units, such as carriers hidden by
        /// UpdateOwnBattleUnit, are ignored, and empty lists also give true.
        /// </summary>
        public bool AllUnitFinish()
        {
            foreach (PlayerBattleUnit unit in _playerBattleUnitList)
            {
                // Finish状態かつ表示状態では無いとき
                if (!unit.IsFinish() && unit.gameObject.activeSelf)
                {
                    // Falseを返しておわる
                    return false;
                }
            }
            foreach (EnemyBattleUnit unit in _enemyBattleUnitList)
            {
                // Finish状態かつ表示状態では無いとき
                if (!unit.IsFinish() && unit.gameObject.activeSelf)
                {
                    // Falseを返しておわる
                    return false;
                }
            }
            return true;
        }

        // 一番ヘイトの高い敵たちのIdのリストを返す
        public List<int> GetHighHateUnitIds()
        {
            if (_enemyBattleUnitList == null)
            {
                return null;
            }
            // Only enemies whose real_hp is not zero count. Each one adds its hate_unit_id in list
            // order, so the same id can appear more than once.
            return _enemyBattleUnitList.Where(e => e.enemyUnitVO.real_hp != 0).Select(e => e.enemyUnitVO.hate_unit_id).ToList();
        }
        
        public void ShowPartyNames()
        {
            if (partyNames != null)
            {
                partyNames.Show();
            }
        }

        /// <summary>
        /// Only own units whose unitVO is alive show the effect, found on the unit's parent
        /// GameObject. Units without that component are skipped.
        /// </summary>
        public void ShowOwnPartyEffects()
        {
            _ownBattleUnitList.ForEach(delegate (OwnBattleUnit unit)
            {
                if (unit.unitVO.alive)
                {
                    OwnPartyEffect effect = unit.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                    if (effect != null)
                    {
                    effect.Show();
                    }
                }
            });
            
        }
        
        /// <summary>
        /// Hides the effect on every own unit, alive or not.
        /// </summary>
        public void HideOwnPartyEffects()
        {
            _ownBattleUnitList.ForEach(delegate (OwnBattleUnit unit)
            {
                OwnPartyEffect effect = unit.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                if (effect != null)
                {
                effect.Hide();
                }
            });
        }
        
        /// <summary>
        /// Masks by target kind. Kind 10 masks players and own effects and unmasks enemies. Kinds
        /// 1, 2, 4, 6 and 7 mask all enemies and leave players as they are. Kind 0 only logs an
        /// error, and any other kind clears all masks. An empty target list changes nothing.
        /// </summary>
        public void ShowTargetMask(BattleTarget battleTarget)
        {
            List< BattleTargetLow > targetList = battleTarget.GetTargetList();
            if( targetList.Count == 0 )
            {
                return;
            }

            switch (battleTarget.GetTargetKind())
            {
                case 10:
                    _playerBattleUnitList.ForEach((u) => { u.StartMask(); });
                    _enemyBattleUnitList.ForEach((u) => { u.StopMask(); });
                    _ownBattleUnitList.ForEach(delegate(OwnBattleUnit u)
                    {
                        OwnPartyEffect effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                        if (effect != null)
                        {
                            effect.StartMask();
                        }
                    });
                    break;
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                    _enemyBattleUnitList.ForEach((u) => { u.StartMask(); });
                    break;
                case 0:
                    Debug.logger.LogError("Error", "[BattleUnitManager.ShowTargetMask] battleTarget.GetTargetKind() == TARGET_KIND_INVALID");
                    break;
                default:
                    StopMaskOfAllUnits();
                    break;
            }
        }
        
        /// <summary>
        /// Single-target form. Kind 10 masks players, own effects and every enemy except the one
        /// with targetLow's enemy id. Kinds 1, 2, 4, 6 and 7 mask all enemies. Other kinds change
        /// nothing, unlike the other overload, which clears all masks.
        /// </summary>
        public void ShowTargetMask(BattleTargetLow targetLow)
        {
            switch( targetLow.activeAbilityVO.target_kind )
            {
                case 10:
                    _playerBattleUnitList.ForEach((u) => { u.StartMask(); });
                    _ownBattleUnitList.ForEach(delegate(OwnBattleUnit u)
                    {
                        OwnPartyEffect effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                        if (effect != null)
                        {
                            effect.StartMask();
                        }
                    });
                    _enemyBattleUnitList.ForEach((u) => { if( targetLow.enemyUnitVO.id == u.enemyUnitVO.id ) { u.StopMask(); } else { u.StartMask(); } });
                    break;
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                    _enemyBattleUnitList.ForEach((u) => { u.StartMask(); });
                    break;
            }
        }

        public void HideTargetMask()
        {
            StopMaskOfAllUnits();
        }

        /// <summary>
        /// Clears the masks on players, enemies and own-unit effects.
        /// </summary>
        private void StopMaskOfAllUnits()
        {
            _playerBattleUnitList.ForEach((u) => { u.StopMask(); });
            _enemyBattleUnitList.ForEach((u) => { u.StopMask(); });
            _ownBattleUnitList.ForEach(delegate(OwnBattleUnit u)
            {
                OwnPartyEffect effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                if (effect != null) {
                    effect.StopMask();
                }
            });
        }

        /// <summary>
        /// Swaps two slots: the unit at battle_index1 takes slot 2's party and unit index, and the
        /// other takes slot 1's. A battle_index of -1 marks an empty slot, so one side can move
        /// alone; only when both are -1 does the method return at once.
        /// </summary>
        public void UpdateOwnBattleUnit(int slotNo1, int battle_index1, int slotNo2, int battle_index2)
        {
            if (battle_index1 == -1 && battle_index2 == -1)
            {
                return;
            }
            // Only the first entry of battle_partyVOs is used as the party whose UnitVO list is
            // changed.
            BattlePartyVO battlePartyVO = App.core.currentBattleVO.battle_partyVOs.FirstOrDefault();

            if (battlePartyVO == null)
            {
                Debug.logger.LogError("BattleUnitManager.UpdateOwnBattleUnit", "battlePartyVO == null");
                return;
            }
            List<UnitVO> unitVOList = battlePartyVO.unitVOs;
            List<UnitVO> carrierUnitVOList = App.core.currentBattleVO.carrier_unitVOs;
            OwnBattleUnit ownBattleUnit1 = FindOwnBattleUnit(battle_index1);
            OwnBattleUnit ownBattleUnit2 = FindOwnBattleUnit(battle_index2);

            // ChangeUnitUtil splits each slot number into a party index and a unit index.
            int partyIndex1 = ChangeUnitUtil.GetPartyIndex(slotNo1);
            int unitIndex1 = ChangeUnitUtil.GetUnitIndex(slotNo1);
            int partyIndex2 = ChangeUnitUtil.GetPartyIndex(slotNo2);
            int unitIndex2 = ChangeUnitUtil.GetUnitIndex(slotNo2);

            // Party info is assigned crosswise, so each unit ends up in the other's slot.
            if (ownBattleUnit1 != null)
            {
                ownBattleUnit1.SetPartyInfo(partyIndex2, unitIndex2);
            }
            if (ownBattleUnit2 != null)
            {
                ownBattleUnit2.SetPartyInfo(partyIndex1, unitIndex1);
            }

            // キャリアとの入れ替えなら
            if (ChangeUnitUtil.IsCarrierParty(slotNo1))
            {
                // Carrier swap: unit 1 moves from the carrier list to the own list and is shown,
                // while unit 2 moves the other way and is hidden. The UnitVO lists are swapped the
                // same way so data and views stay paired. Remove with a null or absent item just
                // returns false.
                _carrierBattleUnitList.Remove(ownBattleUnit1);
                _ownBattleUnitList.Remove(ownBattleUnit2);
                if (ownBattleUnit2 != null)
                {
                    _carrierBattleUnitList.Add(ownBattleUnit2);
                    ownBattleUnit2.gameObject.SetActive(false);
                }
                if (ownBattleUnit1 != null)
                {
                    _ownBattleUnitList.Add(ownBattleUnit1);
                    ownBattleUnit1.gameObject.SetActive(true);
                }
                UnitVO unitVO1 = carrierUnitVOList.FirstOrDefault(u => u.battle_index == battle_index1);
                UnitVO unitVO2 = unitVOList.FirstOrDefault(u => u.battle_index == battle_index2);
                carrierUnitVOList.Remove(unitVO1);
                unitVOList.Remove(unitVO2);
                if (unitVO2 != null)
                {
                    carrierUnitVOList.Add(unitVO2);
                }
                if (unitVO1 != null)
                {
                    unitVOList.Add(unitVO1);
                }
            }
            // パーティー交代なら
            else
            {
                // Party swap runs the reverse direction: unit 1 leaves the own list for the
                // carrier list and is hidden, while unit 2 joins and is shown, with the UnitVO
                // lists following.
                _ownBattleUnitList.Remove(ownBattleUnit1);
                _carrierBattleUnitList.Remove(ownBattleUnit2);
                if (ownBattleUnit2 != null)
                {
                    _ownBattleUnitList.Add(ownBattleUnit2);
                    ownBattleUnit2.gameObject.SetActive(true);
                }
                if (ownBattleUnit1 != null)
                {
                    _carrierBattleUnitList.Add(ownBattleUnit1);
                    ownBattleUnit1.gameObject.SetActive(false);
                }
                UnitVO unitVO1 = unitVOList.FirstOrDefault(u => u.battle_index == battle_index1);
                UnitVO unitVO2 = carrierUnitVOList.FirstOrDefault(u => u.battle_index == battle_index2);
                unitVOList.Remove(unitVO1);
                carrierUnitVOList.Remove(unitVO2);
                if (unitVO2 != null)
                {
                    unitVOList.Add(unitVO2);
                }
                if (unitVO1 != null)
                {
                    carrierUnitVOList.Add(unitVO1);
                }
            }
        }
    }
}
