
namespace Jalriren.VO
{
    public class FriendCandidateVO
    {
        /// <summary>
        /// Status codes start at 1, so a friend_status left at its default 0 matches none of them.
        /// </summary>
        public const int NONE = 1;
        public const int SEND_OFFER = 2;
        public const int FULL_OFFER = 3;
        public const int FRIEND = 4;
    
        public int friend_status;
        public int player_id;
        public PlayerVO player_vo = new PlayerVO();
        public UnitVO support_unit_vo = new UnitVO();
    }
}
