/*
 * Popup shown after a disenchant succeeds. It displays the removed enchantment's description and
 * keeps the updated equipment, icon textures and unit face, so the detail button can open a
 * DisenchantResultDetailWindow with them. Closing plays the close animation, and Dispose destroys
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
namespace Jalriren.SceneController{
	public class DisenchantResultWindow : WindowBase {

		[SerializeField]
		private GameObject _disenchantResultDetailWindowPrefab;
		
		private EquipmentVO _afterEquipmentVO;
		private Texture2D _equippingUnitTexture;
		private Jalriren.UI.EquipmentIconTextures _equipmentIconTextures;
		
		public void Initialize (EquipmentVO beforeEquipmentVO, EquipmentVO afterEquipmentVO, EnchantInfoVO enchantInfoVO, Jalriren.UI.EquipmentIconTextures equipmentIconTextures, Texture2D equippingUnitTexture = null) {
			_afterEquipmentVO = afterEquipmentVO;
			_equipmentIconTextures = equipmentIconTextures;
			_equippingUnitTexture = equippingUnitTexture;
			var descriptionText = gameObject.transform.FindDeep ("EnchantDescription", false).FindDeep ("Text", false).GetComponent <Text>();
			descriptionText.text = enchantInfoVO.description;
		}
		
		public void OnClickDetailButton () {
			// Each click creates a new detail window from the prefab, filled with the same stored
			// data.
			var window = Instantiate (_disenchantResultDetailWindowPrefab).GetComponent<DisenchantResultDetailWindow> ();
			window.Initialize (_afterEquipmentVO, _equipmentIconTextures, _equippingUnitTexture);
			WindowManager.OpenWithModal (window, true);
		}
		
		public void OnClickCloseButton () {
			AnimationClose ();
		}
		
		protected override void Dispose () {
			base.Dispose ();
			GameObject.Destroy (this.gameObject);
		}
		
	}
}
