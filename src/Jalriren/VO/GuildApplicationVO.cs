/*
 * Holds one guild application and the applicant's display fields; applyed_at is a string, not a
 * parsed date.
 */
namespace Jalriren.VO
{
	public class GuildApplicationVO
	{
		public int		id;
		public int		player_id;
		public string	player_name;
		public string	player_chip_path;
		public string	player_current_job_name;
		public int		player_current_level;
		public string	comment;
		public string	applyed_at;
	}
}
