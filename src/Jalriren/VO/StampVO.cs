/*
 * Holds one stamp's master fields; index converts the id to zero-based, so id 1 gives 0.
 */
namespace Jalriren.VO
{
	public class StampVO
	{
		public int id;
		public string code;
		public int item_code;
		public int sort_order;
		public string name;
		public string description;
		public int need_possession;

		public int index {
			get {
				return this.id - 1;
			}
		}
	}
}
