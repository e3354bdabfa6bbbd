/*
 * Turns a JSON array of trade entries into `TradeVO`s in array order, attaching an item and an
 * equipment sub-object through `BuildItemVO` and `BuildEquipmentVO` when the matching key is
 * present.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy
{
	public class TradeProxy : BaseProxy
	{

		public TradeProxy ()
		{
		}
		
		public List<TradeVO> BuildTradeVOs(JsonData json)
		{
			var retval = new List<TradeVO>();
			for (var i = 0; i < json.Count; i++)
			{
				retval.Add(BuildTradeVO(json[i]));
			}
			return retval;
		}
		
		private TradeVO BuildTradeVO(JsonData json)
		{
			var vo = new TradeVO();
			json2vo(vo, json);
			// Both checks are independent, so a single trade can carry both an item and an
			// equipment VO, or neither.
			if (json.Keys.Contains("item"))
			{
				vo.itemVO = BuildItemVO(json["item"]);
			}
			if (json.Keys.Contains("equipment"))
			{
				vo.equipmentVO = BuildEquipmentVO(json["equipment"]);
			}
			return vo;
		}
	}
}
