/*
 * Quest record for the quest screens: type, status, weekday schedule, requirements, progress and
 * rewards, plus values derived for display. wday_type_label turns wday_type into a one-character
 * weekday through QUEST_WDAY_LABEL; icon_path builds a face icon path from related_job_code;
 * tab_type picks a rarity tab from job_rarity and in_possession_of_related_job; tab_kind picks a
 * category from quest_kind first, then daily_flg, then wday_type; cancellable_when_achieved and
 * achived read quest_type and status. None of the derived members cache anything, so each read
 * recomputes from the current fields.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    /// <summary>
    /// クエストVO
    /// </summary>
    public class QuestVO
    {
        /// <summary>クエスト種別：アイテム収集</summary>
        public const int QUEST_TYPE_ITEM = 1;
        /// <summary>クエスト種別：戦闘</summary>
        public const int QUEST_TYPE_BATTLE = 2;
        /// <summary>クエスト種別：戦闘（誰でも）</summary>
        public const int QUEST_TYPE_BATTLE_ANYONE = 3;
        /// <summary>クエスト種別：エリア開放</summary>
        public const int QUEST_TYPE_AREA_CLEAR = 4;
        /// <summary>クエスト種別：即時完了</summary>
        public const int QUEST_TYPE_INSTANTLY = 5;
        /// <summary>クエスト種別：レイドバトル(ボス討伐)誰でも</summary>
        public const int QUEST_TYPE_RAID_BATTLE_ANYONE = 6;
        /// <summary>クエスト種別：エリア開放(誰でも)</summary>
        public const int QUEST_TYPE_AREA_CLEAR_ANYONE = 7;
        /// <summary>クエスト種別：特定アイテム使用</summary>
        public const int QUEST_TYPE_USE_ITEM = 8;
        /// <summary>クエスト種別：防具生産</summary>
        public const int QUEST_TYPE_PRODUCE_EQUIPMENT = 9;
        /// <summary>クエスト種別：防具アイテム召喚</summary>
        public const int QUEST_TYPE_PRODUCE_UNIT_BY_ITEM = 10;
        /// <summary>クエスト種別：アイテム召喚</summary>
        public const int QUEST_TYPE_ITEM_SUMMOM = 11;
        /// <summary>クエスト種別：金召喚</summary>
        public const int QUEST_TYPE_GOLD_SUMMON = 12;
        /// <summary>クエスト種別：式姫合成</summary>
        public const int QUEST_TYPE_COMPOSE_UNIT = 13;
        /// <summary>クエスト配信日時タイプ：日曜日</summary>
        public const int QUEST_WDAY_TYPE_SUNDAY = 0;
        /// <summary>クエスト配信日時タイプ：月曜日</summary>
        public const int QUEST_WDAY_TYPE_MONDAY = 1;
        /// <summary>クエスト配信日時タイプ：火曜日</summary>
        public const int QUEST_WDAY_TYPE_TUESDAY = 2;
        /// <summary>クエスト配信日時タイプ：水曜日</summary>
        public const int QUEST_WDAY_TYPE_WEDNESDAY = 3;
        /// <summary>クエスト配信日時タイプ：木曜日</summary>
        public const int QUEST_WDAY_TYPE_THURSDAY = 4;
        /// <summary>クエスト配信日時タイプ：金曜日</summary>
        public const int QUEST_WDAY_TYPE_FRIDAY = 5;
        /// <summary>クエスト配信日時タイプ：土曜日</summary>
        public const int QUEST_WDAY_TYPE_SATURDAY = 6;
        /// <summary>NPCコード：ゼピン</summary>
        public const int NPC_CODE_ZEPPIN = 102;
        /// <summary>NPCコード：黒須姫</summary>
        public const int NPC_CODE_QUEST_NORMAL = 101;
        /// <summary>NPCコード：オオイソカリュウ</summary>
        public const int NPC_CODE_RELEASE_LEVEL_CAP_QUEST = 901;
        /// <summary>NPCコード：全部</summary>
        public const int NPC_CODE_ALL = 10;
        /// <summary>クレスト状況：受注不可</summary>
        public const int STATUS_UNODERED = -1;
        /// <summary>クレスト状況：未達成（受注可）</summary>
        public const int STATUS_UNACHIEVE = 1;
        /// <summary>クレスト状況：達成（未報告）</summary>
        public const int STATUS_ACHIEVE = 2;
        /// <summary>クレスト状況：報告済み（報酬受取可）</summary>
        public const int STATUS_COMPLETED = 3;

        /// <summary>配信日時タイプ：各曜日の文字列化</summary>
        public readonly string[] QUEST_WDAY_LABEL = { "日", "月", "火", "水", "木", "金", "土" };
        /// <summary>配信日時タイプ：マイクエストで引き出すためのarray</summary>
        public int[] QUEST_TYPE_DERAY_ARRAY = { QUEST_TYPE_ITEM, QUEST_TYPE_BATTLE, QUEST_TYPE_BATTLE_ANYONE, QUEST_TYPE_INSTANTLY };

        /// <summary>ID</summary>
        public int id;

        /// <summary>本部クエストのコード ※エリアクリアとか討伐クエだとクエスト配信日時タイプには影響しません。</summary>
        public int code;

        /// <summary>NPCのコード</summary>
        public int npc_code;

        /// <summary>NPCのシリフ 契ResponseGetQuest NPCが話すセリフ プレビュー時と受注可能なクエストの場合に格納。played_dateが古い場合も格納する</summary>
        public string npc_serif = string.Empty;

        /// <summary>クエストの種類</summary>
        public int quest_type;

        /// <summary>クエスト状況</summary>
        public int status;

        /// <summary>クレストの表示優先度</summary>
        public int sort_order;

        /// <summary>シナリオクエストかどうか</summary>
        public bool scenario_flg;

        /// <summary>連動クエストかどうか</summary>
        public bool consecutive_flg;

        /// <summary>配信タイプ 0日 1月 2火 3水 4木 5金 6土</summary>
        public int wday_type;

        /// <summary>配信曜一覧の文字列化</summary>
        public string wday_type_label
        {
            get
            {
                // Indexes the array directly: wday_type 0 gives 日 and 6 gives 土, while any value
                // outside 0 to 6, such as -1, throws IndexOutOfRangeException. tab_kind treats a
                // negative wday_type as possible, so read this only for weekday quests.
                return QUEST_WDAY_LABEL[wday_type];
            }
        }

        /// <summary>デイリーフラグ</summary>
        public bool daily_flg;

        /// <summary>クエストを報告することができるのが誰でもかどうか</summary>
        public bool report_anybody;

        /// <summary>クエストの種別 仕様書1048項参照</summary>
        public int quest_kind;

        /// <summary>タイトル</summary>
        public string title;

        /// <summary>サムネイル画像</summary>
        public string thumb_path;

        /// <summary>依頼人名</summary>
        public string giver_name;

        /// <summary>依頼文</summary>
        public string content;

        /// <summary>報告対象</summary>
        public string reporter_info;

        /// <summary>クリア条件</summary>
        public string clear_condition;

        /// <summary>目的地</summary>
        public string destination;

        /// <summary>難易度</summary>
        public int difficulty;

        /// <summary>クリア条件はここから下条件を満たしているか</summary>
        public bool satisfy_job_request;

        /// <summary>受注要件</summary>
        public string require_condition;

        /// <summary>必要ジョブコード</summary>
        public int request_job_code;

        /// <summary>必要ジョブLv</summary>
        public int request_job_level;

        /// <summary>必要アイテム数：アイテム収集の場合のみ?がある</summary>
        public int require_item_num;

        /// <summary>必要アイテムアイコンのパス</summary>
        public string require_item_icon_path;

        /// <summary>必要アイテムレア度</summary>
        public int require_item_rarity;

        /// <summary>必要アイテムが装備かどうか</summary>
        public bool is_require_equipment;

        /// <summary>必要アイテム名</summary>
        public string require_item_name;

        /// <summary>次のクエストの受注までの時間殻（受注してから）</summary>
        public int until_next_accept_sec;

        /// <summary>クリア回数</summary>
        public int clear_count;

        /// <summary>クリア場合(?/x) の ?が入る クエスト種別が クリア済 (status=3)の場合のみ存在する</summary>
        public int progress_count;

        /// <summary>クリア場合(?/?) の ?が入る</summary>
        public int completion_count;

        /// <summary>戦闘討伐ターゲットの名前 スペース区切り</summary>
        public string completion_target_names;

        /// <summary>戦闘対象ターゲットのエンブレム数 スペース区切りで上記の対応する数の内容が入っている</summary>
        public string completion_target_counts;

        /// <summary>報酬パワー</summary>
        public int reward_power;

        /// <summary>報酬アイテム名</summary>
        public string reward_item_name;

        /// <summary>報酬アイテムアイコンのパス</summary>
        public string reward_item_icon_path;

        /// <summary>報酬アイテムのコード</summary>
        public int reward_item_code;

        /// <summary>報酬アイテムの個数</summary>
        public int reward_item_count;

        /// <summary>報酬アイテムの上限数</summary>
        public int reward_item_limit_quantity;

        /// <summary>報酬金額</summary>
        public int reward_money;

        /// <summary>報酬アイテムレア度</summary>
        public int reward_item_rarity;

        /// <summary>報酬アイテムが装備かどうか</summary>
        public bool is_reward_equipment;

        /// <summary>報酬ソウルコード</summary>
        public int reward_soul_code;

        /// <summary>報酬ソウル数</summary>
        public int reward_soul_num;

        /// <summary>報酬経験値</summary>
        public int reward_exp;

        /// <summary>報酬パッシブポイント</summary>
        public int reward_passive_point;

        /// <summary>報酬アイテムの名前　病床アイテムを貸し出しユニットとして報酬にする、その式姫の名前ｗ</summary>
        public string reward_avatar_name;

        /// <summary>報酬アイテムのアイコン表示のパス</summary>
        public string reward_avatar_face_icon_image_path;

        /// <summary>前の敵を倒さなくて次の敵と戦闘できるか</summary>
        public bool is_auto_accept;

        /// <summary>プレイヤーが受注条件のジョブ or 受注条件のレアリティ以上のジョブを所持しているかどうか</summary>
        public bool in_possession_of_related_job;

        /// <summary>ジョブのレアリティを持つ 関事なければ0</summary>
        public int job_rarity;

        /// <summary>ジョブのタイプ　関事なければ0</summary>
        public int job_kind;

        /// <summary>クエスト受注条件のジョブコードを持つ関事なければ0</summary>
        public int related_job_code;

        /// <summary>ジョブiconのアドレスを返す</summary>
        public string icon_path
        {
            get
            {
                // 0 means no related job and gives null, which callers must handle. Otherwise the
                // code is appended without padding: 45 gives face_icon_path + "c_0_45_0001",
                // unlike SceneVO, which passes its number through ZeroPadding(3).
                if (related_job_code != 0)
                    return string.Concat(AssetBundlePaths.face_icon_path, "c_0_", related_job_code, "_0001");

                return null;
            }
        }

        /// <summary>クエストのUIに乗るtype　title画面用</summary>
        public int tab_type
        {
            get
            {
                // Without the related job the quest lands in tab 6, the same tab as an unmatched
                // rarity.
                if (!in_possession_of_related_job)
                    return 6;
                // job_rarity is cast to SHIKIHIME_RARITY.TYPE; each pair or triple of variants
                // shares one tab, from 1 for R up to 5 for LR, and any value not listed falls out
                // of the switch to 6.
                switch ((SHIKIHIME_RARITY.TYPE)job_rarity)
                {
                    case SHIKIHIME_RARITY.TYPE.R:
                    case SHIKIHIME_RARITY.TYPE.R_1:
                        return 1;
                    case SHIKIHIME_RARITY.TYPE.SR:
                    case SHIKIHIME_RARITY.TYPE.SR_1:
                        return 2;
                    case SHIKIHIME_RARITY.TYPE.SSR:
                    case SHIKIHIME_RARITY.TYPE.SSR_1:
                        return 3;
                    case SHIKIHIME_RARITY.TYPE.UR:
                    case SHIKIHIME_RARITY.TYPE.UR_1:
                        return 4;
                    case SHIKIHIME_RARITY.TYPE.LR:
                    case SHIKIHIME_RARITY.TYPE.LR_1:
                    case SHIKIHIME_RARITY.TYPE.LR_2:
                        return 5;
                }
                return 6;
            }
        }

        /// <summary>TYPE</summary>
        public int tab_kind
        {
            get
            {
                // quest_kind wins whenever it is 0 or more, even for daily or weekday quests; only
                // a negative quest_kind lets the checks below decide.
                if (quest_kind >= 0)
                    return quest_kind;
                // A daily quest that also has a weekday still reports DAILY, because this is
                // checked first.
                if (daily_flg)
                    return QUEST_TYPE.DAILY;
                // Any non-negative wday_type, including 0 for Sunday, marks a weekday event quest.
                if (wday_type >=0)
                    return QUEST_TYPE.EVENT_DAY;
                // Reached only when quest_kind is negative, daily_flg is false and wday_type is
                // negative.
                return QUEST_TYPE.NORMAL;
            }
        }

        /// <summary>キャンセル可能</summary>
        public bool cancellable_when_achieved()
        {
            // Only item collection quests (quest_type 1) are cancellable; type 2, battle, returns
            // false.
            switch (quest_type)
            {
                case QUEST_TYPE_ITEM:
                    return true;
                default:
                    break;
            }
            // Every other quest_type, including values with no constant, is not cancellable.
            return false;
        }

        public bool achived
        {
            get
            {
                // True only for status 2; a reported quest (status 3) no longer counts as
                // achieved.
                return status == STATUS_ACHIEVE;
            }
        }
    }
}
