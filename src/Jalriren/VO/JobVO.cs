/*
 * Describes a job: its identity, level, base stats, attack and defense attribute values, and the
 * upper limits for strengthening each of them. FindBy scans the master list in
 * App.core.jobCapMasters for a code, and SetJobMasterCap uses it to overwrite this instance's
 * per-stat caps with the master's, so a job built from player data can take its limits from the
 * master entry. getSoulKindName maps a soul item code to a one-character kind label by comparing
 * it with the soul item codes held in App.core.gameInfoVO.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.UI;

namespace Jalriren.VO
{
    public class JobVO
    {
        /// <summary>
        /// Possible values of kind, one per attack or healing category.
        /// </summary>
        public const int KIND_CUT    = 1; // 斬
        public const int KIND_PIERCE = 2; // 突
        public const int KIND_CRUSH  = 3; // 打
        public const int KIND_SHOOT  = 4; // 射
        public const int KIND_MAGIC  = 5; // 魔
        public const int KIND_HEAL   = 6; // 癒

        public int    id;                                  // ジョブID
        public string name;                                // 名前
        public int    code;                                // ジョブコード
        public int    level;                               // 現在のレベル
        public string description;                         // 説明
        public string peculiar_passive_ability_name;       // 固有パッシブアビリティ名
        public string peculiar_passive_ability_description;// 固有パッシブアビリティ説明
        /// <summary>
        /// Holds one of the KIND_ constants above.
        /// </summary>
        public int kind;
        public int hp;                                     // ヒットポイント
        public int mp;                                     // マジックポイント
        public int strength;                               // 攻撃
        public int dexterity;                              // 技
        public int intellect;                              // 賢
        public int mind;                                   // 精
        public int agility;                                // 速
        // 武器効果
        public int offense_attr1;  // 亜人に有効
        public int offense_attr2;  // 機械に有効
        public int offense_attr3;  // 竜に有効
        public int offense_attr10; // 炎
        public int offense_attr11; // 氷
        public int offense_attr12; // 雷
        public int offense_attr20; // 光
        public int offense_attr21; // 闇
        // 防具効果
        public int defense_attr1;  // 亜人に強い
        public int defense_attr2;  // 機械に強い
        public int defense_attr3;  // 竜に強い
        public int defense_attr10; // 炎に耐性
        public int defense_attr11; // 氷に耐性
        public int defense_attr12; // 雷に耐性
        public int defense_attr20; // 光に耐性
        public int defense_attr21; // 闇に耐性

        // ジョブ強化上限
        public int total_cap;     // 合計加算値
        /// <summary>
        /// Per-stat caps; SetJobMasterCap replaces these with the values from the master entry that
        /// has the same code.
        /// </summary>
        public int hp_cap;
        public int mp_cap;
        public int strength_cap;
        public int dexterity_cap;
        public int intellect_cap;
        public int agility_cap;
        public int mind_cap;
        public int offense_attr1_cap;
        public int offense_attr2_cap;
        public int offense_attr3_cap;
        public int offense_attr10_cap;
        public int offense_attr11_cap;
        public int offense_attr12_cap;
        public int offense_attr20_cap;
        public int offense_attr21_cap;
        public int defense_attr1_cap;
        public int defense_attr2_cap;
        public int defense_attr3_cap;
        public int defense_attr10_cap;
        public int defense_attr11_cap;
        public int defense_attr12_cap;
        public int defense_attr20_cap;
        public int defense_attr21_cap;

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it or iterate it without
        /// a null check.
        /// </summary>
        public List<PassiveStatusVO> passive_master = new List<PassiveStatusVO>(); // パッシブパターン

        /// <summary>
        /// Returns the first entry in App.core.jobCapMasters whose code equals job_code, found by
        /// linear scan, or null when none matches; the result is the list's own object, so changing
        /// it changes the master entry seen by every caller.
        /// </summary>
        public static JobVO FindBy(int job_code)
        {
            foreach (JobVO jobVO in App.core.jobCapMasters)
            {
                if (jobVO.code == job_code)
                    return jobVO;
            }
            return null;
        }

        public void SetJobMasterCap()
        {
            // Needs code to be set first; when no master entry has that code, every cap keeps its
            // current value.
            JobVO jobMasterVO = JobVO.FindBy(this.code);
            if (jobMasterVO != null)
            {
                // Copies 23 caps one by one: hp_cap through mind_cap, then the eight offense caps
                // and the eight defense caps.
                this.hp_cap = jobMasterVO.hp_cap;
                this.mp_cap = jobMasterVO.mp_cap;
                this.strength_cap = jobMasterVO.strength_cap;
                this.dexterity_cap = jobMasterVO.dexterity_cap;
                this.intellect_cap = jobMasterVO.intellect_cap;
                this.agility_cap = jobMasterVO.agility_cap;
                this.mind_cap = jobMasterVO.mind_cap;
                this.offense_attr1_cap = jobMasterVO.offense_attr1_cap;
                this.offense_attr2_cap = jobMasterVO.offense_attr2_cap;
                this.offense_attr3_cap = jobMasterVO.offense_attr3_cap;
                this.offense_attr10_cap = jobMasterVO.offense_attr10_cap;
                this.offense_attr11_cap = jobMasterVO.offense_attr11_cap;
                this.offense_attr12_cap = jobMasterVO.offense_attr12_cap;
                this.offense_attr20_cap = jobMasterVO.offense_attr20_cap;
                this.offense_attr21_cap = jobMasterVO.offense_attr21_cap;
                this.defense_attr1_cap = jobMasterVO.defense_attr1_cap;
                this.defense_attr2_cap = jobMasterVO.defense_attr2_cap;
                this.defense_attr3_cap = jobMasterVO.defense_attr3_cap;
                this.defense_attr10_cap = jobMasterVO.defense_attr10_cap;
                this.defense_attr11_cap = jobMasterVO.defense_attr11_cap;
                this.defense_attr12_cap = jobMasterVO.defense_attr12_cap;
                this.defense_attr20_cap = jobMasterVO.defense_attr20_cap;
                this.defense_attr21_cap = jobMasterVO.defense_attr21_cap;
            }
        }

        public int CalcAttributeDelta(UnitVO currentUnit, JobVO currentJob, string a_attr)
        {
            return 0;
        }

        /// <summary>
        /// Returns a one-character kind label for soulCode by testing it against six soul item
        /// codes from App.core.gameInfoVO; no match gives an empty string. The checks do not stop
        /// at a match, so if two configured codes were equal the later check's label would win,
        /// e.g. sword and heal sharing a code gives the heal label.
        /// </summary>
        public static string getSoulKindName(int soulCode)
        {
            string soulKindName = string.Empty;
            if (soulCode == App.core.gameInfoVO.sword_soul_item_code) soulKindName = "刀";
            if (soulCode == App.core.gameInfoVO.spear_soul_item_code) soulKindName = "槍";
            if (soulCode == App.core.gameInfoVO.axe_soul_item_code) soulKindName = "斧";
            if (soulCode == App.core.gameInfoVO.bow_soul_item_code) soulKindName = "弓";
            if (soulCode == App.core.gameInfoVO.magic_soul_item_code) soulKindName = "術";
            if (soulCode == App.core.gameInfoVO.heal_soul_item_code) soulKindName = "癒";
            return soulKindName;
        }
    }
}
