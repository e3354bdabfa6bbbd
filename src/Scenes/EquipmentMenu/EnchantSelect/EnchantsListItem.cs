/*
 * One row of an equipment's enchant list. An empty slot shows an enchant button and a greyed icon;
 * a filled slot shows its description and a remove button. Clicks are forwarded through public
 * delegates that the owner assigns.
 */
using UnityEngine;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine.UI;
using System;
using Jalriren.UI;

namespace Scenes.EquipmentMenu.EnchantSelect
{
	public class EnchantsListItem : MonoBehaviour
	{
		[SerializeField]
		private Text _descriptionText;

		[SerializeField]
		private Image _enchantIconImage;

		private int _indexInList;

		private EnchantInfoVO _enchantInfoVO;

		[SerializeField]
		private ColorOutlinedTextButton _enchantButton;

		[SerializeField]
		private ColorOutlinedTextButton _disEnchantButton;

		public Action onClickEnchantButton;

		public Action<EnchantInfoVO, int> onClickDisEnchantButton;

		void Awake()
		{
			// The delegates are read at click time and null-checked, so they can be assigned after
			// Awake or left unset.
			_enchantButton.onClick.AddListener(() =>
				{
					if(onClickEnchantButton != null)
						onClickEnchantButton();
				});
			_disEnchantButton.onClick.AddListener(() =>
				{
					// Passes the values stored by the most recent SetData.
					if(onClickDisEnchantButton != null)
						onClickDisEnchantButton(_enchantInfoVO, _indexInList);
				});

		}

		public void SetData(EnchantInfoVO enchantInfoVO, int index)
		{
			_enchantInfoVO = enchantInfoVO;
			_indexInList = index;
			// A null enchant means an empty slot; exactly one of the two buttons ends up active.
			bool enchantButtonActive = _enchantInfoVO == null;
			if (!enchantButtonActive)
			{
				_descriptionText.text = enchantInfoVO.description;
				_enchantIconImage.color = Color.white;
			}
			else 
			{
				_descriptionText.text = string.Empty;
				_enchantIconImage.color = Utils.ConvertHexToColor(0x4c4c4cffu);
			}
			_enchantButton.gameObject.SetActive(enchantButtonActive);
			_disEnchantButton.gameObject.SetActive(!enchantButtonActive);
		}
	}
}
