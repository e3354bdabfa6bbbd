/*
 * Result popup shown after an enchant. It displays the gained enchant's description and keeps the
 * before and after equipment, textures and callback so a detail view can be opened from it.
 * Closing hands the after equipment to the caller's callback, then plays the close animation;
 * disposal destroys the window object.
 */
using System;
using UnityEngine;
using Jalriren.VO;
using UnityEngine.UI;
using Jalriren.UI;
using UnityEngine.EventSystems;

namespace Jalriren.SceneController
{
	public class EnchantResultWindow : WindowBase
	{
		private EnchantInfoVO _enchantInfoVO;
		private EquipmentVO _beforeEquipmentVO;
		private EquipmentVO _afterEquipmentVO;
		private Action<EquipmentVO> _onCloseButtonClickCallBack;
		private Texture2D _equippingUnitTexture;
		private EquipmentIconTextures _equipmentIconTextures;

		[SerializeField]
		private GameObject _enchantResultDetailWindowPrefab;

		public void Initialize(EquipmentVO beforeEquipmentVO, 
		                       EquipmentVO afterEquipmentVO, 
		                       EnchantInfoVO enchantInfoVO, 
		                       Action<EquipmentVO> onCloseButtonClickCallBack,
		                       EquipmentIconTextures equipmentIconTextures,
		                       Texture2D equippingUnitTexture = null
		                       )
		{
			_beforeEquipmentVO = beforeEquipmentVO;
			_afterEquipmentVO = afterEquipmentVO;
			_enchantInfoVO = enchantInfoVO;
			_onCloseButtonClickCallBack = onCloseButtonClickCallBack;
			_equippingUnitTexture = equippingUnitTexture;
			_equipmentIconTextures = equipmentIconTextures;
			// The text is found by searching for EnchantDescription and then its Text child, so
			// both names must exist in the prefab.
			var enchantDescription = transform.FindDeep("EnchantDescription").FindDeep("Text").GetComponent<Text>();
			enchantDescription.text = enchantInfoVO.description;
		}

		public void OnClickDetailButton()
		{
			// Each press builds a new detail window from the prefab and passes on the stored data
			// as it is.
			EnchantResultDetailWindow enchantResultDetailWindow = Instantiate(_enchantResultDetailWindowPrefab).GetComponent<EnchantResultDetailWindow>();
			enchantResultDetailWindow.Initialize(_beforeEquipmentVO, _afterEquipmentVO, _enchantInfoVO, _equipmentIconTextures, _equippingUnitTexture);
			WindowManager.OpenWithModal(enchantResultDetailWindow);
		}

		public void OnClickCloseButton()
		{
			// The callback is optional; a null one is skipped and the window still closes.
			if (_onCloseButtonClickCallBack != null)
				_onCloseButtonClickCallBack(_afterEquipmentVO);
			AnimationClose();
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy(gameObject);
		}
	}
}
