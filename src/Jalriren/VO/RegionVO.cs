using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// 領域VO
    /// </summary>
    public class RegionVO
    {

        /// <summary>領域情報のID</summary>
        public int id;

        /// <summary>領域情報のコード</summary>
        public int code;

        /// <summary>名称</summary>
		public string name;

		/// <summary>クエスト残り数</summary>
		public int quest_count;

		/// <summary>週替わりエリア解放フラグ</summary>
		public bool weeky_area_enable;

        /// <summary>ソロバトルフラグ</summary>
        public bool solo_battle_flg;

        /// <summary>領域の制覇状態</summary>
        public bool is_complete;

        /// <summary>未訪問フラグ</summary>
        public bool is_new;

        /// <summary>きまぐれ着せ替えの終了時間</summary>
        public string end_at;
    }
}
