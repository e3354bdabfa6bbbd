/*
 * Holds a town's code plus 2D positions for the home entrance and exit and for five guild flags.
 */
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
	public class TownVO
	{
		public int code;
		public Vector2 home_entrance_position;
		public Vector2 home_exit_position;
		public Vector2 guild_flag1_position;
		public Vector2 guild_flag2_position;
		public Vector2 guild_flag3_position;
		public Vector2 guild_flag4_position;
		public Vector2 guild_flag5_position;
	}
}
