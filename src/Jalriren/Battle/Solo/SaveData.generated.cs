/*
 * Holds the state of one solo battle run: progress through points in a field, rewards earned,
 * items used, enemy codes and the party's units. The class derives from SavableSingleton with
 * itself as the type argument. usedItemsCount adds up the num counts in usedItems, and IsClear
 * counts the run as cleared when currentPointCode is zero.
 */
namespace Jalriren.Battle.Solo
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Jalriren.Core;

    public class SaveData : SavableSingleton<SaveData>
    {
        #region fields

        public System.Int32 returnNum;
        public System.Boolean loseFlg;
        public System.String version;
        public System.Int32 fieldCode;
        public System.Int32 currentPointCode;
        public System.Int32 rewardMon;
        public System.Int32 rewardSoul;
        public System.Int32 rewardExp;
        public System.Boolean rentalUnitIsFriend;
        public System.Double battleTime;
        /// <summary>
        /// Every list field starts empty, so reading them needs no null check unless something
        /// assigns null later.
        /// </summary>
        public System.Collections.Generic.List<System.Int32> clearedPointCodes = new System.Collections.Generic.List<System.Int32>();
        public System.Collections.Generic.List<UnitData> unitDatas = new System.Collections.Generic.List<UnitData>();
        public System.Collections.Generic.List<Item> rewardItems = new System.Collections.Generic.List<Item>();
        public System.Collections.Generic.List<Item> usedItems = new System.Collections.Generic.List<Item>();
        public System.Collections.Generic.List<System.Int32> enemyCodes = new System.Collections.Generic.List<System.Int32>();
        public System.Collections.Generic.List<PartyUnitInfo> partyUnitInfo = new System.Collections.Generic.List<PartyUnitInfo>();
        #endregion
        #region constructors

        public SaveData() {}
        #endregion

        #region methods
        public int usedItemsCount
        {
            get
            {
                // For example, used items with num 2 and 3 give 5, and an empty usedItems list
                // gives the seed 0.
                return usedItems.Select(i => i.num).Aggregate(0, (acc, succ) => acc + succ);
            }
        }

        public bool IsClear()
        {
            return currentPointCode == 0;
        }
        #endregion
    }
}
