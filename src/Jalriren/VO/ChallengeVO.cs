/*
 * Describes one challenge: its kind, weekday and status codes, progress toward a required count,
 * rewards, a countdown and reset counters. Kind constants run from 1 to 4, weekday constants from
 * 0 for Sunday to 6 for Saturday, and status constants from 1 to 3. That weekday numbering matches
 * System.DayOfWeek, where Sunday is 0. Reward fields documented as ">0 only" carry a value only
 * when that reward is present.
 */
namespace Jalriren.VO
{
    /// <summary>
    /// KIND_LIST and KIND_NAME_LIST are parallel arrays, so the label for kind k sits at index k-1;
    /// for example, KIND_BOSS (2) maps to index 1, "守護者(ボス)". They are readonly instance fields, so
    /// every ChallengeVO carries its own copies.
    /// </summary>
    public class ChallengeVO
    {
        /// <summary>チャレンジ条件を示す定数：あやかし(雑魚)討伐数</summary>
        public const int KIND_ZAKO = 1;
        /// <summary>チャレンジ条件を示す定数：守護者(ボス)討伐数</summary>
        public const int KIND_BOSS = 2;
        /// <summary>チャレンジ条件を示す定数：あやかし(強敵)討伐数</summary>
        public const int KIND_NAMED = 3;
        /// <summary>チャレンジ条件を示す定数：助っ人の獲得数</summary>
        public const int KIND_MATCHING = 4;

        /// <summary>チャレンジ日を示す定数：日曜日</summary>
        public const int WDAY_SUNDAY = 0;
        /// <summary>チャレンジ日を示す定数：月曜日</summary>
        public const int WDAY_MONDAY = 1;
        /// <summary>チャレンジ日を示す定数：火曜日</summary>
        public const int WDAY_TUESDAY = 2;
        /// <summary>チャレンジ日を示す定数：水曜日</summary>
        public const int WDAY_WEDNESDAY = 3;
        /// <summary>チャレンジ日を示す定数：木曜日</summary>
        public const int WDAY_THURSDAY = 4;
        /// <summary>チャレンジ日を示す定数：金曜日</summary>
        public const int WDAY_FRIDAY = 5;
        /// <summary>チャレンジ日を示す定数：土曜日</summary>
        public const int WDAY_SATURDAY = 6;

        /// <summary>チャレンジステータスを示す定数：未達成</summary>
        public const int STATUS_UNACHIEVED = 1;
        /// <summary>チャレンジステータスを示す定数：達成（未報酬受取）</summary>
        public const int STATUS_ACHIEVED = 2;
        /// <summary>チャレンジステータスを示す定数：達成（報酬受取済）</summary>
        public const int STATUS_COMPLETED = 3;

        /// <summary>チャレンジ種別リスト</summary>
        public readonly int[] KIND_LIST = { KIND_ZAKO, KIND_BOSS, KIND_NAMED, KIND_MATCHING };
        /// <summary>チャレンジ種別表示リスト</summary>
        public readonly string[] KIND_NAME_LIST = { "あやかし(雑魚)", "守護者(ボス)", "あやかし(強敵)", "助っ人" };


        /// <summary>ID</summary>
        public int id;
        /// <summary>コード</summary>
        public int code;
        /// <summary>チャレンジタイトル</summary>
        public string title;
        /// <summary>チャレンジ説明文</summary>
        public string description;
        /// <summary>チャレンジ種別</summary>
        public int kind;
        /// <summary>リフレッシュまでの残秒数</summary>
        public int seconds_till_refresh;
        /// <summary>チャレンジ曜日</summary>
        public int wday_type;
        /// <summary>毎日チャレンジフラグ</summary>
        public bool daily_flg;
        /// <summary>ステータス</summary>
        public int status;
        /// <summary>現在の達成数</summary>
        public int current_count;
        /// <summary>必要数</summary>
        public int require_count;
        /// <summary>対象敵キャラ名</summary>
        public string enemy_unit_name;
        /// <summary>対象敵キャラ大サムネイルURL</summary>
        public string enemy_unit_thumb_large_path;
        /// <summary>報酬：お金</summary>
        public int reward_money;
        /// <summary>報酬：魂コード(>0の場合のみ)</summary>
        public int reward_soul_code;
        /// <summary>報酬：魂数(>0の場合のみ)</summary>
        public int reward_soul_num;
        /// <summary>報酬：経験値EXP(>0の場合のみ)</summary>
        public int reward_exp;
        /// <summary>報酬：カレンシー</summary>
        public CurrencyVO reward_currency = null;
        /// <summary>報酬：アイテム名(>0の場合のみ)</summary>
        public string reward_item_name;
        /// <summary>報酬：アイテムのアイコンパス(>0の場合のみ)</summary>
        public string reward_item_icon_path;
        /// <summary>報酬：アイテム数(>0の場合のみ)</summary>
        public int reward_item_count;
        /// <summary>遷移先時</summary>
        public int h;
        /// <summary>遷移先分</summary>
        public int m;
        /// <summary>遷移先秒</summary>
        public int s;

        /// <summary>
        /// Together with reset_count and reset_count_limit, this holds the reset state as received;
        /// nothing in this class compares the count with the limit.
        /// </summary>
        public bool reset_available;
        public int reset_count;
        public int reset_count_limit;
    }
}
