/*
 * Plain data record for one passive tree node: its page, pattern and position, start and obtained
 * flags, a parent link by code with the parent's obtained flag, and the passive's kind, unit type,
 * name and text.
 */
namespace Jalriren.VO
{
    public class PassiveTreeVO
    {
        public static int PASSIVE_KIND_ABILITY = 1;
        public static int PASSIVE_KIND_STATUS = 2;
        public static int PASSIVE_KIND_PROFESSION = 3;

        public int code;
        public int page;
        public int pattern;
        public int position;
        public bool start;
        public bool obtained;
        public int parent_code;
        public int passive_unit_type;
        public int passive_kind;
        public string passive_name;
        public string passive_description;
        public bool parent_obtained;

        public PassiveTreeVO()
        {
        }
    }
}
