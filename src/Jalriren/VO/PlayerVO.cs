/*
 * Player state record: identity and chat channel names, ap and max_ap, money and currencies, rank
 * and experience, limits, tutorial steps, clan membership and scenario progress. Several members
 * derive answers from these fields: is_tutorial compares client_tutorial_step with
 * TutorialManager.END_STEP, IsEnableRaid and IsEnableEnchant compare current_scenario_code with
 * fixed thresholds, and legion_member combines two clan fields. carrier ignores the instance and
 * reads the important items and game info held by App.core, so it gives the same answer for every
 * PlayerVO.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Jalriren.Core;

namespace Jalriren.VO
{
    /// <summary>
    /// プレイヤー情報VO
    /// </summary>
    public class PlayerVO
    {
        /// <summary>
        /// Values for the status field; they are 1, 2 and 4 rather than consecutive numbers.
        /// </summary>
        public const int STATUS_PROLOGUE = 1;
        public const int STATUS_HOME = 2;
        public const int STATUS_FIELD = 4;

        /// <summary>エディタ(PC)</summary>
        public const int OS_TYPE_EDITOR = 0;
        /// <summary>IOS</summary>
        public const int OS_TYPE_IOS = 1;
        /// <summary>ANDROID</summary>
        public const int OS_TYPE_ANDROID = 2;
        /// <summary>クラン無し</summary>
        public const int LEGION_STATUS_NONE = 0;
        /// <summary>クラン参加申請中</summary>
        public const int LEGION_STATUS_APPLICATION = 1;
        /// <summary>クラン参加済</summary>
        public const int LEGION_STATUS_MEMBER = 2;

        /// <summary>
        /// Threshold for IsEnableRaid: scenario code 6 is locked, 7 and above are unlocked.
        /// </summary>
        private const int SCENARIO_CODE_BEGINNER_END = 7;

        /// <summary>
        /// Threshold for IsEnableEnchant: 115 is locked, 116 and above are unlocked.
        /// </summary>
        private const int SCENARIO_CODE_SAIJOKYU_BOSS_APPEAR = 116;

        /// <summary>
        /// Results returned by the carrier property.
        /// </summary>
        public const int CARRIER_STATUS_NONE = 0;
        public const int CARRIER_STATUS_ONE = 1;
        public const int CARRIER_STATUS_TWO = 2;
        /// <summary>
        /// Nicknames of the carrier statuses, by how many parties they allow: one, two, three.
        /// </summary>
        public static class Carrier { public const int DOCOMO = CARRIER_STATUS_NONE, AU = CARRIER_STATUS_ONE, SOFTBANK = CARRIER_STATUS_TWO; }

        /// <summary>プレイヤーID</summary>
        public int id;

        /// <summary>プレイヤーのチャンネル名</summary>
        public string player_ch;
        /// <summary>戦闘メッセージ受信チャンネル名</summary>
        public string player_battle_ch;
        /// <summary>自分宛のプライベート会話用チャンネル名</summary>
        public string player_private_chat_ch;
        /// <summary>自分かどうかの判定</summary>
        public bool is_self;
        /// <summary>名前</summary>
        public string name;
        /// <summary>式姫召喚に使用するコード</summary>
        public string invite_code;
        /// <summary>ゲームで使用するID</summary>
        public int display_id;
        /// <summary>自領地にいるか否か</summary>
        public bool at_home;
        /// <summary>城下町にいるか否か</summary>
        public bool at_town;
        /// <summary>パネル表示パス</summary>
        public string chip_path;
        /// <summary>貸し出し式姫のユニットID</summary>
        public int unit_id;

        public bool mail_unread;

        public int ap;

        public int max_ap;

        /// <summary>AP回復までの秒数（残り）</summary>
        public int ap_next_recover_sec;

        public int friend_gacha_point;

        /// <summary>最終ログイン日時</summary>
        public string last_login;

        /// <summary>最終ログイン日時</summary>
        public DateTime last_accessed_at;

        /// <summary>ジョブレベル総計</summary>
        public int job_level_total;

        /// <summary>金</summary>
        public int money;

        /// <summary>課金通貨（ゴールド）</summary>
        public int point;

        /// <summary>課金通貨（カレンシー）</summary>
        public List<CurrencyVO> currencyVOs = new List<CurrencyVO>();

        /// <summary>課金通貨（イベントポイント）</summary>
        public int current_event_point;

        /// <summary>ランク</summary>
        public int rank;

        /// <summary>ランク経験値</summary>
        public int rank_exp;

        /// <summary>現在ランクの経験値</summary>
        public int current_rank_exp;

        /// <summary>次ランクアップに必要な経験値</summary>
        public int next_rank_up_exp;

        /// <summary>フレンド最大数</summary>
        public int friend_max_num;

        /// <summary>最大ユニット数</summary>
        public int unit_max_num;

        /// <summary>スキップチケット枚数</summary>
        public int skip_ticket_num;

        /// <summary>パッシブポイント</summary>
        public int passive_point;

        /// <summary>進行中のクエスト数　域拡張等を見るのに使用</summary>
        public int current_quest_count;

        /// <summary>プレイヤーのステータス　形成の一部としてチャットで使用する</summary>
        public int status;

        /// <summary>EmotionVOを持ちます</summary>
        public EmotionVO emotionVO = new EmotionVO();

        /// <summary>未読メールフラグ</summary>
        public bool has_unread_mail;

        /// <summary>group_chatに所属しているか</summary>
        public Dictionary<string, string> joined_group_chat_info = new Dictionary<string, string>();

        /// <summary>開放済みエリアのコード</summary>
        public List<string> open_area_codes = new List<string>();

        /// <summary>クランに所属しているか</summary>
        public bool in_legion;

        /// <summary>クランに加入しているかどうか</summary>
        public int legion_status;

        /// <summary>クランリーダーであるか?</summary>
        public bool legion_leader;

        /// <summary>法廷所属しているか</summary>
        public bool trading;

        /// <summary>進行中のシナリオコード</summary>
        public int current_scenario_code;

        /// <summary>現在プレイしているシナリオ名</summary>
        public string current_scenario_title;

        public bool battling;
        /// <summary>戦闘中のバトルID</summary>
        public int battle_id;

        /// <summary>メインチュートリアルのステップ</summary>
        int _tutorial_step;
        /// <summary>
        /// Plain wrapper over _tutorial_step with no range check; any int is stored as given.
        /// </summary>
        public int tutorial_step
        {
            get
            {
                return _tutorial_step;
            }
            set
            {
                _tutorial_step = value;
            }
        }

        /// <summary>クライアントチュートリアルのステップ</summary>
        int _client_tutorial_step;
        /// <summary>
        /// Plain wrapper over _client_tutorial_step; this step, not tutorial_step, drives
        /// is_tutorial.
        /// </summary>
        public int client_tutorial_step
        {
            get
            {
                return _client_tutorial_step;
            }
            set
            {
                _client_tutorial_step = value;
            }
        }

        /// <summary>チュートリアル中か</summary>
        public bool is_tutorial
        {
            // True while the client step is below TutorialManager.END_STEP; reaching or passing it
            // ends the tutorial, and tutorial_step plays no part.
            get{ return client_tutorial_step >= TutorialManager.END_STEP ? false : true; }
        }

        /// <summary>ソロバトルチュートリアルか</summary>
        public bool soloBattleTutorialComplete;

        public bool legion_member()
        {
            // Both fields must agree: in_legion true with legion_status LEGION_STATUS_APPLICATION
            // (1) still returns false.
            return in_legion && legion_status == LEGION_STATUS_MEMBER;
        }

        /// <summary>
        /// 基本RAID開放判定
        /// </summary>
        /// <returns><c>true</c>, if raid was enabled, <c>false</c> otherwise.</returns>
        public bool IsEnableRaid()
        {

            return current_scenario_code >= SCENARIO_CODE_BEGINNER_END;

        }

        /// <summary>
        /// 強化・鍛冶解放チェック
        /// </summary>
        /// <returns><c>true</c>, if enable enchant was ised, <c>false</c> otherwise.</returns>
        public bool IsEnableEnchant()
        {
            return current_scenario_code >= SCENARIO_CODE_SAIJOKYU_BOSS_APPEAR;
        }

        /// <summary>
        /// キャリア所持判定
        /// </summary>
        /// <value>The carrier.</value>
        public int carrier
        {
            get
            {
                // Reads global App.core state rather than this instance's fields, so App.core, its
                // important items and its game info must be loaded first.
                List<ItemVO> importanItems = App.core.importantItemVOs;
                GameInfoVO info = App.core.gameInfoVO;

                // FirstOrDefault yields null when no held item has the configured code.
                ItemVO carrierOne = importanItems.FirstOrDefault(item => item.code == info.carrier_one_code);
                ItemVO carrierTwo = importanItems.FirstOrDefault(item => item.code == info.carrier_two_code);

                // Checked before the first code, so a player holding both items reports
                // CARRIER_STATUS_TWO.
                if (carrierTwo != null) { return CARRIER_STATUS_TWO; }
                if (carrierOne != null) { return CARRIER_STATUS_ONE; }

                // Neither item held gives CARRIER_STATUS_NONE (0).
                return CARRIER_STATUS_NONE;
            }
        }


    }
}
