/*
 * Holds one avatar's code, job details, icon and availability flags.
 */
namespace Jalriren.VO
{
	public class AvatarVO
	{
		public int avatar_code;
		public int job_kind;
		public bool available;
		public string icon_path;
		public string job_name;
		public bool active;
	}
}
