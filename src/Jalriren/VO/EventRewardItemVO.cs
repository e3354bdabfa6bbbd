/*
 * Describes one event reward: its kind as a REWARD_TYPE_ code, name, count, job code, and an
 * equipment or item record, plus a face texture. face_icon_path builds an asset path from the job
 * code.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class EventRewardItemVO
    {
        /// <summary>
        /// These codes match ExchangeItemMasterVO's only up to 7; here 8 is a katagami card and
        /// soul is 9, while there soul is 8, so the two sets cannot be used interchangeably.
        /// </summary>
        public const int REWARD_TYPE_WEAPON      = 1;  // 武器
        public const int REWARD_TYPE_SHIELD      = 2;  // 盾
        public const int REWARD_TYPE_ARMOR       = 3;  // 防具
        public const int REWARD_TYPE_ARM         = 4;  // 腕部
        public const int REWARD_TYPE_LOWER_PART  = 5;  // 下半身
        public const int REWARD_TYPE_ACCESSORY   = 6;  // アクセサリ
        public const int REWARD_TYPE_ITEM        = 7;  // アイテム
        public const int REWARD_TYPE_KATAGAMI    = 8;  // 式神カード
        public const int REWARD_TYPE_SOUL        = 9;  // ソウルコア
        public const int REWARD_TYPE_POWER       = 10; // 力の欠片
        public const int REWARD_TYPE_MON         = 11; // mon
    
        public int reward_item_type;
        public string name;
        public int reward_job_code;
        public int reward_count;
        public EquipmentVO equipmentVO;
        public ItemVO itemVO;
        public Texture2D face_icon;
    
        /// <summary>
        /// Null when reward_job_code is 0; otherwise the face icon folder plus "c_0_", the code and
        /// "_0001", so code 12 gives the folder followed by "c_0_12_0001".
        /// </summary>
        public string face_icon_path
        {
            get
            {
                return this.reward_job_code == 0 ? null : Jalriren.Core.AssetBundle.AssetBundlePaths.face_icon_path + "c_0_" + this.reward_job_code + "_0001";
            }
        }
    }
}
