/*
 * Shop product record: identity and display text, a price for each payment method (money, point,
 * or a currency identified by code), purchase limits, and the player's current holding, from which
 * over_item_limit_quantity is derived.
 */
using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// PaymnetShop情報のVO
    /// </summary>
    public class PaymentShopVO
    {
        /// <summary>金銭</summary>
        public const int PAYMENT_METHODS_MONEY = 1;
        /// <summary>ポイント</summary>
        public const int PAYMENT_METHODS_POINT = 3;
        /// <summary>通貨</summary>
        public const int PAYMENT_METHODS_CURRENCY_POINT = 4;

        /// <summary>商品ID</summary>
        public int id;

        /// <summary>商品コード</summary>
        public int code;

        /// <summary>商品アイテムコード</summary>
        public int item_code;

        /// <summary>商品表示名</summary>
        public string print_name;

        /// <summary>商品説明文</summary>
        public string print_description;

        /// <summary>アイコンパス</summary>
        public string icon_path;

        /// <summary>数量</summary>
        public int item_count;

        /// <summary>購入ポイント価格</summary>
        public int buy_point_price;

        /// <summary>購入金額価格</summary>
        public int buy_money_price;

        /// <summary>購入通貨コード</summary>
        public int buy_currency_master_code;

        /// <summary>購入通貨価格</summary>
        public int buy_currency_master_price;


        /// <summary>購入制限数(-1はnoLimit)</summary>
        public int buy_limit_count;

        /// <summary>商品所持制限値を超えているか否か</summary>
        public bool over_buy_limit;
        /// <summary>購入可能数</summary>
        public int available_buy_count;

        /// <summary>アイテム所持数</summary>
        public int has_num;

        /// <summary>アイテム所持制限値</summary>
        public int item_limit_quantity;

        /// <summary>
        /// 購入しようとしているアイテム所持数が制限値を超えているか
        /// </summary>
        /// <value><c>true</c> if over item limit quantity; otherwise, <c>false</c>.</value>
        public bool over_item_limit_quantity
        {
            // True once the holding reaches the limit, before any purchase is added: has_num 99
            // with item_limit_quantity 99 gives true, 98 gives false. item_count is not
            // considered, and a limit of 0 always reports true.
            get { return has_num >= item_limit_quantity; }
        }
    }
}
