/*
 * Holds one item entry, made of an integer code, a count in num and a rarity, which ToString
 * writes out on a single line.
 */
namespace Jalriren.Battle.Solo
{
    using System;
    using Jalriren.Core;
    public class Item {
        #region fields
        
        public System.Int32 code;
        public System.Int32 num;
        public System.Int32 rarity;
        #endregion
        #region constructors

        public Item() {}       
        #endregion

        public override string ToString ()
        {
            return string.Format ("ItemData code: {0}, num: {1}, rarity: {2}",
                code, num, rarity);
        }
    }
}
