/*
 * Tracks one cooking job: status from the COOKING_STATUS_ values, seconds remaining, the dish
 * item, and ranking data.
 */
namespace Jalriren.VO
{
    /// <summary>料理情報クラス</summary>
    public class CookingVO
    {
        /// <summary>
        /// Status values run from 1 to 3, so a new CookingVO, whose status defaults to 0, matches
        /// none of them.
        /// </summary>
        public const int COOKING_STATUS_COOKING = 1;
        public const int COOKING_STATUS_FINISHED = 2;
        public const int COOKING_STATUS_RECIEVED = 3;

        /// <summary>料理ID</summary>
        public int id;
        //=========================================================================
        /// <summary>
        /// ステータス:作りかけ、調理完了、受取済
        /// COOKING_STATUS_ 定数を参照
        /// </summary>
        //=========================================================================
        public int status;

        /// <summary>料理完了までの残り時間(秒)</summary>
        public int cooking_remain_sec;

        /// <summary>アイテム情報(料理アイテム)</summary>
        public ItemVO itemVO;

        /// <summary>一位獲得ポイント</summary>
        public int point;

        /// <summary>調理ランキング表示</summary>
        public bool ranking;
    }
}
