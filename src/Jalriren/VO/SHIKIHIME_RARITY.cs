namespace Jalriren.VO
{
    /// <summary>
    /// Unit (job) rarity. Each tier takes one odd value (whole stars in RarityStars) and its plus
    /// steps the values after it, so R is 1 star and R_1 1.5 stars.
    /// </summary>
    public class SHIKIHIME_RARITY
    {
        public enum TYPE
        {
            R = 1,
            R_1 = 2,
            SR = 3,
            SR_1 = 4,
            SSR = 5,
            SSR_1 = 6,
            UR = 7,
            UR_1 = 8,
            LR = 9,
            LR_1 = 10,
            LR_2 = 11,
        }
    }
}
