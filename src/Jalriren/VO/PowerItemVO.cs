using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// ゴールド補填商品のVO
    /// </summary>
    public class PowerItemVO
    {
        /// <summary>充電パワー付与数</summary>
        public int add_charge_point;

        /// <summary>無料パワー付与数</summary>
        public int add_free_point;

        /// <summary>種別</summary>
        public int kind;

        /// <summary>購入数</summary>
        public int buy_count;

       /// <summary>購入制限数</summary>
        public int buy_count_limit;

        /// <summary>Google商品ID</summary>
        public string android_product_id;

        /// <summary>Apple商品ID</summary>
        public string apple_product_id;

        /// <summary>コード</summary>
        public int code;

        /// <summary>ID</summary>
        public int id;

        /// <summary>商品名</summary>
        public string name;

        /// <summary>価格（ゴールド）</summary>
        public int price;

        /// <summary>ソート順</summary>
        public int sort_order;

        /// <summary>キャンペーン中か</summary>
        public bool is_campaign;

        /// <summary>公開終了日時</summary>
        public string limit_time;

        /// <summary>バナーのファイルPATH</summary>
        public string banner_img_path;
    }
}
