/*
 * Fills one row of the estimate list. The row shows the expectation percentage, the name and icon
 * of the possible result, and its enchant range. BeforeAppraiseSceneController calls it once per
 * result item and passes in the shared icon textures.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.UI.ListItem;

namespace Scenes.ItemMenu.Appraisement {
	public class AppriseEstimateItemsListItem : ListItemBase {

		public Transform _itemIconPrefab;
		public Transform _equipmentIconPrefab;

		AppraisementResultItemVO _appraisementResultItemVO;

		public void SetDate (AppraisementResultItemVO appraisementResultItemVO, EquipmentIconTextures equipmentIconTextures, ItemIconTextures itemIconTextures) {
			_appraisementResultItemVO = appraisementResultItemVO;

			//鑑定結果（予想率）
			Transform listItemTransform = transform;
			GameObject rateValue = listItemTransform.FindDeep ("RateValue").gameObject;
			// For example, an expectation of 25 is shown as "25%".
			rateValue.GetComponent<Text> ().text = _appraisementResultItemVO.expectation.ToString() + "%";

			//アイテム名
			GameObject iconParent = listItemTransform.FindDeep ("IconParent").gameObject;

			// itemVO takes precedence over equipmentVO. If both are null, the name text and the
			// icon parent keep whatever the prefab has.
			if (_appraisementResultItemVO.itemVO != null) {
				GameObject itemNameText = listItemTransform.FindDeep ("ItemNameText").gameObject;
				itemNameText.GetComponent<Text> ().text = _appraisementResultItemVO.itemVO.name;

				// Each call instantiates a new icon under IconParent. Only the equipment icon uses
				// the shared textures.
				Transform itemIcon = Instantiate (_itemIconPrefab);
				itemIcon.GetComponent<ItemIcon> ().SetItemIcon (_appraisementResultItemVO.itemVO);
				itemIcon.SetParent (iconParent.transform, false);

			} else if (_appraisementResultItemVO.equipmentVO != null) {
				GameObject itemNameText = listItemTransform.FindDeep ("ItemNameText").gameObject;
				itemNameText.GetComponent<Text> ().text = _appraisementResultItemVO.equipmentVO.name;

				Transform equipmentIcon = Instantiate (_equipmentIconPrefab);
				equipmentIcon.GetComponent<EquipmentIcon> ().SetEquipmentIcon (_appraisementResultItemVO.equipmentVO, equipmentIconTextures);
				equipmentIcon.SetParent (iconParent.transform, false);
			}

			// Enchanted results show the range, for example 1 and 3 become "1〜3". Other results
			// show a dash placeholder.
			if (_appraisementResultItemVO.enchanted) {
				GameObject enchantRange = listItemTransform.FindDeep ("EnchantRangeValue").gameObject;
				enchantRange.GetComponent<Text> ().text = _appraisementResultItemVO.lower_enchant_range.ToString () + "〜" + _appraisementResultItemVO.max_enchant_range.ToString ();

			}else {
				GameObject enchantRange = listItemTransform.FindDeep ("EnchantRangeValue").gameObject;
				enchantRange.GetComponent<Text> ().text = "ーー";
			}
		}
	}
}
