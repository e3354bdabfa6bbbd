/*
 * Holds one player's membership in a group chat; the STATUS_* codes are mutable static fields, not
 * constants, so any code can change them.
 */
namespace Jalriren.VO
{
	public class GroupChatMemberVO
	{
	    public static int STATUS_APPLICATION	= 1;
	    public static int STATUS_MEMBER			= 2;
	    
        public int			group_chat_id;
		public bool			owner_flg;
		public bool			sub_leader_flg;
		public PlayerVO		playerVO;	
		public bool			player_login;
		public int			status;
	}
}
