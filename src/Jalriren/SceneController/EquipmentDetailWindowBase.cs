/*
 * Fills an equipment detail window from an EquipmentVO. SetData picks the title icon and heading
 * from the equipment type, rebuilds the description and enchant list under the scroll content
 * object, then hands the data to the EquipmentInfoGameObject under the info wrapper. Awake must
 * run first because it caches both of those objects. Later calls can swap the shown equipment or
 * the equipping-unit icon without rebuilding the list, and closing destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Jalriren.UI;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class EquipmentDetailWindowBase : WindowBase
	{
		public Transform _enchantTextListItemPrefab;
		public Texture2D _weaponIconTexture;
		public Texture2D _shieldIconTexture;
		public Texture2D _armorIconTexture;
		public Texture2D _armIconTexture;
		public Texture2D _lowerPartIconTexture;
		public Texture2D _accessoryIconTexture;

		protected EquipmentVO _equipmentVO;
		protected EquipmentIconTextures  _equipmentIconTextures;
		protected GameObject  _equipmentInfoGO;
		protected GameObject  _descriptionAndEnchantTextListGO;

		protected override void Awake ()
		{
			base.Awake ();

			_equipmentInfoGO = transform.FindDeep("EquipmentInfoWrapper",false);
			_descriptionAndEnchantTextListGO = transform.FindDeep("DescriptionAndEnchantTextList",false).FindDeep("Content",false);

		}

		public void SetData(EquipmentVO equipmentVO, EquipmentIconTextures equipmentIconTextures, Texture2D equippingUnitTexture=null)
		{
			_equipmentVO = equipmentVO;
			_equipmentIconTextures = equipmentIconTextures;

			RawImage titleIcon = this.transform.FindDeep("TitleGroup",true).FindDeep("Icon",false).GetComponent<RawImage>();
			Text  titleText = this.transform.FindDeep("TitleGroup",true).FindDeep("Title",false).GetComponent<Text>();

			// Types 1 to 6 each select an icon and heading; any other value leaves whatever the
			// prefab or an earlier call set.
			if (equipmentVO.type == 1) {
				titleIcon.texture = this._weaponIconTexture;
				titleText.text = "武器の詳細";
			} else if (equipmentVO.type == 2) {
				titleIcon.texture = this._shieldIconTexture;
				titleText.text = "装備(頭)の詳細";
			} else if (equipmentVO.type == 3) {
				titleIcon.texture = this._armorIconTexture;
				titleText.text = "装備(体)の詳細";
			} else if (equipmentVO.type == 4) {
				titleIcon.texture = this._armIconTexture;
				titleText.text = "装備(手)の詳細";
			} else if (equipmentVO.type == 5) {
				titleIcon.texture = this._lowerPartIconTexture;
				titleText.text = "装備(足)の詳細";
			} else if (equipmentVO.type == 6) {
				titleIcon.texture = this._accessoryIconTexture;
				titleText.text = "装飾の詳細";
			}
		
			SetDescriptionTextsListItems ();
			InstantiateEnchantTextsListItems ();

			SetCurrentEquipment (null);

			this._equipmentInfoGO.GetComponent<EquipmentInfoGameObject> ().SetData(_equipmentVO, _equipmentIconTextures, equippingUnitTexture);

		}

		public void SetCurrentEquipmentInfo(EquipmentVO equipmentVO, Texture2D equippingUnitTexture)
		{
			this._equipmentVO = equipmentVO;
			// Passes no icon textures here, and the stored _equipmentIconTextures field is left as
			// it was.
			this._equipmentInfoGO.GetComponent<EquipmentInfoGameObject> ().SetData(equipmentVO, null, equippingUnitTexture);
		}

		public void SetEquippingUnitIcon(Texture2D equippingUnitTexture=null){
			this._equipmentInfoGO.GetComponent<EquipmentInfoGameObject> ().SetEquippingUnitIcon(_equipmentVO,equippingUnitTexture);
		}

		public void SetCurrentEquipment(Texture2D equippingUnitTexture=null)
		{

		}

		/// <summary>
		/// An empty description hides the text object. Otherwise every ideographic (U+3000) and
		/// ASCII space becomes a line break, so "Sharp blade" shows as two lines.
		/// </summary>
		void SetDescriptionTextsListItems(){
			GameObject descriptionTextGO = _descriptionAndEnchantTextListGO.FindDeep("DescriptionText",true);
			if (_equipmentVO.description == string.Empty) {
				descriptionTextGO.SetActive (false);
			} else {
				descriptionTextGO.SetActive (true);

				Text descriptionText = descriptionTextGO.GetComponent<Text> ();

				var buf = _equipmentVO.description.Replace("\u3000","\n");
				buf = buf.Replace(" ","\n");

				descriptionText.text = buf;
			}
		}

		protected virtual void InstantiateEnchantTextsListItems()
		{
			ClearAllEnchantInfo ();

			// Each line of the enchant text becomes one list item, so "A\nB" yields two items and
			// an empty string yields none. Old items are cleared first so repeated calls do not
			// stack.
			StringReader stringReader = new StringReader(this._equipmentVO.enchant_description);
			string enchantText;
			while ( ( enchantText = stringReader.ReadLine() ) != null ){
				Transform listItem = Transform.Instantiate(this._enchantTextListItemPrefab);
				listItem.FindDeep("Text",false).GetComponent<Text>().text = enchantText;
				listItem.SetParent(this._descriptionAndEnchantTextListGO.transform,false);
			}
		}

		/// <summary>
		/// Removes every child of the list content except the one named DescriptionText, which
		/// SetDescriptionTextsListItems reuses rather than recreates.
		/// </summary>
		protected void ClearAllEnchantInfo(){
			foreach (Transform child in this._descriptionAndEnchantTextListGO.transform) {

				if (child.name==("DescriptionText")) {

				} else {
					GameObject.Destroy (child.gameObject);
				}

			}
		}

		public void OnClickCloseButton () {

			AnimationClose();

		}

		protected override void Dispose()
		{
			base.Dispose();

			GameObject.Destroy(this.gameObject);
		}

	}

}
