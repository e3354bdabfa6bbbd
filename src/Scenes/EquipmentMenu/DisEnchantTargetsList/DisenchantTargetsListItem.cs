/*
 * Button row for one enchantment in the disenchant list. It stores the enchantment and its index
 * and shows the description. On click it passes both to the onClick delegate set by the owner, and
 * SetSelectedColor tints the star image with a fixed color when selected and white otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
namespace Scenes.EquipmentMenu.DisEnchantTargetsList{
	public class DisenchantTargetsListItem : MonoBehaviour {
		
		public Action<EnchantInfoVO, int> onClick;
		
		private int _indexInList;
		private EnchantInfoVO _enchantInfoVO;
		
		public void Awake () {
			var button = transform.GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener (() => {
				// onClick must be assigned before the first click, as it is called without a null
				// check.
				onClick (_enchantInfoVO, _indexInList);
			});
		}
		
		public void SetData (EnchantInfoVO enchantInfoVO, int index) {
			_enchantInfoVO = enchantInfoVO;
			_indexInList = index;
			var descriptionText = transform.FindDeep ("DescriptionText", false).GetComponent <Text>();
			descriptionText.text = enchantInfoVO.description;
		}
		
		public void SetSelectedColor (bool selected) {
			var targetImage = transform.FindDeep ("EnchantStar", false).GetComponent <Image>();
			if (selected) {
				targetImage.color = Jalriren.Util.Utils.ConvertHexToColor (0x4c4c4cff);
			} else {
				targetImage.color = Color.white;
			}
		}
		
	}
}
