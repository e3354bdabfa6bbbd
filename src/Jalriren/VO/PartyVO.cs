/*
 * Holds one party: its id, whether it is current, its index, the support unit, and slot entries in
 * unit_info, each a dictionary with a unit_index and an optional unit_id. The copy constructor
 * copies each slot dictionary, so edits to the copy do not reach the source. GetUnitInfo and
 * GetUnitNum read the filled slots, and AddUnitId and RemoveUnitId set or clear the unit_id of an
 * existing slot.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Jalriren.VO
{
    public class PartyVO
    {
        public const int MAX_PARTY_MEMBER = 5;
        public const int MAX_RAID_PARTY_MEMBER = 3;
        
        public int  id;   // パーティID
        public bool current; // 出撃中パーティ？
        public int index; // パーティ番号
        public List<Dictionary<string, int>> unit_info = new List<Dictionary<string, int>>(); // ユニットの違うところだけ格納
        public int support_unit_id; // サポートユニットID
        public PartyVO() {}
        public PartyVO(PartyVO source)
        {
            this.id = source.id;
            this.current = source.current;
            this.index = source.index;
            this.support_unit_id = source.support_unit_id;
            this.unit_info = new List<Dictionary<string, int>>();
            foreach (var info in source.unit_info)
            {
                this.unit_info.Add(new Dictionary<string, int>(info));
            }
        }

        public Dictionary<int, int> GetUnitInfo()
        {
            var results = from i in unit_info
                        where i.ContainsKey("unit_id")
                        select i;

            // Maps unit_id to unit_index for the filled slots; the same unit_id in two slots makes
            // ToDictionary throw.
            return results.ToDictionary(x => x["unit_id"], x=>x["unit_index"]);
        }

        /// <summary>
        /// ユニット数取得
        /// </summary>
        /// <returns>ユニット数</returns>
        public int GetUnitNum()
        {
            int num = 0;

			foreach (var info in unit_info)
			{
				if (info.ContainsKey("unit_id"))
					num++;
            }

            return num;
        }

        public void AddUnitId(int unit_index, int unit_id)
        {
            // Every slot must contain unit_index or this lookup throws; when no slot has the given
            // index, the call is logged and ignored.
            var slot = unit_info.FirstOrDefault(u => u["unit_index"] == unit_index); 
            if (slot == null)
            {
                Debug.logger.LogError("PartyVO.AddUnitId", "slot == null, unit_index:" + unit_index + " unit_id:" + unit_id);
                return;
            }
            // Overwrites any unit already in the slot.
            slot["unit_id"] = unit_id;
        }

        public void RemoveUnitId(int unit_index)
        {   
            // Only unit_id is removed, and unit_index stays, so AddUnitId can still find the slot
            // later.
            var slot = unit_info.FirstOrDefault(u => u["unit_index"] == unit_index); 
            if (slot == null)
            {
                Debug.logger.LogError("PartyVO.RemoveUnitId", "slot == null, unit_index:" + unit_index);
                return;
            }
            if (slot.ContainsKey("unit_id"))
                slot.Remove("unit_id");
        }
    }
}
