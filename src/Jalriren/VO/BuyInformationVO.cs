/*
 * Holds a player's free and paid point balances as two integers.
 */
namespace Jalriren.VO
{
    public class BuyInformationVO
    {
        /// <summary>無料ポイント</summary>
        public int free_point;
        /// <summary>有料ポイント</summary>
        public int charge_point;
    }
}
