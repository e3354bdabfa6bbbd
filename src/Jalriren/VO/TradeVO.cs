/*
 * Holds one trade listing: its seller's player id, price and quantity, the exhibited object's
 * name, code, type, icon and description, and separate item and equipment references.
 */
using LitJson;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	public class TradeVO
	{
		public int id;
		public int player_id;
		public int price;
		public int num;
		public string exhibit_name;
		public int exhibit_code;
		public bool exhibit_appraisement_item;
		public int exhibit_type;
		public string exhibit_icon_path;
		public string exhibit_description;
		public ItemVO itemVO;
		public EquipmentVO equipmentVO;
	}
}
