using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// SoloBattlePointのVO
    /// </summary>
    public class SoloBattlePointVO
    {
        /// <summary>種別：なし</summary>
        public const int KIND_NONE = 0;

        /// <summary>種別：入口</summary>
        public const int KIND_ENTER = 1;

        /// <summary>種別：出口</summary>
        public const int KIND_EXIT = 2;

        /// <summary>種別：敵</summary>
        public const int KIND_ENEMY = 3;

        /// <summary>種別：宝箱</summary>
        public const int KIND_TREASURE = 4;

        /// <summary>種別：採掘ポイント</summary>
        public const int KIND_MINING = 5;

        /// <summary>種別：釣りポイント</summary>
        public const int KIND_FISHING = 6;

        /// <summary>
        /// The field map's names of the same kinds (SoloBattleField numbers them 0 normal, 1 start,
        /// 2 goal, 3 battle, 4 to 6 reward points): the boss waits at the goal and a decision point
        /// is a plain point, passable once cleared.
        /// </summary>
        public const int POINT_TYPE_DECISION = KIND_NONE;
        public const int POINT_TYPE_START = KIND_ENTER;
        public const int POINT_TYPE_MONSTER_BOSS = KIND_EXIT;
        public const int POINT_TYPE_MONSTER_NORMAL = KIND_ENEMY;
        public const int POINT_TYPE_TREASURE = KIND_TREASURE;
        public const int POINT_TYPE_SOUL = KIND_MINING;
        public const int POINT_TYPE_BOX = KIND_FISHING;

        /// <summary>種別ラベル</summary>
        private static string[] KIND_LABEL = new string[]{
            "無",
            "入",
            "出",
            "敵",
            "宝",
            "掘",
            "釣"
        };

        /// <summary>ポイントコード</summary>
        public int code;

        /// <summary>フィールドマスターのコード</summary>
        public int field_code;

        /// <summary>ポイントが存在するマップパートマスターのコード</summary>
        public int field_map_part_code;

        /// <summary>ポイントが存在するマップオブジェクトマスターのコード</summary>
        public int field_map_object_code;

        /// <summary>レイヤーインデックス（ポイントの出現位置を計算して取得する値）</summary>
        public int layer_index;

        /// <summary>行インデックス（ポイントの出現位置を計算して取得する値）</summary>
        public int row_index;

        /// <summary>列インデックス（ポイントの出現位置を計算して取得する値）</summary>
        public int column_index;

        /// <summary>種別</summary>
        public int kind;

        /// <summary>選択・到達済みか否か</summary>
        public bool cleared;

        /// <summary>到達可能か否か</summary>
        public bool reachable;

        /// <summary>対象ポイントIDの配列</summary>
        public List<int> relations;

        /// <summary>関連するポイントインデックス</summary>
        public int relation_index;

        /// <summary>関連するポイントインデックス</summary>
        public List<int> relation_indexes;

        /// <summary>ポイント内容</summary>
        public Content content;

        /// <summary>関連付けられているマップパートのゲームオブジェクト</summary>
        public GameObject mapPartGO;

        /// <summary>関連付けられているマップオブジェクトのゲームオブジェクト</summary>
        public GameObject mapObjectGO;

        /// <summary>配置位置</summary>
        public int[] indexes
        {
            // A new array is built on each read, so writing into it does not move the point.
            get { return new int[] { row_index, column_index }; }
        }

        /// <summary>種別ラベル</summary>
        /// <returns>The label.</returns>
        public string kindLabel()
        {
            // kind indexes KIND_LABEL directly, so only kinds 0 to 6 (KIND_NONE to KIND_FISHING)
            // are valid. A new kind needs a label added in the same position.
            return KIND_LABEL[kind];
        }

    }
}
