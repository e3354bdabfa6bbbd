/*
 * Wraps a UnitVO for the field map, exposing HP and MP as reactive properties with a dead flag
 * derived from HP, plus the face texture and chip asset. Max HP and MP are copied once at
 * construction. Most other properties read through to the wrapped unit, and SetPartyInfo and
 * SetRealHpMp write back onto it. SetRealHpMp does not push values into Hp or Mp, so the reactive
 * and stored values must be kept in step separately.
 */
using UnityEngine;
using UniRx;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SwfMovieClip;

namespace Jalriren.VO
{
    public class FieldMapUnitVO
    {
        public FieldMapUnitVO(UnitVO unitVO, Texture2D faceTexture, MovieClipAsset chipAsset)
        {
            this.unitVO = unitVO;
            // Snapshots; later changes to the unit's max values do not reach maxHp or maxMp.
            this.maxHp = unitVO.max_hp;
            this.maxMp = unitVO.max_mp;
            this.Hp = new ReactiveProperty<int>(unitVO.real_hp);
            this.Mp = new ReactiveProperty<int>(unitVO.real_mp);
            // IsDead follows Hp: setting Hp from 5 to -3 makes it true, and raising Hp above 0
            // again makes it false.
            this.IsDead = this.Hp.Select((int hp) => hp <= 0).ToReadOnlyReactiveProperty();
            this.faceTexture = faceTexture;
            this.chipAsset = chipAsset;
        }
        
        private UnitVO unitVO { get; set; }

        public int id { get { return this.unitVO.id; } }

        public string unitName { get { return unitVO == null ? "empty" : unitVO.name; } }
        
        public ReactiveProperty<int> Hp { get; private set; }

        public ReactiveProperty<int> Mp { get; private set; }

        public int maxHp { get; private set; }

        public int maxMp { get; private set; }

        public Texture2D faceTexture { get; private set; }
        
        public MovieClipAsset chipAsset { get; private set; }
        
        public ReadOnlyReactiveProperty<bool> IsDead { get; private set; }

        public bool isPlayerUnit { get { return unitVO.player_unit_flg; } }

        public bool isOwnUnit { get { return unitVO.isOwn; } }

        public bool isFriendUnit { get { return unitVO.is_friend_unit; } }

        public int job_kind
        {
            get
            {
                if (unitVO == null) 
                    return 0;
                return unitVO.job_kind;
            }
        }

        public int currentPartyIndex { get { return unitVO.current_party_index;  } }

        /// <summary>
        /// Party index 0 is taken as the current party and gets a 1-based position, so unitIndex 2
        /// gives current_party_index 3. Any other partyIndex sets the position to 0 and marks the
        /// unit out of the current party.
        /// </summary>
        public void SetPartyInfo(int partyIndex, int unitIndex)
        {
            if (partyIndex == 0)
            {
                unitVO.current_party_index = unitIndex + 1;
                unitVO.in_current_party = true;
            }
            else
            {
                unitVO.current_party_index = 0;
                unitVO.in_current_party = false;
            }
        }

        /// <summary>
        /// Writes only the unit's stored HP and MP; the reactive Hp and Mp keep their old values.
        /// </summary>
        public void SetRealHpMp(int hp, int mp)
        {
            this.unitVO.real_hp = hp;
            this.unitVO.real_mp = mp;
        }
        
        /// <summary>
        /// Builds a multi-line text of the name followed by the unit's id and party-related fields,
        /// each on its own line indented by two spaces.
        /// </summary>
        public string DebugLogStr()
        {
            string str = "unitName:" + this.unitName;
            if (this.unitVO != null)
            {
                str = str + "\n  unit_id:" + this.unitVO.id;
                str = str + "\n  battle_index:" + this.unitVO.battle_index;
                str = str + "\n  current_party_index:" + this.unitVO.current_party_index;
                str = str + "\n  in_party:" + this.unitVO.in_party;
                str = str + "\n  in_current_party:" + this.unitVO.in_current_party;
                str = str + "\n  order:" + this.unitVO.order;
                str += "\n";
            }
            return str;
        }
    }
}
