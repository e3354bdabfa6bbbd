namespace Jalriren.VO
{
    /// <summary>
    /// Equipment slot names used by ProductionProxy (the values of EquipmentVO.type).
    /// </summary>
    public class Constant
    {
        public class Equipment
        {
            public enum Type
            {
                WEAPON = EquipmentVO.TYPE_WEAPON,
                SHIELD = EquipmentVO.TYPE_SHIELD,
                ARMOR = EquipmentVO.TYPE_ARMOR,
                ARM = EquipmentVO.TYPE_OTHERS1,
                LOWERPART = EquipmentVO.TYPE_OTHERS2,
                ACCESSORY = EquipmentVO.TYPE_ACCESSORY,
            }
        }
    }
}
