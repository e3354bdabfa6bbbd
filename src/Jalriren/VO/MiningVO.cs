/*
 * Holds one mining point: its id, code, position, and treasure and quest flags.
 */
using UnityEngine;


namespace Jalriren.VO
{
    public class MiningVO
    {
        public int id;
        public int code;
        public Vector2 position;  // 座標
        public bool treasure_box; // 宝箱？
        public bool quest_flg;    // クエストのための宝箱？
    }
}
