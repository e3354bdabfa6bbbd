/*
 * Turns a battle buff into an icon texture plus a Japanese label, using textures assigned on this
 * component. GetIcon picks the texture from ability_kind, and for kinds 2 and 10 also from attr
 * and the up or down flag. BuildBattleBuffIcon wraps that result in a new instance of the buff
 * icon prefab. Callers that only need the texture can call GetIcon directly and ignore the label.
 */
using UnityEngine;
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.Core.AssetBundle;

namespace Scenes.ExpeditionMenu.Battle
{
    public class BuffIconAsset : MonoBehaviour
    {

        //----------------------------------
        //            Field
        //----------------------------------

        //Prefab
        public GameObject prefabBuffIcon;

        //アイコン
        public Texture2D icon_absorb;
        /// <summary>
        /// Public fields serialize, so they can be assigned in the inspector; an unassigned one
        /// makes GetIcon return null for its case.
        /// </summary>
        public Texture2D icon_barrier;
        public Texture2D icon_berserker;
        public Texture2D icon_counter;
        public Texture2D icon_critical_up;
        public Texture2D icon_curse_atkdown;
        public Texture2D icon_curse_atkup;
        public Texture2D icon_curse_defdown;
        public Texture2D icon_curse_defup;
        public Texture2D icon_debuff;
        public Texture2D icon_fire_atkdown;
        public Texture2D icon_fire_atkup;
        public Texture2D icon_fire_defdown;
        public Texture2D icon_fire_defup;
        public Texture2D icon_knock_atkdown;
        public Texture2D icon_knock_atkup;
        public Texture2D icon_knock_defdown;
        public Texture2D icon_knock_defup;
        public Texture2D icon_offense_down;
        public Texture2D icon_offense_up;
        public Texture2D icon_pierce_atkdown;
        public Texture2D icon_pierce_atkup;
        public Texture2D icon_pierce_defdown;
        public Texture2D icon_pierce_defup;
        public Texture2D icon_poison;
        public Texture2D icon_protect;
        public Texture2D icon_quick_down;
        public Texture2D icon_quick_up;
        public Texture2D icon_rebirth;
        public Texture2D icon_regen;
        public Texture2D icon_regene_mp;
        public Texture2D icon_regene_stop;
        public Texture2D icon_saint_atkdown;
        public Texture2D icon_saint_atkup;
        public Texture2D icon_saint_defdown;
        public Texture2D icon_saint_defup;
        public Texture2D icon_silence;
        public Texture2D icon_slash_atkdown;
        public Texture2D icon_slash_atkup;
        public Texture2D icon_slash_defdown;
        public Texture2D icon_slash_defup;
        public Texture2D icon_stink;
        public Texture2D icon_stun;
        public Texture2D icon_water_atkdown;
        public Texture2D icon_water_atkup;
        public Texture2D icon_water_defdown;
        public Texture2D icon_water_defup;
        /// <summary>
        /// Weaken icons are indexed by level minus one, so element 0 is level 1. GetIcon needs at
        /// least one element here whenever a weaken buff arrives.
        /// </summary>
        public Texture2D[] icons_weaken;

        public Texture2D icon_wind_atkdown;
        public Texture2D icon_wind_atkup;
        public Texture2D icon_wind_defdown;
        public Texture2D icon_wind_defup;

        public Texture2D icon_hp_burst;	//進化で覚えた技 最大HPアップバフ(MAXHPバースト)


        //----------------------------------
        //            Implements
        //----------------------------------
        public BattleBuffIcon BuildBattleBuffIcon(BattleInfo.Buff buff)
        {
            // The prefab needs a BattleBuffIcon component on its root, otherwise GetComponent
            // returns null and the Initialize call below fails.
            var script = GameObject.Instantiate(prefabBuffIcon).GetComponent<BattleBuffIcon>();
            // This path keeps the label as well as the texture, whereas the boss gauge discards
            // it.
            string msg = string.Empty;
            Texture2D texture2d = GetIcon(buff, out msg);
            // The new icon gets the texture, the originating buff and the label; the returned
            // instance has no parent yet.
            script.Initialize(texture2d, buff, msg);
            return script;
        }

        /// <summary>
        /// The out label is always assigned, so callers can pass it uninitialized. When no case
        /// matches, the method returns null and the label stays empty.
        /// </summary>
        public Texture2D GetIcon(BattleInfo.Buff buff, out string info)
        {
            // attr is read only by the inner switches of kinds 2 and 10.
            int attr = buff.attr;
            // buff.buff is read as the direction flag: true selects the up texture and label,
            // false the down one.
            bool isUP = buff.buff;
            // Only the weaken case uses the level, and it may rewrite this local copy.
            int level = buff.level;

            Texture2D tex = null;
            // Cleared up front so every path, including unmatched ones, leaves a defined label.
            info = string.Empty;
            // The outer switch covers kinds 2, 7, 8, 9, 10, 12, 14, 15, 17, 18 and 20 to 29; any
            // other value goes to default.
            switch (buff.ability_kind)
            {
                // Kind 2 maps eight attr values (1, 2, 3, 10, 11, 12, 20, 21) to resistance
                // textures. Any other attr falls through with a null texture and no log entry.
                case 2://defence
                    switch (attr)
                    {
                        // Every attr case has the same shape: attr 1 with the flag set yields
                        // icon_knock_defup, and with it cleared icon_knock_defdown.
                        case 1:	//tupe
                            if (isUP)
                            {
                                tex = icon_knock_defup;
                                info = "打撃耐性アップ";
                            }
                            else
                            {
                                tex = icon_knock_defdown;
                                info = "打撃耐性ダウン";
                            }

                            break;
                        case 2: //sladh
                            if (isUP)
                            {
                                tex = icon_slash_defup;
                                info = "斬撃耐性アップ";
                            }
                            else
                            {
                                tex = icon_slash_defdown;
                                info = "斬撃耐性ダウン";
                            }

                            break;

                        case 3: //pierec
                            if (isUP)
                            {
                                tex = icon_pierce_defup;
                                info = "刺突耐性アップ";
                            }
                            else
                            {
                                tex = icon_pierce_defdown;
                                info = "刺突耐性ダウン";
                            }

                            break;
                        // The attr values are not contiguous (1 to 3, 10 to 12, 20 to 21), so an
                        // attr of 4 or 13 matches nothing.
                        case 10: //fire
                            if (isUP)
                            {
                                tex = icon_fire_defup;
                                info = "火耐性アップ";
                            }
                            else
                            {
                                tex = icon_fire_defdown;
                                info = "火耐性ダウン";
                            }

                            break;
                        case 11: // water
                            if (isUP)
                            {
                                tex = icon_water_defup;
                                info = "水耐性アップ";
                            }
                            else
                            {
                                tex = icon_water_defdown;
                                info = "水耐性ダウン";
                            }

                            break;
                        case 12://wind
                            if (isUP)
                            {
                                tex = icon_wind_defup;
                                info = "風耐性アップ";
                            }
                            else
                            {
                                tex = icon_wind_defdown;
                                info = "風耐性ダウン";
                            }

                            break;
                        case 20://saint
                            if (isUP)
                            {
                                tex = icon_saint_defup;
                                info = "聖耐性アップ";
                            }
                            else
                            {
                                tex = icon_saint_defdown;
                                info = "聖耐性ダウン";
                            }

                            break;

                        case 21://curse
                            if (isUP)
                            {
                                tex = icon_curse_defup;
                                info = "呪耐性アップ";
                            }
                            else
                            {
                                tex = icon_curse_defdown;
                                info = "呪耐性ダウン";
                            }

                            break;

                    }
                    // Ends the outer case whether or not the inner attr switch chose a texture.
                    break;

                // Kinds without a direction, such as this one, use a single texture whatever the
                // up flag says.
                case 7: // Regen
                    tex = icon_regen;
                    info = "再生中";
                    break;

                // Kind 8 is one of only three outer cases that read the up flag; the others are 2
                // and 10.
                case 8: // Quick
                    if (isUP)
                    {
                        tex = icon_quick_up;
                        info = "すばやさアップ";
                    }
                    else
                    {
                        tex = icon_quick_down;
                        info = "すばやさダウン";
                    }

                    break;

                case 9: // Counter
                    tex = icon_counter;
                    info = "カウンター発動";
                    break;

                // Kind 10 uses the same attr values as kind 2 but picks the attack textures, so
                // attr 10 with the flag set gives icon_fire_atkup instead of icon_fire_defup.
                case 10: //Attack
                    // As in kind 2, an attr outside the eight listed values returns null without
                    // logging.
                    switch (attr)
                    {
                        case 1:	//tupe
                            if (isUP)
                            {
                                tex = icon_knock_atkup;
                                info = "打撃アップ";
                            }
                            else
                            {
                                tex = icon_knock_atkdown;
                                info = "打撃ダウン";
                            }

                            break;
                        case 2: //sladh
                            if (isUP)
                            {
                                tex = icon_slash_atkup;
                                info = "斬撃アップ";
                            }
                            else
                            {
                                tex = icon_slash_atkdown;
                                info = "斬撃ダウン";
                            }

                            break;

                        case 3: //pierec
                            if (isUP)
                            {
                                tex = icon_pierce_atkup;
                                info = "刺突アップ";
                            }
                            else
                            {
                                tex = icon_pierce_atkdown;
                                info = "刺突ダウン";
                            }

                            break;
                        case 10: //fire
                            if (isUP)
                            {
                                tex = icon_fire_atkup;
                                info = "火属性アップ";
                            }
                            else
                            {
                                tex = icon_fire_atkdown;
                                info = "火属性ダウン";
                            }

                            break;
                        case 11: // water
                            if (isUP)
                            {
                                tex = icon_water_atkup;
                                info = "水属性アップ";
                            }
                            else
                            {
                                tex = icon_water_atkdown;
                                info = "水属性ダウン";
                            }

                            break;
                        case 12://wind
                            if (isUP)
                            {
                                tex = icon_wind_atkup;
                                info = "風属性アップ";
                            }
                            else
                            {
                                tex = icon_wind_atkdown;
                                info = "風属性ダウン";
                            }

                            break;
                        case 20://saint
                            if (isUP)
                            {
                                tex = icon_saint_atkup;
                                info = "聖属性アップ";
                            }
                            else
                            {
                                tex = icon_saint_atkdown;
                                info = "聖属性ダウン";
                            }

                            break;

                        case 21://curse
                            if (isUP)
                            {
                                tex = icon_curse_atkup;
                                info = "呪属性アップ";
                            }
                            else
                            {
                                tex = icon_curse_atkdown;
                                info = "呪属性ダウン";
                            }

                            break;

                    }
                    break;

                // Each status kind from here on sets both a texture and a label with no further
                // checks.
                case 12: //Posion
                    tex = icon_poison;
                    info = "毒状態";
                    break;

                case 14: // Stun
                    tex = icon_stun;
                    info = "スタン状態";
                    break;
                case 15: // Stink
                    tex = icon_stink;
                    info = "悪臭状態";
                    break;
                case 17: // Berserker
                    tex = icon_berserker;
                    info = "狂戦士発動中";
                    break;

                case 18: // Silence
                    tex = icon_silence;
                    info = "混乱状態";
                    break;

                case 20: // Barrier
                    tex = icon_barrier;
                    info = "護法壁中";
                    break;

                case 21: // Rebirth
                    tex = icon_rebirth;
                    info = "双魂中";
                    break;

                case 22: // RegeneMp
                    tex = icon_regene_mp;
                    info = "黙想中";
                    break;

                case 23: // Debuff
                    tex = icon_debuff;
                    info = "呪縛中";
                    break;

                case 24: // ReegeneStop
                    tex = icon_regene_stop;
                    info = "生断中";
                    break;

                case 25: // Absorb
                    tex = icon_absorb;
                    info = "吸収撃中";
                    break;

                case 26: // Protect
                    tex = icon_protect;
                    info = "抗体中";
                    break;

                // Kinds 28 and 29 come before 27 in the source, but case order in a switch has no
                // effect on which one matches.
                case 28:    //決定打
                    tex = icon_critical_up;
                    info = "大打撃確率アップ";
                    break;
                case 29:    //MAXHPアップバフ
                    tex = icon_hp_burst;
                    info = "最大HPアップ";
                    break;
                // Weaken is the only kind whose texture depends on the buff level.
                case 27: // Weaken
                    // Out-of-range levels fall back to level 1. Level 0 or -2 becomes 1, and level
                    // 5 with three weaken icons also becomes 1, while level 2 reads element 1.
                    if (level <= 0)
                    {
                        //0以下の場合はlevel1のアイコンを適用
                        level = 1;
                    }
                    else if (level > icons_weaken.Length)
                    {
                        //条件を超えている場合もlevel1のアイコンを適用
                        level = 1;
                    }
                    //配列は1.2.3と表示しているがindexは0から
                    tex = icons_weaken[level - 1];
                    // The label shows the level after the fallback, so a level 5 buff against
                    // three icons is labeled with 1.
                    info = "衰退中（" + level + "）";
                    break;
                default:
                    // Only an unknown ability_kind is logged; the method still returns null with
                    // an empty label.
                    Debug.logger.LogError("Error", "not found ability_kind:" + buff.ability_kind);
                    break;
            }

            // tex may be null here, and BuildBattleBuffIcon passes it to the icon unchanged.
            return tex;
        }
    }
}
