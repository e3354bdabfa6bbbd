/*
 * Describes one currency: its name, code, type string, point balance, overall cap and weekday
 * limit fields. The friend and challenge currencies each have both a numeric code and a type
 * string, so a check may use either form.
 */
namespace Jalriren.VO
{
    public class CurrencyVO
    {
        public const int FRIEND_POINT_CODE = 10;
        public const int CHALLENGE_POINT_CODE = 11;

        public string name;
        public int code;
        public string currency_type;
        public int point;
        public int total_limit_point;
        public int wday_limit_type;
        public int wday_remaining_point;
        public int wday_limit_point;
        //========================================================================
        public const string CURRENCY_TYPE_FRIEND_POINT    = "friend_point";
        public const string CURRENCY_TYPE_CHALLENGE_POINT = "challenge_point";
        //========================================================================
    }
}
