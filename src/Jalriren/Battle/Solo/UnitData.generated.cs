/*
 * Holds one unit's saved battle state: an id, hp, mp and two integer lists of offense and defense
 * experience. One constructor sets every field and another sets only the three scalars. ToString
 * writes everything on one line.
 */
namespace Jalriren.Battle.Solo
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Jalriren.Core;
    public class UnitData {
        #region fields
        
        public System.Int32 id;
        public System.Collections.Generic.List<System.Int32> offense_exps = new System.Collections.Generic.List<System.Int32>();
        public System.Collections.Generic.List<System.Int32> defense_exps = new System.Collections.Generic.List<System.Int32>();
        public System.Int32 hp;
        public System.Int32 mp;
        #endregion
        #region constructors

        public UnitData() {}       

        public UnitData(System.Int32 id, System.Int32 hp, System.Int32 mp, System.Collections.Generic.List<System.Int32> offense_exps, System.Collections.Generic.List<System.Int32> defense_exps) {
            this.id = id;
            this.hp = hp;
            this.mp = mp;
            // The lists are stored by reference rather than copied, so later changes the caller
            // makes to them show up here.
            this.offense_exps = offense_exps;
            this.defense_exps = defense_exps;
        }

        /// <summary>
        /// The experience lists keep their empty initializers.
        /// </summary>
        public UnitData(System.Int32 id, System.Int32 hp, System.Int32 mp) {
            this.id = id;
            this.hp = hp;
            this.mp = mp;
        }        
        #endregion

        public override string ToString ()
        {
            // Each list is joined with commas, so offense_exps [1, 2] prints as "oexp: 1, 2", and
            // an empty list prints nothing after its label.
            return string.Format ("UnitData id: {0}, hp: {1}, mp: {2}, oexp: {3}, dexp: {4}",
                                  id, hp, mp, string.Join(", ", offense_exps.Select(n => n.ToString()).ToArray()), string.Join(", ", defense_exps.Select(n => n.ToString()).ToArray()));
        }
    }
}
