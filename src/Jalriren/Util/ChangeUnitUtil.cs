/*
 * Maps a flat slot number onto a party and a position inside it: slots 0–4 form party 0, 5–8 form
 * party 1, and 9 upward form party 2. The three lookups share these same bounds, so they must be
 * changed together. Negative slots are logged and answered with -1 or false. DebugLogPartVOs
 * stands apart and prints party unit data in party order for inspection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.Util {
    public class ChangeUnitUtil
    {
        /// <summary>
        /// Example: slot 7 is not below 5 but is below 9, so it returns party 1.
        /// </summary>
        public static int GetPartyIndex(int slotNo)
        {
            if (slotNo < 0)
            {
                Debug.logger.LogError("SoloBattleField.GetPartyIndex", "slotNo:" + slotNo);
                return -1;
            }

            if (slotNo < 5)
            {
                return 0;
            }
            else if (slotNo < 9)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Subtracts the first slot of the party, e.g. slot 7 gives 7 - 5 = 2 and slot 10 gives 10
        /// - 9 = 1; slots beyond party 2's range keep counting upward.
        /// </summary>
        public static int GetUnitIndex(int slotNo)
        {
            if (slotNo < 0)
            {
                Debug.logger.LogError("SoloBattleField.GetPartyIndex", "slotNo:" + slotNo);
                return -1;
            }

            if (slotNo < 5)
            {
                return slotNo;
            }
            else if (slotNo < 9)
            {
                return slotNo - 5;
            }
            else
            {
                return slotNo - 9;
            }
        }

        /// <summary>
        /// True for every slot from 5 upward, that is parties 1 and 2; the last two branches return
        /// the same value.
        /// </summary>
        public static bool IsCarrierParty(int slotNo)
        {
            if (slotNo < 0)
            {
                Debug.logger.LogError("SoloBattleField.GetPartyIndex", "slotNo:" + slotNo);
                return false;
            }

            if (slotNo < 5)
            {
                return false;
            }
            else if (slotNo < 9)
            {
                return true;
            }
            else
            {
                return true;
            }
        }

        public static void DebugLogPartVOs(List<PartyVO> partyVOs)
        {
            // Orders parties by index so the log reads in party order whatever the list order;
            // each unit_info is a list of per-slot dictionaries.
            var unitInfoss = partyVOs.OrderBy(vo => vo.index).Select(vo => vo.unit_info).ToList();

            var resultStr = string.Empty;

            unitInfoss.ForEach(delegate(List<Dictionary<string, int>> unit_info)
            {
                resultStr += "unit_info:\n";
                unit_info.ForEach(dict =>
                {
                    resultStr += "  slot:\n";
                    foreach (var kvp in dict)
                    {
                        resultStr += "  " + kvp.Key + ":"; 
                        resultStr += kvp.Value + "\n"; 
                    }
                });
            });

            Debug.logger.Log(resultStr);
        }
    }
}
