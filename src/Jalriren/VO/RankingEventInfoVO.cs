/*
 * Plain data holder with four public string fields and one boolean flag.
 */
namespace Jalriren.VO {
	public class RankingEventInfoVO {
		public string   banner_img_path;
		public string   event_to_value;
		public string   confirm_period_value;
		public bool     confirm_flg;
		public string   ranking_updated_time;
	}
}
