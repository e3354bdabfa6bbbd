/*
 * Passive skill record that exposes its level and code through getters and offers two static
 * orderings with the (x, y) to int shape that List.Sort accepts, so lists can be sorted by code or
 * by level.
 */
using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// パッシブタイプスキルVO
    /// </summary>
    public class PassiveStatusVO : IPassiveAndActiveVO
    {
        /// <summary>空のユニットタイプ</summary>
        public const int UNIT_TYPE_NONE = -1;

        /// <summary>プレイヤーのユニットタイプ</summary>
        public const int UNIT_TYPE_PLAYER = 1;

        /// <summary>式姫のユニットタイプ</summary>
        public const int UNIT_TYPE_SHIKIHIME = 2;

        /// <summary>レベル等の登録に使用するIDフィールド</summary>
        public int id;
        /// <summary>パッシブコード</summary>
        public int code;
        /// <summary>パッシブスキル名</summary>
        public string name;
        /// <summary>レベル</summary>
        public int level = -1;
        /// <summary>ユニットタイプ</summary>
        public int unit_type = UNIT_TYPE_NONE;
        /// <summary>パッシブスキルの説明分</summary>
        public string description;

        /// <summary>
        /// レベルの取得
        /// </summary>
        public int GetLevel()
        {
            // Returns the raw field, so a record whose level was never set yields -1.
            return level;
        }

        /// <summary>
        /// コードの取得
        /// </summary>
        public int GetCode()
        {
            return code;
        }

        /// <summary>
        /// コードの昇順で比較 
        /// </summary>
        public static int CodeAscending( PassiveStatusVO x, PassiveStatusVO y)
        {
            // Positive when x has the larger code: codes 5 and 3 give 2, placing x after y.
            return x.code - y.code;
        }
        /// <summary>
        /// レベルの昇順で比較 
        /// </summary>
        public static int LevelAsceding( PassiveStatusVO x, PassiveStatusVO y)
        {
            // Equal levels fall back to code order, so ties still sort the same way each time.
            if( x.level == y.level ) {
                return x.code - y.code;
            }
            return x.level - y.level;
        }

    }
}
