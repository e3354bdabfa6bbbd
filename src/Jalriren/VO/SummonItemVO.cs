/*
 * Plain field container for a summon item's code, name, icon path, count and type.
 */
namespace Jalriren.VO
{
	public class SummonItemVO
	{
		public int id;
		public int code;
		public string name;
		public string icon_path;
		public int item_num;
		public int item_type;
	}
}
