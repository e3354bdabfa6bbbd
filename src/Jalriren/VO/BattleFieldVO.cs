/*
 * Holds a battle field's fog colour, fog distance, background config and BGM path.
 */
namespace Jalriren.VO
{
	public class BattleFieldVO
	{
		public int fog_r;
		public int fog_g;
		public int fog_b;
		public int fog_a;
		public int fog_distance;
		public string battle_bg_config;
		public string bgm_path;
	}
}
