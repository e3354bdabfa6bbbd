
namespace Jalriren.VO
{
    public class EventRankingVO
    {
        public string player_name;
        /// <summary>
        /// Point total paired with player_name; no rank number or ordering is stored here.
        /// </summary>
        public int point;
    }
}
