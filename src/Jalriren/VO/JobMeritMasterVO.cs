/*
 * Holds one cap per stat: HP, MP, five base stats, and eight offense and eight defense attribute
 * slots. The attribute suffixes 1, 2, 3, 10, 11, 12, 20 and 21 are the same set that the UnitVO
 * total_offense_attr and total_defense_attr fields use.
 */
namespace Jalriren.VO
{
    public class JobMeritMasterVO
    {
        public int hp_cap;
        public int mp_cap;
        public int strength_cap;
        public int dexterity_cap;
        public int intellect_cap;
        public int mind_cap;
        public int agility_cap;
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
    }
}
