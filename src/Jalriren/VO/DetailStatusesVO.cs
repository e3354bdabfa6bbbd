/*
 * Collects a unit's or an equipment item's stats into one flat object made of parallel groups of
 * int fields: base values, bonus values, merit values, resistance values and per-job bonus caps.
 * The static builders create a fresh instance and copy values from a UnitVO or an EquipmentVO. The
 * unit builder then calls SetCapDetailStatusesVOFromJobCode, which fills the cap fields from the
 * shared job cap master collection. The per-stat accessors take a display type and return a value
 * from the base, bonus or merit group, so a caller can switch between the three groups by passing
 * one integer.
 */
namespace Jalriren.VO
{
    using Core;

    /// <summary>
    /// Every field starts at 0, so any group a builder does not fill reads as 0 rather than
    /// failing. The equipment builder, for one, leaves the bonus, merit and cap fields at 0.
    /// </summary>
    public class DetailStatusesVO
    {
        /// <summary>
        /// Base group, returned for display type 0 and for most other types. The unit builder fills
        /// it from max_hp, max_mp and the unit's total_* stats.
        /// </summary>
        public int hp = 0;
        public int mp = 0;
        public int strength = 0;
        public int intellect = 0;
        public int agility = 0;
        public int dexterity = 0;
        public int mind = 0;

        /// <summary>
        /// Offense values for attribute numbers 1, 2, 3, 10, 11, 12, 20 and 21. The same eight
        /// numbers recur in the offense, defense, resistance, bonus, merit and cap groups, so
        /// adding an attribute means adding a field to each group and a line to each builder that
        /// copies that group.
        /// </summary>
        public int offense_attr1 = 0;
        public int offense_attr2 = 0;
        public int offense_attr3 = 0;
        public int offense_attr10 = 0;
        public int offense_attr11 = 0;
        public int offense_attr12 = 0;
        public int offense_attr20 = 0;
        public int offense_attr21 = 0;

        /// <summary>
        /// Defense counterparts, copied from total_defense_* on a unit or from defense_* on
        /// equipment.
        /// </summary>
        public int defense_attr1 = 0;
        public int defense_attr2 = 0;
        public int defense_attr3 = 0;
        public int defense_attr10 = 0;
        public int defense_attr11 = 0;
        public int defense_attr12 = 0;
        public int defense_attr20 = 0;
        public int defense_attr21 = 0;

        /// <summary>
        /// Resistance has no bonus, merit or cap group and no display accessor. Only the equipment
        /// builder sets it, so it stays 0 on a VO built from a unit.
        /// </summary>
        public int resistance_attr1 = 0;
        public int resistance_attr2 = 0;
        public int resistance_attr3 = 0;
        public int resistance_attr10 = 0;
        public int resistance_attr11 = 0;
        public int resistance_attr12 = 0;
        public int resistance_attr20 = 0;
        public int resistance_attr21 = 0;

        /// <summary>
        /// Bonus group, returned for display type 1. The unit builder fills it from the unit's
        /// unprefixed fields (hp, mp, strength and so on), not from the max or total values used
        /// for the base group.
        /// </summary>
        public int bonus_hp = 0;
        public int bonus_mp = 0;
        public int bonus_strength = 0;
        public int bonus_intellect = 0;
        public int bonus_agility = 0;
        public int bonus_dexterity = 0;
        public int bonus_mind = 0;

        public int bonus_offense_attr1 = 0;
        public int bonus_offense_attr2 = 0;
        public int bonus_offense_attr3 = 0;
        public int bonus_offense_attr10 = 0;
        public int bonus_offense_attr11 = 0;
        public int bonus_offense_attr12 = 0;
        public int bonus_offense_attr20 = 0;
        public int bonus_offense_attr21 = 0;

        /// <summary>
        /// Read by the defense accessors when the display type is 1.
        /// </summary>
        public int bonus_defense_attr1 = 0;
        public int bonus_defense_attr2 = 0;
        public int bonus_defense_attr3 = 0;
        public int bonus_defense_attr10 = 0;
        public int bonus_defense_attr11 = 0;
        public int bonus_defense_attr12 = 0;
        public int bonus_defense_attr20 = 0;
        public int bonus_defense_attr21 = 0;

        /// <summary>
        /// Merit group, returned for display type 2 and copied one to one from the unit's merit_*
        /// fields of the same names.
        /// </summary>
        public int merit_hp = 0;
        public int merit_mp = 0;
        public int merit_strength = 0;
        public int merit_intellect = 0;
        public int merit_agility = 0;
        public int merit_dexterity = 0;
        public int merit_mind = 0;

        public int merit_offense_attr1 = 0;
        public int merit_offense_attr2 = 0;
        public int merit_offense_attr3 = 0;
        public int merit_offense_attr10 = 0;
        public int merit_offense_attr11 = 0;
        public int merit_offense_attr12 = 0;
        public int merit_offense_attr20 = 0;
        public int merit_offense_attr21 = 0;

        public int merit_defense_attr1 = 0;
        public int merit_defense_attr2 = 0;
        public int merit_defense_attr3 = 0;
        public int merit_defense_attr10 = 0;
        public int merit_defense_attr11 = 0;
        public int merit_defense_attr12 = 0;
        public int merit_defense_attr20 = 0;
        public int merit_defense_attr21 = 0;

        /// <summary>
        /// Cap group, set only by SetCapDetailStatusesVOFromJobCode from the matching job entry.
        /// bonus_cap_total has no single-stat counterpart and comes from total_cap. No accessor
        /// reads these fields, so callers read them directly.
        /// </summary>
        public int bonus_cap_total = 0;
        public int bonus_cap_hp = 0;
        public int bonus_cap_mp = 0;
        public int bonus_cap_strength = 0;
        public int bonus_cap_intellect = 0;
        public int bonus_cap_agility = 0;
        public int bonus_cap_dexterity = 0;
        public int bonus_cap_mind = 0;

        /// <summary>
        /// Offense caps, taken from the job entry's offense_attr*_cap fields.
        /// </summary>
        public int bonus_cap_offense_attr1 = 0;
        public int bonus_cap_offense_attr2 = 0;
        public int bonus_cap_offense_attr3 = 0;
        public int bonus_cap_offense_attr10 = 0;
        public int bonus_cap_offense_attr11 = 0;
        public int bonus_cap_offense_attr12 = 0;
        public int bonus_cap_offense_attr20 = 0;
        public int bonus_cap_offense_attr21 = 0;

        /// <summary>
        /// Defense caps. There is no resistance cap.
        /// </summary>
        public int bonus_cap_defense_attr1 = 0;
        public int bonus_cap_defense_attr2 = 0;
        public int bonus_cap_defense_attr3 = 0;
        public int bonus_cap_defense_attr10 = 0;
        public int bonus_cap_defense_attr11 = 0;
        public int bonus_cap_defense_attr12 = 0;
        public int bonus_cap_defense_attr20 = 0;
        public int bonus_cap_defense_attr21 = 0;

        //--------------------------------------------------------------------
        // Display Value
        //--------------------------------------------------------------------

        public int Hp(int displayType)
        {
            // The display type selects the group: 0 for base, 1 for bonus and 2 for merit. For
            // example, with hp 500, bonus_hp 40 and merit_hp 10, Hp(1) returns 40 and Hp(2)
            // returns 10.
            switch (displayType)
            {
                case 0:
                    return hp;
                case 1:
                    return bonus_hp;
                case 2:
                    return merit_hp;
            }
            // Any other display type, such as -1 or 3, falls back to the base value instead of
            // throwing.
            return hp;
        }

        /// <summary>
        /// Mp through Mind follow the same 0/1/2 selection and fallback as Hp, each over its own
        /// three fields.
        /// </summary>
        public int Mp(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return mp;
                case 1:
                    return bonus_mp;
                case 2:
                    return merit_mp;
            }
            return mp;
        }

        public int Strength(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return strength;
                case 1:
                    return bonus_strength;
                case 2:
                    return merit_strength;
            }
            return strength;
        }

        public int Intellect(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return intellect;
                case 1:
                    return bonus_intellect;
                case 2:
                    return merit_intellect;
            }
            return intellect;
        }

        public int Agility(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return agility;
                case 1:
                    return bonus_agility;
                case 2:
                    return merit_agility;
            }
            return agility;
        }

        public int Dexterity(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return dexterity;
                case 1:
                    return bonus_dexterity;
                case 2:
                    return merit_dexterity;
            }
            return dexterity;
        }

        public int Mind(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return mind;
                case 1:
                    return bonus_mind;
                case 2:
                    return merit_mind;
            }
            return mind;
        }

        /// <summary>
        /// The offense accessors apply the same 0/1/2 selection to the matching offense_attr*,
        /// bonus_offense_attr* and merit_offense_attr* fields.
        /// </summary>
        public int OffenseAttr1(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr1;
                case 1:
                    return bonus_offense_attr1;
                case 2:
                    return merit_offense_attr1;
            }
            return offense_attr1;
        }

        public int OffenseAttr2(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr2;
                case 1:
                    return bonus_offense_attr2;
                case 2:
                    return merit_offense_attr2;
            }
            return offense_attr2;
        }

        public int OffenseAttr3(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr3;
                case 1:
                    return bonus_offense_attr3;
                case 2:
                    return merit_offense_attr3;
            }
            return offense_attr1;
        }

        public int OffenseAttr10(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr10;
                case 1:
                    return bonus_offense_attr10;
                case 2:
                    return merit_offense_attr10;
            }
            return offense_attr10;
        }

        public int OffenseAttr11(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr11;
                case 1:
                    return bonus_offense_attr11;
                case 2:
                    return merit_offense_attr11;
            }
            return offense_attr11;
        }

        public int OffenseAttr12(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr12;
                case 1:
                    return bonus_offense_attr12;
                case 2:
                    return merit_offense_attr12;
            }
            return offense_attr12;
        }

        public int OffenseAttr20(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr20;
                case 1:
                    return bonus_offense_attr20;
                case 2:
                    return merit_offense_attr20;
            }
            return offense_attr20;
        }

        public int OffenseAttr21(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return offense_attr21;
                case 1:
                    return bonus_offense_attr21;
                case 2:
                    return merit_offense_attr21;
            }
            return offense_attr21;
        }

        /// <summary>
        /// The defense accessors cover the same eight attribute numbers as the offense accessors,
        /// reading the defense_attr* groups.
        /// </summary>
        public int DefenseAttr1(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr1;
                case 1:
                    return bonus_defense_attr1;
                case 2:
                    return merit_defense_attr1;
            }
            return defense_attr1;
        }

        public int DefenseAttr2(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr2;
                case 1:
                    return bonus_defense_attr2;
                case 2:
                    return merit_defense_attr2;
            }
            return defense_attr2;
        }

        public int DefenseAttr3(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr3;
                case 1:
                    return bonus_defense_attr3;
                case 2:
                    return merit_defense_attr3;
            }
            return defense_attr1;
        }

        public int DefenseAttr10(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr10;
                case 1:
                    return bonus_defense_attr10;
                case 2:
                    return merit_defense_attr10;
            }
            return defense_attr10;
        }

        public int DefenseAttr11(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr11;
                case 1:
                    return bonus_defense_attr11;
                case 2:
                    return merit_defense_attr11;
            }
            return defense_attr11;
        }

        public int DefenseAttr12(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr12;
                case 1:
                    return bonus_defense_attr12;
                case 2:
                    return merit_defense_attr12;
            }
            return defense_attr12;
        }

        public int DefenseAttr20(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr20;
                case 1:
                    return bonus_defense_attr20;
                case 2:
                    return merit_defense_attr20;
            }
            return defense_attr20;
        }

        public int DefenseAttr21(int displayType)
        {
            switch (displayType)
            {
                case 0:
                    return defense_attr21;
                case 1:
                    return bonus_defense_attr21;
                case 2:
                    return merit_defense_attr21;
            }
            return defense_attr21;
        }

        static public DetailStatusesVO BuildDetailStatusesVOFromUnitVO(UnitVO unitVO)
        {
            // The ints are copied into a new instance, so later changes to unitVO do not show up
            // in the result. A null unitVO throws NullReferenceException at the first read.
            DetailStatusesVO vo = new DetailStatusesVO();

            // The base group takes the maximum HP/MP and the total_* stats. For example, a unit
            // with max_hp 1200 and hp 300 yields hp 1200 here and bonus_hp 300 below.
            vo.hp = unitVO.max_hp;
            vo.mp = unitVO.max_mp;
            vo.strength = unitVO.total_strength;
            vo.intellect = unitVO.total_intellect;
            vo.agility = unitVO.total_agility;
            vo.dexterity = unitVO.total_dexterity;
            vo.mind = unitVO.total_mind;

            vo.offense_attr1 = unitVO.total_offense_attr1;
            vo.offense_attr2 = unitVO.total_offense_attr2;
            vo.offense_attr3 = unitVO.total_offense_attr3;
            vo.offense_attr10 = unitVO.total_offense_attr10;
            vo.offense_attr11 = unitVO.total_offense_attr11;
            vo.offense_attr12 = unitVO.total_offense_attr12;
            vo.offense_attr20 = unitVO.total_offense_attr20;
            vo.offense_attr21 = unitVO.total_offense_attr21;

            vo.defense_attr1 = unitVO.total_defense_attr1;
            vo.defense_attr2 = unitVO.total_defense_attr2;
            vo.defense_attr3 = unitVO.total_defense_attr3;
            vo.defense_attr10 = unitVO.total_defense_attr10;
            vo.defense_attr11 = unitVO.total_defense_attr11;
            vo.defense_attr12 = unitVO.total_defense_attr12;
            vo.defense_attr20 = unitVO.total_defense_attr20;
            vo.defense_attr21 = unitVO.total_defense_attr21;

            // The bonus group takes the unit's unprefixed stat fields.
            vo.bonus_hp = unitVO.hp;
            vo.bonus_mp = unitVO.mp;
            vo.bonus_strength = unitVO.strength;
            vo.bonus_intellect = unitVO.intellect;
            vo.bonus_agility = unitVO.agility;
            vo.bonus_dexterity = unitVO.dexterity;
            vo.bonus_mind = unitVO.mind;

            vo.bonus_offense_attr1 = unitVO.offense_attr1;
            vo.bonus_offense_attr2 = unitVO.offense_attr2;
            vo.bonus_offense_attr3 = unitVO.offense_attr3;
            vo.bonus_offense_attr10 = unitVO.offense_attr10;
            vo.bonus_offense_attr11 = unitVO.offense_attr11;
            vo.bonus_offense_attr12 = unitVO.offense_attr12;
            vo.bonus_offense_attr20 = unitVO.offense_attr20;
            vo.bonus_offense_attr21 = unitVO.offense_attr21;

            vo.bonus_defense_attr1 = unitVO.defense_attr1;
            vo.bonus_defense_attr2 = unitVO.defense_attr2;
            vo.bonus_defense_attr3 = unitVO.defense_attr3;
            vo.bonus_defense_attr10 = unitVO.defense_attr10;
            vo.bonus_defense_attr11 = unitVO.defense_attr11;
            vo.bonus_defense_attr12 = unitVO.defense_attr12;
            vo.bonus_defense_attr20 = unitVO.defense_attr20;
            vo.bonus_defense_attr21 = unitVO.defense_attr21;

            // The merit group copies the unit's merit_* fields one for one.
            vo.merit_hp = unitVO.merit_hp;
            vo.merit_mp = unitVO.merit_mp;
            vo.merit_strength = unitVO.merit_strength;
            vo.merit_intellect = unitVO.merit_intellect;
            vo.merit_agility = unitVO.merit_agility;
            vo.merit_dexterity = unitVO.merit_dexterity;
            vo.merit_mind = unitVO.merit_mind;

            vo.merit_offense_attr1 = unitVO.merit_offense_attr1;
            vo.merit_offense_attr2 = unitVO.merit_offense_attr2;
            vo.merit_offense_attr3 = unitVO.merit_offense_attr3;
            vo.merit_offense_attr10 = unitVO.merit_offense_attr10;
            vo.merit_offense_attr11 = unitVO.merit_offense_attr11;
            vo.merit_offense_attr12 = unitVO.merit_offense_attr12;
            vo.merit_offense_attr20 = unitVO.merit_offense_attr20;
            vo.merit_offense_attr21 = unitVO.merit_offense_attr21;

            vo.merit_defense_attr1 = unitVO.merit_defense_attr1;
            vo.merit_defense_attr2 = unitVO.merit_defense_attr2;
            vo.merit_defense_attr3 = unitVO.merit_defense_attr3;
            vo.merit_defense_attr10 = unitVO.merit_defense_attr10;
            vo.merit_defense_attr11 = unitVO.merit_defense_attr11;
            vo.merit_defense_attr12 = unitVO.merit_defense_attr12;
            vo.merit_defense_attr20 = unitVO.merit_defense_attr20;
            vo.merit_defense_attr21 = unitVO.merit_defense_attr21;

            // Caps are set last, from the unit's job_code. If no job entry matches, every
            // bonus_cap_* field stays 0.
            SetCapDetailStatusesVOFromJobCode(vo, unitVO.job_code);

            return vo;
        }

        static public DetailStatusesVO BuildDetailStatusesVOFromEquipmentVO(EquipmentVO equipmentVO)
        {
            // Equipment fills only the base and resistance groups. Bonus, merit and cap fields
            // stay 0, so any accessor called with display type 1 or 2 on this VO returns 0.
            DetailStatusesVO vo = new DetailStatusesVO();

            vo.hp = equipmentVO.hp;
            vo.mp = equipmentVO.mp;
            vo.strength = equipmentVO.strength;
            vo.intellect = equipmentVO.intellect;
            vo.agility = equipmentVO.agility;
            vo.dexterity = equipmentVO.dexterity;
            vo.mind = equipmentVO.mind;

            vo.offense_attr1 = equipmentVO.offense_attr1;
            vo.offense_attr2 = equipmentVO.offense_attr2;
            vo.offense_attr3 = equipmentVO.offense_attr3;
            vo.offense_attr10 = equipmentVO.offense_attr10;
            vo.offense_attr11 = equipmentVO.offense_attr11;
            vo.offense_attr12 = equipmentVO.offense_attr12;
            vo.offense_attr20 = equipmentVO.offense_attr20;
            vo.offense_attr21 = equipmentVO.offense_attr21;

            vo.defense_attr1 = equipmentVO.defense_attr1;
            vo.defense_attr2 = equipmentVO.defense_attr2;
            vo.defense_attr3 = equipmentVO.defense_attr3;
            vo.defense_attr10 = equipmentVO.defense_attr10;
            vo.defense_attr11 = equipmentVO.defense_attr11;
            vo.defense_attr12 = equipmentVO.defense_attr12;
            vo.defense_attr20 = equipmentVO.defense_attr20;
            vo.defense_attr21 = equipmentVO.defense_attr21;

            // Resistance is copied only here, not in the unit builder.
            vo.resistance_attr1 = equipmentVO.resistance_attr1;
            vo.resistance_attr2 = equipmentVO.resistance_attr2;
            vo.resistance_attr3 = equipmentVO.resistance_attr3;
            vo.resistance_attr10 = equipmentVO.resistance_attr10;
            vo.resistance_attr11 = equipmentVO.resistance_attr11;
            vo.resistance_attr12 = equipmentVO.resistance_attr12;
            vo.resistance_attr20 = equipmentVO.resistance_attr20;
            vo.resistance_attr21 = equipmentVO.resistance_attr21;

            return vo;
        }

        public static void SetCapDetailStatusesVOFromJobCode(DetailStatusesVO vo, int job_code)
        {
            // Finds the job cap entry whose code equals job_code in the shared
            // App.core.jobCapMasters collection. The method is public, so it can also refresh caps
            // on a VO built elsewhere.
            JobVO capMaster = App.core.jobCapMasters.Find(a => a.code == job_code);
            // With no matching job, the method returns without touching any cap field. A fresh VO
            // keeps caps of 0, and a reused VO keeps its previous caps.
            if (capMaster == null)
            {
                return;
            }
            // Each cap copies the job entry's *_cap field for the same stat, and total_cap goes to
            // bonus_cap_total.
            vo.bonus_cap_total = capMaster.total_cap;
            vo.bonus_cap_hp = capMaster.hp_cap;
            vo.bonus_cap_mp = capMaster.mp_cap;
            vo.bonus_cap_strength = capMaster.strength_cap;
            vo.bonus_cap_intellect = capMaster.intellect_cap;
            vo.bonus_cap_agility = capMaster.agility_cap;
            vo.bonus_cap_dexterity = capMaster.dexterity_cap;
            vo.bonus_cap_mind = capMaster.mind_cap;

            vo.bonus_cap_offense_attr1 = capMaster.offense_attr1_cap;
            vo.bonus_cap_offense_attr2 = capMaster.offense_attr2_cap;
            vo.bonus_cap_offense_attr3 = capMaster.offense_attr3_cap;
            vo.bonus_cap_offense_attr10 = capMaster.offense_attr10_cap;
            vo.bonus_cap_offense_attr11 = capMaster.offense_attr11_cap;
            vo.bonus_cap_offense_attr12 = capMaster.offense_attr12_cap;
            vo.bonus_cap_offense_attr20 = capMaster.offense_attr20_cap;
            vo.bonus_cap_offense_attr21 = capMaster.offense_attr21_cap;

            vo.bonus_cap_defense_attr1 = capMaster.defense_attr1_cap;
            vo.bonus_cap_defense_attr2 = capMaster.defense_attr2_cap;
            vo.bonus_cap_defense_attr3 = capMaster.defense_attr3_cap;
            vo.bonus_cap_defense_attr10 = capMaster.defense_attr10_cap;
            vo.bonus_cap_defense_attr11 = capMaster.defense_attr11_cap;
            vo.bonus_cap_defense_attr12 = capMaster.defense_attr12_cap;
            vo.bonus_cap_defense_attr20 = capMaster.defense_attr20_cap;
            vo.bonus_cap_defense_attr21 = capMaster.defense_attr21_cap;
        }

    }
}
