/*
 * Summarizes one group chat: id, name, owner name, member count and my_status.
 */
namespace Jalriren.VO
{
	public class GroupChatVO
	{
        public int		id;
        public string	name;
        public string	owner_name;
        public int		members_count;
        public int		my_status;
	}
}
