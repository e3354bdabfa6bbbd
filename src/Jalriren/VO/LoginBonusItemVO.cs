/*
 * Describes one day's login bonus reward: its type from the REWARD_TYPE_ constants, its item code
 * and count, an equipment or item object depending on the type, and a face icon path derived from
 * the job code.
 */
using LitJson;
using UnityEngine;

using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;

namespace Jalriren.VO
{
    public class LoginBonusItemVO
    {
        /// <summary>
        /// Values of reward_type.
        /// </summary>
        public const int REWARD_TYPE_WEAPON     = 1;
        public const int REWARD_TYPE_SHIELD     = 2;
        public const int REWARD_TYPE_ARMOR      = 3;
        public const int REWARD_TYPE_ARM        = 4;
        public const int REWARD_TYPE_LOWER_PART = 5;
        public const int REWARD_TYPE_ACCESSORY  = 6;
        public const int REWARD_TYPE_ITEM       = 7;
        public const int REWARD_TYPE_KATAGAMI   = 8;
        public const int REWARD_TYPE_SOUL       = 9;
        public const int REWARD_TYPE_POWER      = 10;
        public const int REWARD_TYPE_MON        = 11;

        public int day_count;           // 何日分目か
        public int reward_item_code;    // 報酬にあたるアイテムのコード
        public int reward_type;         // 何ボーナスか
        public string name;             // 報酬装備アイテムの名前
        public int reward_job_code;     // 職業証の職業コード
        public int reward_count;        // 魂証と招集証の個数
        public EquipmentVO equipmentVO; // 装備の場合これが入る
        public ItemVO itemVO;           // アイテムの場合これが入る
        public Texture2D face_icon;     // 招集証で使われるやつ

        /// <summary>
        /// Returns null when reward_job_code is 0; otherwise appends "c_0_", the job code and
        /// "_0001" to the face icon folder path, so job code 12 gives that folder followed by
        /// c_0_12_0001.
        /// </summary>
        public string face_icon_path
        {
            get
            {
                if (this.reward_job_code != 0)
                {
                    return AssetBundlePaths.face_icon_path + "c_0_" + this.reward_job_code + "_0001";
                }
                return null;
            }
        }
    }
}
