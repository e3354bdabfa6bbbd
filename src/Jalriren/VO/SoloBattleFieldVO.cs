using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    /// <summary>
    /// SoloBattleのフィールドVO
    /// </summary>
    public class SoloBattleFieldVO
    {
        /// <summary> フィールドコード</summary>
        public int code;

        /// <summary> エリアのコード</summary>
        public int area_code;

        /// <summary> フロア番号／ポイント出現数</summary>
        public int floor_num;

        /// <summary> マップの名前</summary>
        public string map_name;

        /// <summary> バトル時の背景に使用するコンフィグ名</summary>
        public string battle_bg_config;

        /// <summary> フィールド説明</summary>
        public string info;

        /// <summary>ディレクトリ</summary>
        public string dir_path;

        /// <summary>戦闘に使用するバトルデータ</summary>
        public string battle_json_path;

        /// <summary> BGMのダウンロードパス</summary>
        public string bgm_path;

        /// <summary>環境設定ファイルのパス</summary>
        public string env_path;

        /// <summary>ボスフィールドか</summary>
        public bool boss_field;

        /// <summary>フィールドに存在するポイントのリスト</summary>
        public List<SoloBattlePointVO> points;

        /// <summary> クリアしたポイントコードのリスト</summary>
        public List<int> cleared_point_codes;

        /// <summary> フィールド上の選択ポイントVO</summary>
        public SoloBattlePointVO selectedPointVO;
    
        /// <summary>敵をたおして獲得できる経験値</summary>
        public int exp;

        /// <summary>敵をたおして獲得できるマニー</summary>
        public int mon;

        /// <summary>敵をたおして獲得できるアイテム数</summary>
        public int item_num;

        /// <summary> PlayerのアイテムVO</summary>
        public List<SoloBattlePlayerItemVO> playerItemVOs;

        /// <summary> アイテム使用回数の上限</summary>
        public int item_use_count_limit;
    }
}
