/*
 * Holds one equipment item's identity, owner, master text, prices, requirements, enchant data and
 * stat modifiers, plus category codes for each slot. AbleToEnchant answers from the slot number in
 * type alone. Copy overwrites this instance from another one, GetEquipmentStatus reads one stat by
 * its field name given as a string, and SetEnchantParams adds enchant bonuses onto the stats in
 * place. Copy and GetEquipmentStatus work on the same fields that SetEnchantParams changes. After
 * enchanting, those fields no longer hold base values, and a second call adds the bonuses again.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class EquipmentVO 
    {
        /// <summary>
        /// Weapon category codes, with 0 meaning no category; the shield, armor, arm and lower-part
        /// groups below start at 1 and have no zero entry.
        /// </summary>
        public const int WEAPON_EQUIPMENT_TYPE_NONE  = 0;
        public const int WEAPON_EQUIPMENT_TYPE_SORD  = 1;
        public const int WEAPON_EQUIPMENT_TYPE_SPEAR = 2;
        public const int WEAPON_EQUIPMENT_TYPE_AXE   = 3;
        public const int WEAPON_EQUIPMENT_TYPE_BOW   = 4;
        public const int WEAPON_EQUIPMENT_TYPE_MAGIC = 5;

        /// <summary>
        /// The same number means different things per slot: 1 is heavy for shields but light for
        /// armor, arms and lower parts, so a category code only has meaning together with its slot.
        /// </summary>
        public const int SHIELD_EQUIPMENT_TYPE_HEAVY = 1;
        public const int SHIELD_EQUIPMENT_TYPE_LIGHT = 2;

        public const int ARMOR_EQUIPMENT_TYPE_LIGHT = 1;
        public const int ARMOR_EQUIPMENT_TYPE_HEAVY = 2;
        public const int ARMOR_EQUIPMENT_TYPE_CLOTH = 3;

        public const int ARM_EQUIPMENT_TYPE_LIGHT = 1;
        public const int ARM_EQUIPMENT_TYPE_HEAVY = 2;
        public const int ARM_EQUIPMENT_TYPE_CLOTH = 3;

        public const int LOWER_PART_EQUIPMENT_TYPE_LIGHT = 1;
        public const int LOWER_PART_EQUIPMENT_TYPE_HEAVY = 2;
        public const int LOWER_PART_EQUIPMENT_TYPE_CLOTH = 3;

        /// <summary>
        /// Equipment slots stored in type (the same numbers as GameInfoVO.ITEM_EQUIP_TYPE_*); the
        /// arm and lower-part slots are also called others 1 and 2.
        /// </summary>
        public const int TYPE_WEAPON    = GameInfoVO.ITEM_EQUIP_TYPE_WEAPON;
        public const int TYPE_SHIELD    = GameInfoVO.ITEM_EQUIP_TYPE_SHIELD;
        public const int TYPE_ARMOR     = GameInfoVO.ITEM_EQUIP_TYPE_ARMOR;
        public const int TYPE_OTHERS1   = GameInfoVO.ITEM_EQUIP_TYPE_ARM;
        public const int TYPE_OTHERS2   = GameInfoVO.ITEM_EQUIP_TYPE_LOWER_PART;
        public const int TYPE_ACCESSORY = GameInfoVO.ITEM_EQUIP_TYPE_ACCESSORY;
        /// <summary>
        /// Each member takes the value of the matching TYPE_ constant, so an int type can be cast
        /// to EquipmentType and back without translation.
        /// </summary>
        public enum EquipmentType { Weapon = TYPE_WEAPON, Shield = TYPE_SHIELD, Armor = TYPE_ARMOR, Arm = TYPE_OTHERS1, LowerPart = TYPE_OTHERS2, Accessory = TYPE_ACCESSORY }

        /// <summary>アイテムの固有ID</summary>
        public int id;
        /// <summary>このアイテムを表すプレイヤーID</summary>
        public int player_id;
        /// <summary>このアイテムを表すユニットID</summary>
        public int unit_id;
        /// <summary>アイテム自体の種類を判別するためのコード</summary>
        public int code;
        /// <summary>アイテムの名前</summary>
        public string name;
        /// <summary>アイテムの画像</summary>
        public string icon_path;
        /// <summary>
        /// Slot number, comparable with the TYPE_ constants and EquipmentType; AbleToEnchant
        /// switches on it with literal values.
        /// </summary>
        public int type;
        public string equipment_type_label;
        /// <summary>
        /// Category code within the slot; no method in this class reads it, and its meaning depends
        /// on which slot group above applies.
        /// </summary>
        public int equipment_type;
        public int weapon_attribute;
        public bool tradable;
        public bool trashable;
        /// <summary>装備品の詳細</summary>
        public string description;

        /// <summary>
        /// Copy carries over none of rarity, sort_order or the enchant count, range, combo and list
        /// fields that follow. Among these only enchant_description is copied, so a copied object
        /// keeps its own earlier values for the rest.
        /// </summary>
        public int rarity;
        public int sort_order;
        public int enchant_count;
        public int max_enchant_count;
        public int lower_enchant_range;
        public int max_enchant_range;
        public int limit_enchant_count;
        public bool enchant_combo;
        /// <summary>
        /// The constructor does not create this list, so it stays null until assigned.
        /// </summary>
        public List<EnchantInfoVO> enchant_infoVOs;
        public string enchant_description;
        /// <summary>ユニット情報</summary>
        public EquipmentUnitInfoVO unit_info;

        /// <summary>買値</summary>
        public int buy_price;
        /// <summary>売値</summary>
        public int sell_price;

        /// <summary>装備できる腕力</summary>
        public int require_strength;
        /// <summary>装備できる知力</summary>
        public int require_intellect;
        /// <summary>増加HP</summary>
        public int hp;
        /// <summary>増加MP</summary>
        public int mp;
        /// <summary>能力：腕力</summary>
        public int strength;
        /// <summary>能力：知力</summary>
        public int intellect;
        /// <summary>能力：素早さ</summary>
        public int agility;
        /// <summary>能力：器用さ</summary>
        public int dexterity;
        /// <summary>能力：精神力</summary>
        public int mind;
        /// <summary>攻撃力補正：物理攻撃</summary>
        public int offense_attr1;
        /// <summary>攻撃力補正：魔法攻撃</summary>
        public int offense_attr2;
        /// <summary>攻撃力補正：回復</summary>
        public int offense_attr3;
        /// <summary>攻撃力補正：剣属性</summary>
        public int offense_attr10;
        /// <summary>攻撃力補正：槍属性</summary>
        public int offense_attr11;
        /// <summary>攻撃力補正：弓属性</summary>
        public int offense_attr12;
        /// <summary>攻撃力補正：地属性</summary>
        public int offense_attr20;
        /// <summary>攻撃力補正：天属性</summary>
        public int offense_attr21;
        /// <summary>防御力補正：物理攻撃</summary>
        public int defense_attr1;
        /// <summary>防御力補正：魔法攻撃</summary>
        public int defense_attr2;
        /// <summary>防御力補正：回復</summary>
        public int defense_attr3;
        /// <summary>防御力補正：剣属性</summary>
        public int defense_attr10;
        /// <summary>防御力補正：槍属性</summary>
        public int defense_attr11;
        /// <summary>防御力補正：弓属性</summary>
        public int defense_attr12;
        /// <summary>防御力補正：地属性</summary>
        public int defense_attr20;
        /// <summary>防御力補正：天属性</summary>
        public int defense_attr21;
        /// <summary>耐性補正：物理攻撃</summary>
        public int resistance_attr1;
        /// <summary>耐性補正：魔法攻撃</summary>
        public int resistance_attr2;
        /// <summary>耐性補正：回復</summary>
        public int resistance_attr3;
        /// <summary>耐性補正：剣属性</summary>
        public int resistance_attr10;
        /// <summary>耐性補正：槍属性</summary>
        public int resistance_attr11;
        /// <summary>耐性補正：弓属性</summary>
        public int resistance_attr12;
        /// <summary>耐性補正：地属性</summary>
        public int resistance_attr20;
        /// <summary>耐性補正：天属性</summary>
        public int resistance_attr21;

        /// <summary>
        /// Leaves every field at its default: numbers 0, flags false, and strings, unit_info and
        /// enchant_infoVOs null.
        /// </summary>
        public EquipmentVO()
        {
        }
        
        /// <summary>
        /// Returns true only when type is 1, 2 or 6; 3, 5 and any other value, including 0 on a new
        /// object, return false.
        /// </summary>
        public bool AbleToEnchant()
        {
            switch(this.type) {
                case 1:
                    return true;
                case 2:
                    return true;
                case 6:
                    return true;
                case 3:
                    return false;
                case 5:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Overwrites this object's fields with those of a_equipmentVO, sharing the same string
        /// instances; a null argument throws NullReferenceException at the first read. Stats are
        /// assigned, not added, so copying after SetEnchantParams replaces any enchanted values
        /// with the source's.
        /// </summary>
        public void Copy(EquipmentVO a_equipmentVO)
        {
            this.id = a_equipmentVO.id;
            this.player_id = a_equipmentVO.player_id;
            this.unit_id = a_equipmentVO.unit_id;
            this.code = a_equipmentVO.code;
            this.name = a_equipmentVO.name;
            this.icon_path = a_equipmentVO.icon_path;
            this.type = a_equipmentVO.type;
            this.equipment_type_label =  a_equipmentVO.equipment_type_label;
            this.equipment_type = a_equipmentVO.equipment_type;
            this.weapon_attribute = a_equipmentVO.weapon_attribute;
            this.tradable = a_equipmentVO.tradable;
            this.trashable = a_equipmentVO.trashable;
            this.description = a_equipmentVO.description;
            this.enchant_description = a_equipmentVO.enchant_description;
            // The source's unit_info reference is not taken over: an existing instance here is
            // reused and filled through its own Copy, a new one is made only when this object has
            // none, and a null source clears it.
            if (a_equipmentVO.unit_info != null) {
                if (this.unit_info == null) {
                    this.unit_info = new EquipmentUnitInfoVO();
                }
                this.unit_info.Copy(a_equipmentVO.unit_info);
            } else {
                this.unit_info = null;
            }
            this.buy_price = a_equipmentVO.buy_price;
            this.sell_price = a_equipmentVO.sell_price;
            this.require_strength = a_equipmentVO.require_strength;
            this.require_intellect = a_equipmentVO.require_intellect;
            this.hp = a_equipmentVO.hp;
            this.mp = a_equipmentVO.mp;
            this.strength = a_equipmentVO.strength;
            this.intellect = a_equipmentVO.intellect;
            this.agility = a_equipmentVO.agility;
            this.dexterity = a_equipmentVO.dexterity;
            this.mind = a_equipmentVO.mind;
            this.offense_attr1 = a_equipmentVO.offense_attr1;
            this.offense_attr2 = a_equipmentVO.offense_attr2;
            this.offense_attr3 = a_equipmentVO.offense_attr3;
            this.offense_attr10 = a_equipmentVO.offense_attr10;
            this.offense_attr11 = a_equipmentVO.offense_attr11;
            this.offense_attr12 = a_equipmentVO.offense_attr12;
            this.offense_attr20 = a_equipmentVO.offense_attr20;
            this.offense_attr21 = a_equipmentVO.offense_attr21;
            this.defense_attr1 = a_equipmentVO.defense_attr1;
            this.defense_attr2 = a_equipmentVO.defense_attr2;
            this.defense_attr3 = a_equipmentVO.defense_attr3;
            this.defense_attr10 = a_equipmentVO.defense_attr10;
            this.defense_attr11 = a_equipmentVO.defense_attr11;
            this.defense_attr12 = a_equipmentVO.defense_attr12;
            this.defense_attr20 = a_equipmentVO.defense_attr20;
            this.defense_attr21 = a_equipmentVO.defense_attr21;
            this.resistance_attr1 = a_equipmentVO.resistance_attr1;
            this.resistance_attr2 = a_equipmentVO.resistance_attr2;
            this.resistance_attr3 = a_equipmentVO.resistance_attr3;
            this.resistance_attr10 = a_equipmentVO.resistance_attr10;
            this.resistance_attr11 = a_equipmentVO.resistance_attr11;
            this.resistance_attr12 = a_equipmentVO.resistance_attr12;
            this.resistance_attr20 = a_equipmentVO.resistance_attr20;
            this.resistance_attr21 = a_equipmentVO.resistance_attr21;
        }
        
        /// <summary>
        /// Finds a stat by exact, case-sensitive comparison of its field name; HP, MP, the five
        /// abilities and the 24 attribute modifiers can be read, but prices and requirements
        /// cannot. An unknown name or null gives 0, which looks the same as a stat that really is
        /// 0: "strength" returns strength, while "Strength" returns 0.
        /// </summary>
        public int GetEquipmentStatus(string name)
        {
            int amount = 0;
            if (name == "hp") {
                amount = hp;
            } else if (name == "mp") {
                amount = mp;
            } else if (name == "strength") {
                amount = strength;
            } else if (name == "intellect") {
                amount = intellect;
            } else if (name == "agility") {
                amount = agility;
            } else if (name == "dexterity") {
                amount = dexterity;
            } else if (name == "mind") {
                amount = mind;
            } else if (name == "offense_attr1") {
                amount = offense_attr1;
            } else if (name == "offense_attr2") {
                amount = offense_attr2;
            } else if (name == "offense_attr3") {
                amount = offense_attr3;
            } else if (name == "offense_attr10") {
                amount = offense_attr10;
            } else if (name == "offense_attr11") {
                amount = offense_attr11;
            } else if (name == "offense_attr12") {
                amount = offense_attr12;
            } else if (name == "offense_attr20") {
                amount = offense_attr20;
            } else if (name == "offense_attr21") {
                amount = offense_attr21;
            } else if (name == "defense_attr1") {
                amount = defense_attr1;
            } else if (name == "defense_attr2") {
                amount = defense_attr2;
            } else if (name == "defense_attr3") {
                amount = defense_attr3;
            } else if (name == "defense_attr10") {
                amount = defense_attr10;
            } else if (name == "defense_attr11") {
                amount = defense_attr11;
            } else if (name == "defense_attr12") {
                amount = defense_attr12;
            } else if (name == "defense_attr20") {
                amount = defense_attr20;
            } else if (name == "defense_attr21") {
                amount = defense_attr21;
            } else if (name == "resistance_attr1") {
                amount = resistance_attr1;
            } else if (name == "resistance_attr2") {
                amount = resistance_attr2;
            } else if (name == "resistance_attr3") {
                amount = resistance_attr3;
            } else if (name == "resistance_attr10") {
                amount = resistance_attr10;
            } else if (name == "resistance_attr11") {
                amount = resistance_attr11;
            } else if (name == "resistance_attr12") {
                amount = resistance_attr12;
            } else if (name == "resistance_attr20") {
                amount = resistance_attr20;
            } else if (name == "resistance_attr21") {
                amount = resistance_attr21;
            }
            return amount;
        }

        /// <summary>
        /// Adds HP, MP, the five abilities and all 24 offense, defense and resistance modifiers of
        /// every entry onto this object's own fields. It does not reset them first and does not
        /// touch enchant_count. Example: strength 10 with two entries of strength 3 becomes 16, and
        /// calling again with the same list makes it 22. An empty list changes nothing; a null list
        /// throws when enumerated.
        /// </summary>
        public void SetEnchantParams(List<DetailStatusesVO> enchant_paramsVOs)
        {
            foreach(DetailStatusesVO enchant_paramsVO in enchant_paramsVOs) {
                this.hp += enchant_paramsVO.hp;
                this.mp += enchant_paramsVO.mp;
                this.strength += enchant_paramsVO.strength;
                this.intellect += enchant_paramsVO.intellect;
                this.agility += enchant_paramsVO.agility;
                this.dexterity += enchant_paramsVO.dexterity;
                this.mind += enchant_paramsVO.mind;
                this.	offense_attr1 += enchant_paramsVO.	offense_attr1;
                this.	offense_attr2 += enchant_paramsVO.	offense_attr2;
                this.	offense_attr3 += enchant_paramsVO.	offense_attr3;
                this.	offense_attr10 += enchant_paramsVO.	offense_attr10;
                this.	offense_attr11 += enchant_paramsVO.	offense_attr11;
                this.	offense_attr12 += enchant_paramsVO.	offense_attr12;
                this.	offense_attr20 += enchant_paramsVO.	offense_attr20;
                this.	offense_attr21 += enchant_paramsVO.	offense_attr21;
                this.	defense_attr1 += enchant_paramsVO.	defense_attr1;
                this.	defense_attr2 += enchant_paramsVO.	defense_attr2;
                this.	defense_attr3 += enchant_paramsVO.	defense_attr3;
                this.	defense_attr10 += enchant_paramsVO.	defense_attr10;
                this.	defense_attr11 += enchant_paramsVO.	defense_attr11;
                this.	defense_attr12 += enchant_paramsVO.	defense_attr12;
                this.	defense_attr20 += enchant_paramsVO.	defense_attr20;
                this.	defense_attr21 += enchant_paramsVO.	defense_attr21;
                this.	resistance_attr1 += enchant_paramsVO.	resistance_attr1;
                this.	resistance_attr2 += enchant_paramsVO.	resistance_attr2;
                this.	resistance_attr3 += enchant_paramsVO.	resistance_attr3;
                this.	resistance_attr10 += enchant_paramsVO.	resistance_attr10;
                this.	resistance_attr11 += enchant_paramsVO.	resistance_attr11;
                this.	resistance_attr12 += enchant_paramsVO.	resistance_attr12;
                this.	resistance_attr20 += enchant_paramsVO.	resistance_attr20;
                this.	resistance_attr21 += enchant_paramsVO.	resistance_attr21;
            }
        }
    }
}
