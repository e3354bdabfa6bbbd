/*
 * Draws an equipment slot from three images: a rarity frame, a type icon and the background on
 * this object itself. Awake resolves the images by name, so it must run before SetEquipmentIcon.
 * SetEquipmentIcon hides the frame and the icon when there is no equipment or no texture set.
 * Otherwise it enables both, lets SetRarityIconAndBack pick the frame and background by rarity,
 * and lets SetIcon pick the icon by equipment type and subtype.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;
using Jalriren.VO;

namespace Jalriren.UI
{
    public class EquipmentIcon : MonoBehaviour
    {

        Image _rarityIcon;          //武具のレアリティ、装備品の外枠画像
        Image _icon;                //武具の種類を示すアイコン
        Image _back;                //装備品の背景画像

        private void Awake()
        {
            // The frame and the icon are searched by name below this object; the background Image
            // is the one on this GameObject itself.
            _rarityIcon = transform.FindDeep("RarityIcon", true).GetComponent<Image>();
            _icon =transform.FindDeep("Icon", true).GetComponent<Image>();
            _back = GetComponent<Image>();
        }
	
        public void SetEquipmentIcon(EquipmentVO equipmentVO, EquipmentIconTextures textures)
        {
            if (_rarityIcon == null || _icon == null || _back == null)
            {
                Debug.logger.LogError("Error", "Please Fix EquipmentIcon");
            }

            //データが無い場合、一番咲くのレアリティを持つ武具のアイコン描画+フチ描画を行い、描画を隠す
            if (equipmentVO == null|| textures == null)
            {
                //Initialize
                _icon.enabled = false;
                _rarityIcon.enabled = false;

                //フチを描画
                if (textures != null)
                {
                    // With textures but no equipment, the background becomes the common one; with
                    // no textures, it keeps its previous sprite.
                    _back.sprite = textures._bgCommon;
                }
            }
            //データが有る場合、ライブラリに記述してある情報を元に一致するアイコンを描画
            else
            {
                //Activate
                _icon.enabled = true;
                // Both images are enabled again here because the empty branch disables them and
                // the same slot may later show an item.
                _rarityIcon.enabled = true;

                //フチアイコンの指定
                SetRarityIconAndBack(equipmentVO.rarity,textures);
			
                //武器アイコンの指定
                SetIcon(equipmentVO, textures);
            }
		
        }
        //レアリティアイコン背景画像
        void SetRarityIconAndBack(int rarity, EquipmentIconTextures textures)
        {
            // Each rarity value maps to one frame and background pair from the texture set.
            switch (rarity)
            {
                //コモン
                case (int)EQUIPMENT_OBJECT_RARITY.COMMON:
                    // Each case sets both sprites together, so the frame and the background always
                    // come from the same rarity tier.
                    _rarityIcon.sprite = textures._iconCommon;
                    _back.sprite = textures._bgCommon;
                    break;
                //アンコモン
                case (int)EQUIPMENT_OBJECT_RARITY.UN_COMMON:
                    _rarityIcon.sprite = textures._iconUnCommon;
                    _back.sprite = textures._bgUnCommon;
                    break;
                //レア
                case (int)EQUIPMENT_OBJECT_RARITY.RARE:
                    _rarityIcon.sprite = textures._iconRare;
                    _back.sprite = textures._bgRare;
                    break;
                //スーパーレア
                case (int)EQUIPMENT_OBJECT_RARITY.SUPER_RARE:
                    _rarityIcon.sprite = textures._iconSuperRare;
                    _back.sprite = textures._bgSuperRare;
                    break;
                //ウルトラレア
                case (int)EQUIPMENT_OBJECT_RARITY.ULTRA_RARE:
                    _rarityIcon.sprite = textures._iconUltraRare;
                    _back.sprite = textures._bgUltraRare;
                    break;

                //それ以外
                default:
                    // Any rarity outside the five known values is drawn with the ultra-rare frame
                    // and background.
                    _rarityIcon.sprite = textures._iconUltraRare;
                    _back.sprite = textures._bgUltraRare;
                    break;
            }
        }
        //装備種類アイコン
        void SetIcon(EquipmentVO equipmentVO, EquipmentIconTextures textures)
        {
            // The outer switch chooses the equipment category and the inner switch compares
            // equipment_type against that category's own enum, so the same number can mean
            // different subtypes in different categories.
            switch (equipmentVO.type)
            {
                //武器
                case (int)EQUIPMENT_TYPE.WEAPON:
                    // Weapons use WEAPON_TYPE, and shields, armor, arm and lower slots each use
                    // their own subtype enum; armor, arm and lower slots include a CLOTH variant
                    // that shields lack.
                    switch (equipmentVO.equipment_type)
                    {
                        case (int)WEAPON_TYPE.SWORD:
                            _icon.sprite = textures._sword;
                            break;
                        case (int)WEAPON_TYPE.SPEAR:
                            _icon.sprite = textures._spear;
                            break;
                        case (int)WEAPON_TYPE.AXE:
                            _icon.sprite = textures._axe;
                            break;
                        case (int)WEAPON_TYPE.BOW:
                            _icon.sprite = textures._bow;
                            break;
                        case (int)WEAPON_TYPE.MAGIC:
                            _icon.sprite = textures._magic;
                            break;
                    }
                    // A subtype not listed for its category leaves _icon.sprite unchanged, so the
                    // icon keeps whatever sprite it had before this call; the same holds for an
                    // unknown category.
                    break;
                //盾
                case (int)EQUIPMENT_TYPE.SHIELD:
                    switch (equipmentVO.equipment_type)
                    {
                        case (int)SHIELD_TYPE.HEAVY:
                            _icon.sprite = textures._shieldHeavy;
                            break;
                        case (int)SHIELD_TYPE.LIGHT:
                            _icon.sprite = textures._shieldLight;
                            break;
                    }
                    break;
                //体装備
                case (int)EQUIPMENT_TYPE.ARMOR:
                    switch (equipmentVO.equipment_type)
                    {
                        case (int)ARMOR_TYPE.HEAVY:
                            _icon.sprite = textures._armorHeavy;
                            break;
                        case (int)ARMOR_TYPE.LIGHT:
                            _icon.sprite = textures._armorLight;
                            break;
                        case (int)ARMOR_TYPE.CLOTH:
                            _icon.sprite = textures._armorCloth;
                            break;
                    }
                    break;
                //腕装備
                case (int)EQUIPMENT_TYPE.ARM:
                    switch (equipmentVO.equipment_type)
                    {
                        case (int)ARM_TYPE.HEAVY:
                            _icon.sprite = textures._armHeavy;
                            break;
                        case (int)ARM_TYPE.LIGHT:
                            _icon.sprite = textures._armLight;
                            break;
                        case (int)ARM_TYPE.CLOTH:
                            _icon.sprite = textures._armCloth;
                            break;
                    }
                    break;
                //足装備
                case (int)EQUIPMENT_TYPE.LOWER:
                    switch (equipmentVO.equipment_type)
                    {
                        case (int)LOWER_TYPE.HEAVY:
                            _icon.sprite = textures._lowerHeavy;
                            break;
                        case (int)LOWER_TYPE.LIGHT:
                            _icon.sprite = textures._lowerLight;
                            break;
                        case (int)LOWER_TYPE.CLOTH:
                            _icon.sprite = textures._lowerCloth;
                            break;
                    }
                    break;
                //アクセサリ
                case (int)EQUIPMENT_TYPE.ACCESSORY:
                    // Accessories use a single sprite and ignore equipment_type.
                    _icon.sprite = textures._accessory;
                    break;
            }
        }
    }
}
