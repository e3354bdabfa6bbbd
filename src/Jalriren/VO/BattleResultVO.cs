/*
 * Holds a battle's outcome (result code, money, dropped items) and per-unit experience, and can be
 * built from a LitJson response.
 */
using System;
using System.Collections.Generic;
using LitJson;


namespace Jalriren.VO
{
	public class BattleResultUnitExpVO
	{
		public int unit_id;
		public int exp;
		public int chain_exp;
	}

    public class BattleResultVO
    {
        public const int RESPONE_RESULT_SUCCESS = 1;
        public const int RESPONE_RESULT_FAIL = 0;

        public const int RESULT_PLAYER_WON = 1;
        public const int RESULT_PLAYER_LOST = 2;
        public const int RESULT_PLAYER_ERROR = -1;
        public int response_result;
        public int battle_result;
        public bool goto_home;

        public int money;
        public List<ItemVO> itemVOs;
        public List<UnitVO> unitVOs;
		public List<BattleResultUnitExpVO> unitExpVOs;
        public bool exp_chain;

        //抽選演出
        public bool is_lot;
        public int lot_timer;

        /// <summary>
        /// Leaves every list null, so FindUnitExp needs unitExpVOs to be assigned first.
        /// </summary>
        public BattleResultVO()
        {
        }

        /// <summary>
        /// A null argument leaves all fields at their defaults. "result" and "drop_items" are read
        /// without a key check, while money stays 0 when absent. Each dropped item gets only
        /// item_index, code, name and description. unitVOs and unitExpVOs are not set here.
        /// </summary>
        public BattleResultVO(JsonData a_info)
        {
            if (a_info == null) {
                return;
            }
            this.battle_result = (int)a_info["result"];
            if (a_info.Keys.Contains("money")) {
                this.money = (int)a_info["money"];
            }

			var json_data = a_info["drop_items"];
            this.itemVOs = new List<ItemVO>();
            for (int i = 0; i < json_data.Count; i++) {
                var data = json_data[i];
                var item = new ItemVO();
                item.item_index = (int)data["item_index"];
                item.code = (int)data["code"];
                item.name = (string)data["name"];
                item.description = (string)data["description"];
                this.itemVOs.Add(item);
            }
        }

		/// <summary>
		/// Returns the first experience entry whose unit_id matches, or null; throws if unitExpVOs
		/// is null.
		/// </summary>
		public BattleResultUnitExpVO FindUnitExp(int unit_id)
		{
			foreach (BattleResultUnitExpVO unitExp in this.unitExpVOs)
			{
				if (unitExp.unit_id == unit_id)
				{
					return unitExp;
				}
			}
			return null;
		}

    }
}
