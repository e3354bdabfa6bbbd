/*
 * Carries one garden object's data: its placement and flip, its images, and its production state,
 * including the seconds left and the stack count measured against max_stack.
 */
namespace Jalriren.VO
{
	public class GardenObjectVO
	{
		public int	id;
		public string	name;
		public int	item_code;
		public int	collision;
		public string	icon_path;
		public string	image_path;
        public int  action_for_garden_object;
		public int	pos_x;
		public int	pos_y;
		public bool	reverse;		
		public bool	produceable;	// 生産できるか
		public bool	active;			// 生産中か
		public int left_sec;		// 次の生産終了までの残り時間（秒）
		public int	produce_min;
		public int stack_count;
		public int max_stack;

	}
}
