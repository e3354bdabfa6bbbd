/*
 * Wraps one appraisal outcome that can be either an item or a piece of equipment, exposing code,
 * name and icon path from whichever is set. When both are set, the item wins; when neither is set,
 * the getters return -1 or an empty string.
 */
namespace Jalriren.VO
{
    public class AppraisementResultItemVO
    {
        /// <summary>
        /// Checks itemVO first, so if both references are set the equipment's code is hidden;
        /// returns -1 when neither is set.
        /// </summary>
        public int code
        {
            get
            {
                int ret = -1;
                if (this.itemVO != null)
                {
                    ret = this.itemVO.code;
                }
                else if (this.equipmentVO != null)
                {
                    ret = this.equipmentVO.code;
                }
                return ret;
            }
        }
        /// <summary>
        /// Same precedence as code; returns string.Empty rather than null when neither VO is
        /// present.
        /// </summary>
        public string name
        {
            get
            {
                string ret = string.Empty;
                if (this.itemVO != null)
                {
                    ret = this.itemVO.name;
                }
                else if (this.equipmentVO != null)
                {
                    ret = this.equipmentVO.name;
                }
                return ret;
            }
        }
        public string icon_path
        {
            get
            {
                string ret = string.Empty;
                if (this.itemVO != null)
                {
                    ret = this.itemVO.icon_path;
                }
                else if (this.equipmentVO != null)
                {
                    ret = this.equipmentVO.icon_path;
                }
                return ret;
            }
        }

        /// <summary>
        /// Items are never enchanted. Equipment of type 1, 2 or 6 is enchanted; types 3, 5 and any
        /// other value are not, and so is a result with neither VO set.
        /// </summary>
        public bool enchanted
        {
            get
            {
                if (this.itemVO != null)
                {
                    return false;
                }
                else if (this.equipmentVO != null)
                {
                    switch (this.equipmentVO.type)
                    {
                        case 1:  //武具
                        case 2:  //装飾品
                        case 6:  //特殊装備
                            return true;
                        case 3:  //書物
                        case 5:  //アバター
                        default:
                            return false;
                    }
                }
                return false;
            }
        }
        public ItemVO itemVO;
        public EquipmentVO equipmentVO;
        public double expectation;
        public int lower_enchant_range;
        public int max_enchant_range;
    }
}
