/*
 * Holds new-arrival notification state: travel, mail and friend-request news, the notice time, and
 * update flags for quests, the catalog, events and rankings along with their terms.
 */
using System;
using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// NewArrival(新着通知)を保存するValueObject
    /// </summary>
    public class NewArrivalVO
    {
        public bool is_travel;                    // 移動履歴新着
        public int mail_count;                    // メール新着数
        public int friend_offerd_count;            // フレンド申請新着数（申請された）
        /// <summary>
        /// A DateTime field left unset holds DateTime.MinValue.
        /// </summary>
        public DateTime new_notice_time;          // 新着通知時刻

        public bool is_quest;                     // クエスト情報更新
        public bool is_enemy_catalog;             // カタログ情報更新
        public bool is_event_quest;               // イベントクエスト情報更新(後方互換性用)
        public bool is_event_quest_open;          // イベントクエスト情報更新(開放状態変更)
        public string event_quest_term;           // 開放中のイベントクエストの期間
        public bool is_ranking_event_open;        // ランキングイベント更新(開放状態変更)
        public string ranking_event_term;         // 開放中のランキングイベントの期間
    }
}
