/*
 * Read-only view of one BattleUnitBase: id, index, HP and status flags come from its unitVOBase,
 * and buff lookups from its buffList. It also holds an OnBuffNotify delegate. Dispose drops both
 * references, and DisposeAction drops only the delegate.
 */
using System;
using Jalriren.Battle.BattleInfo;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
    public class BattleUnitInfo
    {
        BattleUnitBase _battleUnitBase;

        public Action<Buff> OnBuffNotify;

        public BattleUnitInfo(BattleUnitBase battleUnitBase)
        {
            _battleUnitBase = battleUnitBase;
        }

        public virtual void Dispose()
        {
            _battleUnitBase = null;
            OnBuffNotify = null;
        }

        /// <summary>
        /// Getters other than alive read through _battleUnitBase without a null check, so they
        /// throw after Dispose.
        /// </summary>
        public int id
        {
            get
            {
                return _battleUnitBase.unitVOBase.id;
            }
        }

        public int battle_index
        {
            get
            {
                return _battleUnitBase.unitVOBase.battle_index;
            }
        }

        public int battle_real_hp
        {
            get
            {
                return _battleUnitBase.unitVOBase.battle_real_hp;
            }
        }

        public bool alive
        {
            get
            {
                // Reports false instead of throwing after Dispose, or before the unit has a
                // unitVOBase.
                if (_battleUnitBase == null)
                {
                    return false;
                }
                if (_battleUnitBase.unitVOBase == null)
                {
                    return false;
                }
                return _battleUnitBase.unitVOBase.alive;
            }
        }

        public bool hasStun
        {
            get
            {
                return _battleUnitBase.unitVOBase.hasStun;
            }
        }

        public bool hasPoision
        {
            get
            {
                return _battleUnitBase.unitVOBase.hasPoison;
            }
        }

        public bool HasBuff(int a_buff)
        {
            return _battleUnitBase.buffList.Contains(a_buff);
        }

        public void DisposeAction()
        {
            OnBuffNotify = null;
        }
    }
}
