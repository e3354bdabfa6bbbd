/*
 * Holds one party slot, made of an index plus a list of string-to-integer dictionaries in
 * unit_info, with no behaviour of its own.
 */
namespace Jalriren.Battle.Solo
{
    using System;
    using System.Collections.Generic;
    using Jalriren.Core;
    public class PartyUnitInfo {
        #region fields
        
        public System.Int32 index;
        /// <summary>
        /// Starts as an empty list rather than null, so entries can be added directly.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String, System.Int32>> unit_info = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String,System.Int32>>();
        #endregion
        #region constructors

        public PartyUnitInfo() {}       
        #endregion

    }
}
