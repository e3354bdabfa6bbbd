/*
 * Places one enemy unit at a row and column, along with its description, required items and drop
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO
{
    public class EnemyPopVO
    {
        public int id;					    //出現情報ユニークID
        public int code;					//出現情報コード
        /// <summary>
        /// enemyUnitVO, require_item and require_upper_item have no initializer and stay null until
        /// assigned.
        /// </summary>
        public EnemyUnitVO enemyUnitVO;
        public string description;			//説明文データ
        public int row;                     //配置する立ち位置の行番号
        public int column;                  //配置する立ち位置の列番号
        public bool require_item_flg;       //出現に道具を必要とする場合はtrue
        public ItemVO require_item;         //出現に道具を必要とする場合は道具データを設定する
        public ItemVO require_upper_item;   //出現に道具を必要とする場合は上級道具データを設定する
        public List<ItemVO> drop_items = new List<ItemVO>();    //とれる道具リスト
        public bool matching_enable;
        public bool is_quest_target;
        public bool is_event;
    }
}
