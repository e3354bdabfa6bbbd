/*
 * Calls the shop endpoints to load the item catalogue into App.core.itemShopItemVOs, to buy one or
 * several items, and to sell items or a specific equipment. Purchase and sale responses go to
 * playerProxy.UpdateSelfPlayerVO so the player's own data follows the server. Sell also reloads
 * the inventory before reporting back. BuildShopVO sorts a JSON array of entries into the
 * per-category lists of a ShopVO.
 */
namespace Jalriren.Proxy {
	using System.Linq;
	using System.Collections.Generic;
	using Jalriren.Core;
	using LitJson;

	public class ShopProxy : BaseProxy {
		public ShopProxy() {
		}

		public void LoadAllShopItem(System.Action callback) {
			loader.GetJSON("/api/shops/all_shop_items.json", null, (JsonData json) => {
				App.core.itemShopItemVOs.Clear();

				for (int i = 0; i < json.Count; i++) {
					VO.ItemShopItemVO vo = new VO.ItemShopItemVO();
					json2vo(vo, json[i]);

					// Only entries that carry a master get a built VO. Item types 1 to 6 become
					// equipment, with type copied from item_type. Type 7 becomes an item. Any
					// other type gets neither.
					if (json[i].Keys.Contains("master")) {
						switch ((int)json[i]["item_type"]) {
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6: {
								vo.equipmentVO = BuildEquipmentVO(json[i]["master"]);
								vo.equipmentVO.icon_path = "/assets/belongings/" + (string)json[i]["master"]["graphic_id"] + ".png";
								vo.equipmentVO.type = vo.item_type;
								break;
							}

							case 7: {
								vo.itemVO = BuildItemVO(json[i]["master"]);
								vo.itemVO.icon_path = "/assets/belongings/" + (string)json[i]["master"]["graphic_id"] + ".png";
								break;
							}
						}
					}

					App.core.itemShopItemVOs.Add(vo);
				}

				callback();
			});
		}

		public void Buy(int item_type, int code, int count, int npc_code, System.Action<List<VO.EquipmentVO>> callback) {
			JsonData param = new JsonData();
			param["type"] = item_type;
			param["code"] = code;
			param["count"] = count;
			param["npc_code"] = npc_code;

			loader.PostJSON("/api/shops/buy.json", param, (JsonData json) => {
				// The player update is applied only when the response includes a player. The
				// callback fires either way, with an empty list when no equipments come back.
				if (json.Keys.Contains("player")) {
					Jalriren.Core.App.proxy.playerProxy.UpdateSelfPlayerVO(json["player"]);
				}

				if (json.Keys.Contains("equipments")) {
					JsonData equipments = json["equipments"];
					List<VO.EquipmentVO> results = new List<VO.EquipmentVO>();
					for (int n = 0; n < equipments.Count; n++) {
						VO.EquipmentVO vo = BuildEquipmentVO(equipments[n]);
						results.Add(vo);
					}
					callback(results);
				}
				else {
					callback(new List<VO.EquipmentVO>());
				}
			});
		}

		public void BuyMultiple(int type, int sumPrice, List<Dictionary<int, int>> buyItemInfoList, System.Action callback) {
			List<int> buy_item_code_list = new List<int>();
			List<int> buy_item_count_list = new List<int>();
			// Each dictionary must hold at least one entry and contributes only its first key as
			// the code and its first value as the count. For example, [{12:3},{40:1}] sends codes
			// [12,40] and counts [3,1].
			foreach (Dictionary<int, int> dic in buyItemInfoList)
            {
				buy_item_code_list.Add(dic.Keys.ToList<int>()[0]);
				buy_item_count_list.Add(dic.Values.ToList<int>()[0]);
            }

			JsonData json = new JsonData();
			json["shop_type"] = type;
			json["price"] = sumPrice;
			json["buy_item_code_list"] = new JsonData();
			json["buy_item_count_list"] = new JsonData();

			// JsonData.Add turns both fields into JSON arrays in the same order, so code and count
			// are paired by index.
			for (int i = 0; i < buyItemInfoList.Count; i++) {
				json["buy_item_code_list"].Add(buy_item_code_list[i]);
				json["buy_item_count_list"].Add(buy_item_count_list[i]);
			}

			loader.PostJSON("/api/shops/buy_multiple.json", json, (JsonData jdata) => {
				Jalriren.Core.App.proxy.playerProxy.UpdateSelfPlayerVO(jdata);
				callback();
			});
		}

		public void Sell(int item_type, int code, int count, bool in_bag, System.Action callback) {
			JsonData param = new JsonData();
			param["type"] = item_type;
			param["code"] = code;
			param["count"] = count;
			param["in_bag"] = in_bag;

			loader.PostJSON("/api/shops/sell.json", param, (JsonData json) => {
				App.proxy.playerProxy.UpdateSelfPlayerVO(json);
				// The inventory reload finishes before the callback, so the caller sees the
				// inventory as it stands after the sale.
				App.proxy.inventoryProxy.LoadInventory(() => {
					callback();
				});
			});
		}

		public void SellEquipment(VO.EquipmentVO equipmentVO, System.Action callback) {
			JsonData param = new JsonData();

			param["id"] = equipmentVO.id;
			param["type"] = equipmentVO.type;
			param["code"] = equipmentVO.code;

			loader.PostJSON("/api/shops/sell.json", param, (JsonData json) => {
				App.proxy.playerProxy.UpdateSelfPlayerVO(json);
				// equipmentVO is removed from the shared all_equipmentVOs list only after the
				// server responds.
				App.core.all_equipmentVOs.Remove(equipmentVO);
				callback();
			});
		}

		private VO.ShopVO BuildShopVO(JsonData json) {
			VO.ShopVO vo = new VO.ShopVO();

			JsonData data = null;
			for (int i = 0; i < json.Count; i++) {
				data = json[i];
				// The entry's type picks the list. Types 1 to 6 go, as equipment, to the weapon,
				// shield, armor, arm, lower part and accessory lists in that order. Type 7 goes to
				// items. Other types are skipped.
				switch ((int)data["type"]) {
					case 1: {
						vo.weaponVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 2: {
						vo.shieldVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 3: {
						vo.armorVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 4: {
						vo.armVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 5: {
						vo.lowerPartVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 6: {
						vo.accessoryVOs.Add(BuildEquipmentVO(data));
						break;
					}
					case 7: {
						vo.itemVOs.Add(BuildItemVO(data));
						break;
					}
				}
			}

			return vo;
		}
	}
}
