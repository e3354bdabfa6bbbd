/*
 * Turns a battle Unit's effect list into a snapshot used for presenting one target's effects. Each
 * EffectInfos holds one effect's name, hit or miss, critical flag and HP/MP value lists. Both Copy
 * and the BattleTargetVO constructor build new lists and add the values one by one, so later
 * changes to the source lists do not reach the copy.
 */
using System.Collections.Generic;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.VO
{
    /// <summary>
    /// One effect's outcome on a target; hp_value and mp_value may hold several numbers for one
    /// effect.
    /// </summary>
    public class EffectInfos{

        public string effectName;
        public int hp_type;       // BattleEffectType.DAMAGEｰ等が機能しない為使用
        public int mp_type;       // BattleEffectType.DAMAGEｰ等が機能しない為使用
        public int ability_kind;  // 香定等、一部の特殊技制御で使用
        public bool miss;
        public bool critical;
        public List<int> hp_value = new List<int>();
        public List<int> mp_value = new List<int>();

        /// <summary>
        /// Builds a new instance and copies the lists element by element, so the copy and the
        /// source do not share list objects.
        /// </summary>
        public static EffectInfos Copy(EffectInfos fromInfo){

            EffectInfos effectInfos = new EffectInfos();

            effectInfos.effectName = fromInfo.effectName;
            effectInfos.hp_type = fromInfo.hp_type;
            effectInfos.mp_type = fromInfo.mp_type;
            effectInfos.ability_kind = fromInfo.ability_kind;
            effectInfos.miss = fromInfo.miss;
            effectInfos.critical = fromInfo.critical;

            foreach(int val in fromInfo.hp_value){
                effectInfos.hp_value.Add(val);
            }

            foreach(int val in fromInfo.mp_value){
                effectInfos.mp_value.Add(val);
            }

            return effectInfos;
        }

    }

    public class BattleTargetVO
    {

        public int unit_type;
        public int battle_index;
        public string fromName;
        public string fromPlayerName;
        public bool after_battle_recover;

		///エフェクト個別情報リスト
		public List <EffectInfos> effect_infos = new List<EffectInfos> ();

        /// <summary>
        /// Copies the target's unit type and battle index, then each entry of a_target.effect_infos
        /// in order into a new EffectInfos, mapping effect_name to effectName; the source attacker
        /// and player names and the recover flag are stored as given.
        /// </summary>
        public BattleTargetVO (Unit a_target, string a_fromName, string a_fromPlayerName, bool a_after_battle_recover)
        {

            this.unit_type = a_target.unit_type;
            this.battle_index = a_target.battle_index;


            // The count is read once before the loop, so entries added to the source during the
            // loop are not copied.
            var effectNum = a_target.effect_infos.Count;
            for( int i = 0; i < effectNum; i++ ){

                var effectInfo = a_target.effect_infos[i];

                EffectInfos _effect_infos = new EffectInfos();

                foreach(var hp_val in effectInfo.hp_value){
                    _effect_infos.hp_value.Add(hp_val);
                }

                foreach (var mp_val in effectInfo.mp_value){
                    _effect_infos.mp_value.Add(mp_val);
                }				

                _effect_infos.hp_type = effectInfo.hp_type;
                _effect_infos.mp_type = effectInfo.mp_type;				
                _effect_infos.critical = effectInfo.critical;
                _effect_infos.miss = effectInfo.miss;					
                _effect_infos.effectName = effectInfo.effect_name;
                _effect_infos.ability_kind = effectInfo.ability_kind;

                this.effect_infos.Add( _effect_infos );
            }

            this.fromName = a_fromName;
            this.fromPlayerName = a_fromPlayerName;
            this.after_battle_recover = a_after_battle_recover;
        }

    }
}
