
namespace Jalriren.VO
{
    /// <summary>
    /// Combines a player's holdings with an ExchangeItemMasterVO. achieved, sort_order, reward_type
    /// and tradeAvailableNum all read exchangeItemMasterVO, so it must be set before any of them is
    /// used.
    /// </summary>
    public class ExchangeItemVO
    {
        public string exchange_require_item_name;
        public string exchange_require_item_icon_path;
        public int exchange_require_item_rarity;
        public string exchange_reward_item_name;
        public string exchange_reward_item_icon_path;
        public int exchange_reward_item_rarity;
        public int has_require_item_num;
        public int has_reward_item_num;
        public int reward_item_limit_quantity;

        public int exchange_limit_num;
        public ExchangeItemMasterVO exchangeItemMasterVO;

        public bool achieved {
            get {
                // True once the held count reaches require_count, so 5 held against 5 required is
                // achieved.
                return this.has_require_item_num >= this.exchangeItemMasterVO.require_count;
            }
        }
        public int sort_order {
            get {
                return this.exchangeItemMasterVO.sort_order;
            }
        }
        
        public int reward_type
        {
            get
            {
                return this.exchangeItemMasterVO.reward_type;
            }
        }

        /// <summary>
        /// Counts the whole exchanges the held items pay for, then caps that count by
        /// exchange_limit_num when the master's limit is positive. Example: 7 held, require_count
        /// 3, a positive limit and 1 remaining gives 2, then 1. Zero or negative holdings, or a
        /// require_count of 0, give 0.
        /// </summary>
        public int tradeAvailableNum
        {
            get
            {
                if (this.has_require_item_num <= 0) return 0;
                int num = 0;
                if (this.exchangeItemMasterVO.require_count > 0) {
                    int require_item_num = this.has_require_item_num / this.exchangeItemMasterVO.require_count;
                    if (num == 0 || num > require_item_num) {
                        num = require_item_num;
                    }
                }
                if (this.exchangeItemMasterVO.exchenge_limit > 0 && this.exchange_limit_num < num) {
                    num = this.exchange_limit_num;
                }
                return num;
            }
        }
    }
}
