/*
 * Holds one guild's profile along with its member players and GuildApplicationVO entries; both
 * lists stay null until assigned.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
	public class GuildVO
	{
		public int		id;
		public string	name;
		public string	comment;
		public string	policy_comment;
		public bool		accept_flg;
		public int		symbol_code;
		public int		base_code;
		public List<PlayerVO>		members;
		public List<GuildApplicationVO>	applications;
	}
}
