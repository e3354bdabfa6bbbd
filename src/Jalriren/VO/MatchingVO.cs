/*
 * Models a matching room for a multiplayer or rescue battle: its status, owner, participants,
 * reservation settings, remaining time and chat. The status, player lists and flags are UniRx
 * reactive values that views can subscribe to. InitReactiveProperty derives ready and inBattle
 * from status and creates the chat collection, so it must run after status is assigned and before
 * those members are read. Setting left_sec records when it was set, so callers can account for the
 * time passed since. Display helpers turn the reservation scale and the matching flag into labels
 * and colors.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;

using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.VO
{
    public class MatchingVO
    {
        /// <summary>
        /// Failure reasons, with none as the default value 0.
        /// </summary>
        public enum ErrorReason : int
        {
            none,
            member_full,
            battle_started,
            no_room,
            owner_timeout,
            kicked,
            passworded,
        }

        // マッチング状態
        public const int STATUS_MATCHING = 1;
        public const int STATUS_READY = 2;
        public const int STATUS_IN_BATTLE = 3;
        public const int STATUS_AFTER_BATTLE = 4;
        public const int STATUS_QUITED = 5;
        public const int STATUS_KICKED = 6;
        public const int STATUS_AFTER_EXPIRED = 10;
        /// <summary>
        /// Other names of the statuses: waiting for members, playing, ended.
        /// </summary>
        public enum Status { WAITING = STATUS_MATCHING, PLAYNG = STATUS_IN_BATTLE, END = STATUS_AFTER_BATTLE }

        // 予約エントリー状態
        public const int RESERVE_STATUS_RESERVING = 1; // 予約待ち
        public const int RESERVE_STATUS_READY = 2; // 参加待機
        public const int RESERVE_STATUS_JOINED = 3; // 参加済み
        public const int RESERVE_STATUS_NO_RES = 4; // 予約なし

        public const int LAMP_ABLE_TO_JOIN = 1; // 参加できます
        public const int LAMP_MIN_REQUIRE = 2; // 最小参加条件
        public const int LAMP_JOINED = 3; // 参加済み
        public const int LAMP_READY_TO_ARRIVE = 4; // 出撃準備中

        // ドロップタイプ
        public const int DROP_TYPE_OWNER = 0; // 勇者固有ドロップ
        public const int DROP_TYPE_MEMBER = 1; // メンバー固有ドロップ
        public const int DROP_TYPE_BOTH = 2; // 両方

        /// <summary>
        /// Maps each reserve_player_scale value to its display label; reservePlayerScaleLabel
        /// indexes this map directly.
        /// </summary>
        public readonly Dictionary<string, string> RESERVE_SCALE_LABELS = new Dictionary<string, string>
        {
            {"small", "少ない"},
            {"middle", "普通"},
            {"large", "多い"}
        };

        /// <summary>
        /// Colors as 0xRRGGBB integers for the same three scale keys: white, yellow and red.
        /// </summary>
        public readonly Dictionary<string, Int32> RESERVE_SCALE_COLORS = new Dictionary<string, Int32>
        {
            {"small", 0xFFFFFF},
            {"middle", 0xFFFF00},
            {"large", 0xFF0000}
        };

        /// <summary>
        /// Stays null until InitReactiveProperty runs.
        /// </summary>
        public ReactiveCollection<string> chat_messages { get; private set; } // テキストチャット内容

        public int id;
        /// <summary>
        /// Source for ready and inBattle; it must be assigned before InitReactiveProperty is
        /// called.
        /// </summary>
        public ReactiveProperty<int> status;      // 状態
        public int area_code;                     // クエストコード(救援クエストのみ存在)
        private int _left_sec;                        // ルーム終了までの残り秒数
        /// <summary>
        /// Setting this also stores Utils.GetTimer() in _leftSecUpdatedAt, so readers can tell how
        /// long ago the remaining seconds were set.
        /// </summary>
        public int left_sec
        {
            get { return _left_sec; }
            set {
                _left_sec = value;
                _leftSecUpdatedAt = Jalriren.Util.Utils.GetTimer();
            }
        }
        private int _leftSecUpdatedAt;
        /// <summary>
        /// Timer value from the most recent left_sec assignment; it is 0 if left_sec was never set.
        /// </summary>
        public int leftSecUpdatedAt
        {
            get
            {
                return _leftSecUpdatedAt;
            }
        }

        private EnemyPopVO _enemyPopVO;
        public EnemyPopVO enemyPopVO
        {
            get
            {
                return _enemyPopVO;
            }
            set {
                _enemyPopVO = value;
            }
        }

        /// <summary>
        /// Replaces enemyPopVO with a new object built from json. enemy_pop_code is read without a
        /// check; is_quest_target, is_event, row and column are copied only when present and
        /// otherwise keep the EnemyPopVO defaults.
        /// </summary>
        public void setEnemyPopVO(JsonData json)
        {
            _enemyPopVO = new EnemyPopVO();
            _enemyPopVO.code = (int)json["enemy_pop_code"];
            if (json.Keys.Contains("is_quest_target"))
                _enemyPopVO.is_quest_target = (bool)json["is_quest_target"];
            if (json.Keys.Contains("is_event"))
                _enemyPopVO.is_event = (bool)json["is_event"];
            if (json.Keys.Contains("row"))
                _enemyPopVO.row = (int)json["row"];
            if (json.Keys.Contains("column"))
                _enemyPopVO.column = (int)json["column"];
        }

        public EnemyUnitVO enemyUnitVO;           // 救援クエストの敵ユニット情報
        public CurrencyVO rewardCurrencyVO;       // 通貨報酬
        public int owner_id;                      // 主催者
        public string owner_name;                 // 主催者の名前
        public int owner_rank;                    // 主催者のランク
        public List<UnitVO> ownerUnitLists;        // 主催者のユニットリスト(編成中・編成済み参加可能なユニットだけ)
        public int required_ap;                   // 必要AP
        public bool reserve_entry_flg;            // 予約定員制限フラグ
        public int matching_player_max;            // 最大参加可能人数
        public int matching_player_min;            // 参加最小人数
        public int have_require_item_num;          // 予約通常ボス成立証保有数
        public int have_require_upper_item_num;    // 救援予約通常ボス成立証保有数
        public bool matching_exist;                // マッチングフラグ
        public string reserve_player_scale;        // 予約エントリー状態
        public int other_recruit_num;              // 他カテゴリの募集人数
        public bool is_rank_bonus;                 // ランク差報酬ボーナスフラグ
        public ReactiveCollection<PlayerVO> players;// 参加プレイヤーのリスト        
        public ReactiveCollection<RaidPlayerVO> raidPlayers; // 参加レイド用ユニットリスト
        public ReactiveProperty<bool> isJoinRoomSceneLoaded; // 参加したルームSceneを読み込んでいるかどうか
        public string password;

        public int member_count; // 現在の参加プレイヤー人数

        /** ルーム参加者数文字列 */
        public string joiningMember
        {
            get
            {
                // For 3 members in a 5-player room this gives "3/5".
                return (member_count).ToString() + "/" + matching_player_max.ToString();
            }
        }

        public ReactiveProperty<bool> ready { get; set; }            // 準備完了フラグ
        public ReactiveProperty<bool> inBattle { get; set; }         // バトル開始フラグ
        public ReactiveProperty<bool> reserveJoined { get; set; }    // バトル開始フラグ

        // 初期化処理（リアクティプ率えっこ化など用）
        public void InitReactiveProperty()
        {
            // Each derived property follows later status changes; e.g. setting status to
            // STATUS_READY makes ready true and inBattle false.
            this.ready = status.Select(n => n == STATUS_READY).ToReactiveProperty();
            this.inBattle = status.Select(n => n == STATUS_IN_BATTLE).ToReactiveProperty();
            this.reserveJoined = status.Select(n => n == STATUS_IN_BATTLE).ToReactiveProperty();

            chat_messages = new ReactiveCollection<string>();
            this.isJoinRoomSceneLoaded = new ReactiveProperty<bool>();
        }

        public string reservePlayerScaleLabel
        {
            // The dictionary lookup throws an exception unless reserve_player_scale is small,
            // middle or large.
            get { return RESERVE_SCALE_LABELS[reserve_player_scale]; }
        }

        public Int32 reservePlayerScaleColor
        {
            get { return RESERVE_SCALE_COLORS[reserve_player_scale]; }
        }

        public string matchingExitLabel()
        {
            // Returns the label for none when matching_exist is false, otherwise the label for
            // present.
            return (matching_exist == false) ? "無" : "有";
        }

        public Int32 matchingExitColor
        {
            // White when matching_exist is false, otherwise the gold-yellow 0xF1CA00.
            get { return (matching_exist == false) ? 0xFFFFFF : 0xF1CA00; }
        }

        /** 参加可能（残り参戦時間と最大参加人数）判定 */
        public bool joinEnable
        {
            get
            {
                // True only while time remains and a seat is free: left_sec 30 with 4 of 5 members
                // gives true, while left_sec 0 or 5 of 5 members gives false. left_sec is the
                // value as last set and is not reduced by elapsed time.
                return (0 < this.left_sec) && (this.member_count < this.matching_player_max);
            }
        }
    }
}
