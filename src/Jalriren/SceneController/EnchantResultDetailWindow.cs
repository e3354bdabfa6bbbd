/*
 * Detail view after an enchant that lists the equipment's earlier enchant lines and then the newly
 * gained enchant, marked as new. Initialize keeps the earlier equipment and the new enchant. The
 * resulting equipment goes to the base class's SetData.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine.UI;
using System.IO;

namespace Jalriren.SceneController
{
	public class EnchantResultDetailWindow : EquipmentDetailWindowBase
	{
		private EquipmentVO _beforeEquipmentVO;
		private EnchantInfoVO _enchantInfoVO;
		private EquipmentVO beforeEquipmentVO
		{
			set
			{
				_beforeEquipmentVO = value;
			}
		}
		private EnchantInfoVO enchantInfoVO
		{
			set
			{
				_enchantInfoVO = value;
			}
		}

		public void Initialize(EquipmentVO beforeEquipmentVO, 
		                       EquipmentVO afterEquipmentVO, 
		                       EnchantInfoVO enchantInfoVO,
		                       EquipmentIconTextures equipmentIconTextures,
		                       Texture2D equippingUnitTexture = null
		                       )
		{
			// The list override below reads both of these fields, so they have to be set before it
			// runs.
			_enchantInfoVO = enchantInfoVO;
			_beforeEquipmentVO = beforeEquipmentVO;
			SetData(afterEquipmentVO, equipmentIconTextures, equippingUnitTexture);
		}

		protected override void InstantiateEnchantTextsListItems ()
		{
			ClearAllEnchantInfo();
			// Each line of the earlier description becomes one list item, so a two-line
			// description gives two items, and the new enchant then makes three.
			StringReader sr = new StringReader(_beforeEquipmentVO.enchant_description);
			string readLine;
			while((readLine = sr.ReadLine()) != null)
			{
				var enchantTextListItem = Instantiate(_enchantTextListItemPrefab);
				enchantTextListItem.FindDeep("Text").GetComponent<Text>().text = readLine;
				enchantTextListItem.SetParent(_descriptionAndEnchantTextListGO.transform, false);
			}

			// The new enchant is always appended last, with its NewCherry child switched on.
			var newEnchantTextListItem = Instantiate(_enchantTextListItemPrefab);
			newEnchantTextListItem.FindDeep("Text").GetComponent<Text>().text = _enchantInfoVO.description;
			newEnchantTextListItem.FindDeep("NewCherry", true).SetActive(true);
			newEnchantTextListItem.SetParent(_descriptionAndEnchantTextListGO.transform, false);
		}
	}
}
