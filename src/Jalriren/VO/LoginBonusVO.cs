/*
 * Holds a month's login bonus state: the attendance day, the days in the month, the reward list, a
 * message, the received flag, and image names derived from job_code.
 */
using System.Collections.Generic;
using LitJson;

using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    public class LoginBonusVO
    {
        public int kind; // モンスターですか？それとも勇者ですか？
        public int day_count;   // 連続出席何日目か？
        public int days_of_month; // その月は何日までありますか？
        public string bonus_description; // ボーナス詳細
        public List<LoginBonusItemVO> bonus_list; // ボーナス投入リスト
        public int job_code; // 画像用の
        public string message; // ボーナスメッセージ
        public bool is_receive; // ログインボーナス受け取り済み？

        /// <summary>
        /// Builds the character image name, e.g. job_code 7 gives c_0_7_0001; char_chip_path puts
        /// the char chip folder in front of it.
        /// </summary>
        public string image_name
        {
            get
            {
                return "c_0_" + this.job_code + "_0001";
            }
        }

        public string char_chip_path
        {
            get
            {
                return AssetBundlePaths.char_chip_path + this.image_name;
            }
        }
    }
}
