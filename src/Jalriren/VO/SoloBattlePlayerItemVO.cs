/*
 * Item the player can use in a solo battle, built from a LitJson JsonData object. Every field
 * except num is readonly and fixed by the constructor, so only the held count can change
 * afterwards.
 */
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    /// <summary>
    /// SoloBattlePlayerのアイテムVO
    /// </summary>
    public class SoloBattlePlayerItemVO
    {

        /// <summary>アイテムが効果発生する対象</summary>
        public enum ITEM_USE_TYPE
        {
            /// <summary>
            /// The values are not in declaration order: resurrection is 11 and detoxify 13, so
            /// compare against the numbers, not positions.
            /// </summary>
            hp_heal = 1,
            mp_heal = 2,
            detoxify = 13,
            resurrection = 11,
            cure_stink = 16,
            cure_silence = 17,
        }

        /// <summary>アイテムID</summary>
        public readonly int id;

        /// <summary>アイテム名</summary>
        public readonly string name;

        /// <summary>持っているアイテム数</summary>
        public int num;

        /// <summary>アイテムコード</summary>
        public readonly int code;
        /// <summary>増加HP値</summary>
        public readonly int hp;
        /// <summary> 増加MP値</summary>
        public readonly int mp;

        /// <summary>1:hp回復 2:MP回復 99:その他</summary>
        public readonly int item_type;

        /// <summary>アイテムが効果を発動する相手</summary>
        public readonly int target_kind;

        /// <summary>効果</summary>
        public readonly string effect;
        /// <summary> 説明文</summary>
        public readonly string description;

        
        /// <summary>イニシャライズ</summary>
        /// <param name="json">Json.</param>
        public SoloBattlePlayerItemVO(JsonData json)
        {
            // Every key must exist with a matching JSON type, or the explicit cast throws; there
            // are no defaults.
            this.id = (int)json["id"];
            // num is the one field left writable, so callers can update the count after use.
            this.num = (int)json["num"];
            this.code = (int) json["code"];
            this.name = (string) json["name"];
            this.hp = (int)json["hp"];
            this.mp = (int)json["mp"];
            this.item_type = (int)json["item_type"];
            this.target_kind = (int)json["target_kind"];
            this.effect = (string)json["effect"];
            this.description = (string)json["description"];
        }
    }
}
