/*
 * Describes an NPC placed on the map: its type and code, name, image path, position and facing,
 * message, and the flags and codes for quests, conversations and scenario transitions.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class NpcVO
    {
        /// <summary>
        /// Values for npc_type; they are not contiguous, and 99 covers everything else.
        /// </summary>
        public const int NPC_TYPE_QUEST      = 2;
        public const int NPC_TYPE_GUILD      = 3;
        public const int NPC_TYPE_GROUP_CHAT = 8;
        public const int NPC_TYPE_MARKET     = 9;
        public const int NPC_TYPE_SAVEPOINT  = 10;
        public const int NPC_TYPE_OTHER      = 99;

        /// <summary>
        /// Values of code for particular shop and exchange NPCs, listed out of numeric order.
        /// </summary>
        public const int NPC_CODE_EXCHANGE_ITEM          = 104;
        public const int NPC_CODE_EXCHANGE_SOUL          = 106;
        public const int NPC_CODE_EQUIPMENT_SHOP         = 103;
        public const int NPC_CODE_EXCHANGE_DIVINE_SPIRIT = 107;
        public const int NPC_CODE_MONEY_ITEM_SHOP        = 201;
        public const int NPC_CODE_POWER_ITEM_SHOP        = 202;

        public int id;                           // NPC-ID
        public int code;                         // NPC Code
        public bool add_new;                     // まだ知らないNPCだよ
        public int npc_type;                     // NPCタイプ(クエスト、ギルド、セーブポイント...)
        public string name;                      // NPC名前
        public string swf_path;                  // 画像のパス
        public Vector2 position;                  // 座標
        public int direction;                    // npcの向き 右！ 下！ 左！ 上！
        public string message;                   // メッセージ
        public bool has_quests;                  // クエストが存在する
        public bool talk_npc;                    // 会話が発生する、僕らのeventPanelトークコンポーネントに渡されるメッセージ内容
        public bool any_scenario;                // シナリオしているよ
        public int from_scenario_code;           // 選択肢遷移に使われるシナリオCode
        public int to_scenario_code;             // 選択肢遷移に使われるシナリオCode

        /// <summary>
        /// The constructor sets nothing, so every field starts at its default: position is
        /// Vector2.zero and the strings are null.
        /// </summary>
        public NpcVO()
        {

        }
    }
}
