/*
 * Tracks summon-count presents: reward tiers, summons made so far, a period text, which tier was
 * received and a mail flag.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class GachaPresentVO
    {
        public List<GachaPresentItemVO> rewardItemVOs;
        public int current_summon_count;
        public string period_time;
        public int receive_item_num;
        public bool mail_flg;

        /// <summary>
        /// Scans the tiers in list order and returns the first positive gap to require_count, so
        /// tiers of 10 and 30 with 12 summons give 18. When every tier is reached it returns 0, and
        /// a null list throws.
        /// </summary>
        public int remainingTargetCount {
            get {
                for (int i = 0; i < this.rewardItemVOs.Count; i++) {
                    int target_count = this.rewardItemVOs[i].require_count - this.current_summon_count;
                    if (target_count > 0) {
                        return target_count;
                    }
                }
                return 0;
            }
        }

        public GachaPresentItemVO receive_presentVO {
            get {
                // receive_item_num is 1-based and only 1 to 3 pass, so 2 returns the second tier;
                // other values give null, and a list shorter than the number throws.
                if (this.receive_item_num > 0 && this.receive_item_num <= 3) {
                    return this.rewardItemVOs[this.receive_item_num - 1];
                }
                return null;
            }
        }
    }
}
