/*
 * Holds one message body for a job and message_type; the MESSAGE_TYPE codes put battle messages at
 * 1, 2 and 10 and travel messages at 21 and 22.
 */
namespace Jalriren.VO
{
	public class JobMessageMaster
	{
        public const int	MESSAGE_TYPE_BATTLE_TO_ALLY		=	1;
        public const int	MESSAGE_TYPE_BATTLE_TO_ENEMY	=	2;
        public const int	MESSAGE_TYPE_BATTLE_RESULT		=	10;
        public const int	MESSAGE_TYPE_TRAVEL_LEAVE		=	21;
        public const int	MESSAGE_TYPE_TRAVEL_BACK		=	22;
        public int	job_code;
		public int	message_type;
		public string	body;
	}
}
