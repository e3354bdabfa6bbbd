/*
 * Requests shikihime catalog entries from the server and turns them into ShikihimeCatalogVO
 * objects, each carrying a UnitVO assembled from optional sections of the JSON. List maps a JSON
 * array through BuildCatalogUnitVOs, and Info fetches one entry by job code. Both go through
 * BuildCatalogUnitVO and pass the result to the callback instead of storing it.
 */
namespace Jalriren.Proxy {
	using System.Collections.Generic;
	using LitJson;
	using Jalriren.Core;
	using Jalriren.VO;

	public class ShikihimeCatalogProxy : BaseProxy {
		public ShikihimeCatalogProxy() {
		}

		public void List(System.Action<List<ShikihimeCatalogVO>> callback = null) {
			loader.GetJSON("/api/shikihime_catalogs.json", null, (JsonData json) => {
				// With no callback, the response is dropped without being parsed.
				if (callback != null)
				{
					callback(BuildCatalogUnitVOs(json));
				}
			});
		}

		// 指定したJOBの詳細を取得
		public void Info(int job_code, System.Action<ShikihimeCatalogVO> callback = null) {
			Dictionary<string, string> data = new Dictionary<string,string>();
			data["job_code"] = job_code.ToString();

			loader.GetJSON("/api/shikihime_catalogs/info.json", data, (JsonData json) => {
				if (callback != null)
				{
					callback(BuildCatalogUnitVO(json));
				}
			});
		}

		public List<ShikihimeCatalogVO> BuildCatalogUnitVOs(JsonData json) {
			List<ShikihimeCatalogVO> shikihimeCatalogVOs = new List<ShikihimeCatalogVO>();
			for (int i = 0; i < json.Count; i++)
			{
				shikihimeCatalogVOs.Add(BuildCatalogUnitVO(json[i]));
			}
			return shikihimeCatalogVOs;
		}

		private ShikihimeCatalogVO BuildCatalogUnitVO(JsonData json) {
			ShikihimeCatalogVO shikihimeCatalogVOs = new ShikihimeCatalogVO();
			json2vo(shikihimeCatalogVOs, json);
			// Each section below is optional. A missing section leaves the matching UnitVO fields
			// as UnitVO itself initialises them.
			ICollection<string> jsonKeys = json.Keys;

			UnitVO unitVO = new UnitVO();
			if (jsonKeys.Contains("unit_info")) {
				json2vo(unitVO, json["unit_info"]);
			}

			if (jsonKeys.Contains("job_attribute_masters")) {
				// This is applied after unit_info into the same UnitVO, so its values are layered
				// on top of those.
				json2vo(unitVO, json["job_attribute_masters"]);
			}

			if (jsonKeys.Contains("active_ability_masters")) {
				unitVO.active_abilities = new List<ActiveAbilityVO>();
				JsonData data = json["active_ability_masters"];
				for (int i = 0; i < data.Count; i++) {
					unitVO.active_abilities.Add(BuildActiveAbilityVO(data[i]));
				}
			}

			if (jsonKeys.Contains("passive_ability_masters")) {
				unitVO.passive_abilities = new List<PassiveAbilityVO>();
				JsonData data = json["passive_ability_masters"];
				for (int i = 0; i < data.Count; i++) {
					unitVO.passive_abilities.Add(BuildPassiveAbilityVO(data[i]));
				}
			}

			shikihimeCatalogVOs.unitVO = unitVO;
			return shikihimeCatalogVOs;
		}
	}
}
