/*
 * Describes one shop entry with its money and power prices.
 */
namespace Jalriren.VO
{
	public class ItemShopItemVO
	{
        /// <summary>
        /// These codes have the same numbers as GameInfoVO.ITEM_EQUIP_TYPE_*, so values from either
        /// set compare equal.
        /// </summary>
        public const int	ITEM_TYPE_WEAPON		=	1;		// 武器
        public const int	ITEM_TYPE_SHIELD		=	2;		// 盾
        public const int	ITEM_TYPE_ARMOR			=	3;		// 鎧
        public const int	ITEM_TYPE_ARM			=	4;		// 腰
        public const int	ITEM_TYPE_LOWER_PART	=	5;		// 脚
        public const int	ITEM_TYPE_ACCESSORY		=	6;		// アクセサリー
        public const int	ITEM_TYPE_ITEM			=	7;		// アイテム

        public int		shop_item_code;
		public int		npc_code;
		public int item_type;
		public ItemVO	itemVO;			// 装備品以外のアイテム
		public EquipmentVO	equipmentVO;	// 装備品のアイテム
		public int money_price;
		public int power_price;
	}
}
