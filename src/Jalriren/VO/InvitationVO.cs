/*
 * Holds a player's invitation state; child_players starts as an empty list, so it can be iterated
 * without a null check unless it is replaced.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
	public class InvitationVO
	{
		public bool	senario_invalid;
		public bool	invited;
		public PlayerVO parent_player;
		public int	first_num = 0;
		public int	second_num = 0;
		public List<PlayerVO> child_players = new List<PlayerVO>();
	}
}
