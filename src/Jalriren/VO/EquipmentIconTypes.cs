namespace Jalriren.VO
{
    // Enum names of the equipment numbers that EquipmentIcon switches on; each value is the
    // EquipmentVO / GameInfoVO constant of the same meaning.

    /// <summary>Slot of an equipment (EquipmentVO.type).</summary>
    public enum EQUIPMENT_TYPE
    {
        WEAPON = EquipmentVO.TYPE_WEAPON,
        SHIELD = EquipmentVO.TYPE_SHIELD,
        ARMOR = EquipmentVO.TYPE_ARMOR,
        ARM = EquipmentVO.TYPE_OTHERS1,
        LOWER = EquipmentVO.TYPE_OTHERS2,
        ACCESSORY = EquipmentVO.TYPE_ACCESSORY,
    }

    /// <summary>Weapon kind (equipment_type of a weapon).</summary>
    public enum WEAPON_TYPE
    {
        SWORD = EquipmentVO.WEAPON_EQUIPMENT_TYPE_SORD,
        SPEAR = EquipmentVO.WEAPON_EQUIPMENT_TYPE_SPEAR,
        AXE = EquipmentVO.WEAPON_EQUIPMENT_TYPE_AXE,
        BOW = EquipmentVO.WEAPON_EQUIPMENT_TYPE_BOW,
        MAGIC = EquipmentVO.WEAPON_EQUIPMENT_TYPE_MAGIC,
    }

    public enum SHIELD_TYPE
    {
        HEAVY = EquipmentVO.SHIELD_EQUIPMENT_TYPE_HEAVY,
        LIGHT = EquipmentVO.SHIELD_EQUIPMENT_TYPE_LIGHT,
    }

    public enum ARMOR_TYPE
    {
        LIGHT = EquipmentVO.ARMOR_EQUIPMENT_TYPE_LIGHT,
        HEAVY = EquipmentVO.ARMOR_EQUIPMENT_TYPE_HEAVY,
        CLOTH = EquipmentVO.ARMOR_EQUIPMENT_TYPE_CLOTH,
    }

    public enum ARM_TYPE
    {
        LIGHT = EquipmentVO.ARM_EQUIPMENT_TYPE_LIGHT,
        HEAVY = EquipmentVO.ARM_EQUIPMENT_TYPE_HEAVY,
        CLOTH = EquipmentVO.ARM_EQUIPMENT_TYPE_CLOTH,
    }

    public enum LOWER_TYPE
    {
        LIGHT = EquipmentVO.LOWER_PART_EQUIPMENT_TYPE_LIGHT,
        HEAVY = EquipmentVO.LOWER_PART_EQUIPMENT_TYPE_HEAVY,
        CLOTH = EquipmentVO.LOWER_PART_EQUIPMENT_TYPE_CLOTH,
    }

    /// <summary>Rarity 1 to 5, as the item icon textures count it.</summary>
    public enum EQUIPMENT_OBJECT_RARITY
    {
        COMMON = 1,
        UN_COMMON = 2,
        RARE = 3,
        SUPER_RARE = 4,
        ULTRA_RARE = 5,
    }
}
