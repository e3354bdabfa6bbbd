/*
 * Holds one battle effect's name, asset path and type (single or area).
 */
namespace Jalriren.VO
{
    public class BattleEffectVO
    {
        public const int EFFECT_TYPE_SINGLE	= 1;
        public const int EFFECT_TYPE_AREA = 2;

        public string name;
        public string path;
        public int type;

        /// <summary>
        /// Overwrites this instance's three fields in place; a null argument throws.
        /// </summary>
        public void Copy(BattleEffectVO a_battleEffectVO)
        {
            this.name = a_battleEffectVO.name;
            this.path = a_battleEffectVO.path;
            this.type = a_battleEffectVO.type;
        }
    }
}
