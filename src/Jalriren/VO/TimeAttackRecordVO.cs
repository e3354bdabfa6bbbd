/*
 * Holds one time attack rank tier: its time, its reward and a cleared flag.
 */
namespace Jalriren.VO
{
	public class TimeAttackRecordVO
	{
		public int rank;
		public double record_time;
		public int reward_type;
		public ItemVO reward_item;
		public int reward_count;
		public bool is_cleared;
	}
}
