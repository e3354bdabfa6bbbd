/*
 * ItemVO holds one item's data as public fields, plus integer codes for item types, inventory
 * tabs, experience attributes and stat-raising (doping) kinds. Read-only properties turn item_type
 * into a display label and into usability flags, and turn tab_type and code into list and icon
 * flags. The flags reading code compare it against codes held on App.core.gameInfoVO. Three static
 * comparers order items by name, so or item_type. copyFrom overwrites most fields from another
 * instance.
 */
using Jalriren.Core;

namespace Jalriren.VO
{
	public class ItemVO
	{
		/// <summary>
		/// Values for item_type; item_type_label, usable and usable_to_unit all switch on them.
		/// </summary>
		public const int ITEM_TYPE_HEAL_HP = 1;

		public const int ITEM_TYPE_HEAL_MP = 2;

		public const int ITEM_TYPE_ENCOUNT = 3;

		public const int ITEM_TYPE_ENCOUNT_RATIO = 4;

		public const int ITEM_TYPE_NAMED_ENCOUNT = 5;

		public const int ITEM_TYPE_HEAL_AP = 6;

		public const int ITEM_TYPE_RESURRECTION = 11;

		public const int ITEM_TYPE_JUMP = 12;

		public const int ITEM_TYPE_ANTIDOTE = 13;

		public const int ITEM_TYPE_ANTI_STINK = 16;

		public const int ITEM_TYPE_EXP_UP = 20;

		public const int ITEM_TYPE_PROFICIENT_EXP_UP = 21;

		public const int ITEM_TYPE_SHORTEN_LEAVE_HOME = 22;

		public const int ITEM_TYPE_FINISH_TRAINING = 25;

		public const int ITEM_TYPE_APPRAISEMENT = 50;

		public const int ITEM_TYPE_FISHBAIT = 60;

		public const int ITEM_TYPE_FISH = 70;

		public const int ITEM_TYPE_EQUIPMENT_MATERIAL = 80;

		public const int ITEM_TYPE_DOPING = 90;

		public const int ITEM_TYPE_DOPING_RANDOM = 91;

		/// <summary>Bread raises one stat by doping_type, like a doping item.</summary>
		public const int ITEM_TYPE_BREAD = ITEM_TYPE_DOPING;

		public const int ITEM_TYPE_EXP_JOB = 100;

		public const int ITEM_TYPE_EXP_MERIT = 101;

		public const int ITEM_TYPE_EXP_PROFICIENT = 105;

		public const int ITEM_TYPE_JOB_BOOK = 110;

		public const int ITEM_TYPE_SUMMON = 120;

		public const int ITEM_TYPE_RELEASE_LEVEL_CAP = 125;

		public const int ITEM_TYPE_SILVER_TICKET = 131;

		public const int ITEM_TYPE_GOLD_TICKET = 132;

		public const int ITEM_TYPE_RAINBOW_TICKET = 133;

		public const int ITEM_TYPE_INCREASE_ITEM = 150;

		public const int ITEM_TYPE_ENCHANT = 160;

		public const int ITEM_TYPE_RESET_PASSIVE = 170;

		public const int ITEM_TYPE_ITEM_PACK = 180;

		public const int ITEM_TYPE_ACQUIRE_BOOK = 190;

		public const int ITEM_TYPE_GARDEN_OBJECT = 200;

		public const int ITEM_TYPE_SOUL = 400;

		public const int ITEM_TYPE_FIELD_KEY = 500;

		public const int ITEM_TYPE_STAMP = 600;

		public const int ITEM_TYPE_SKIP_TICKET = 700;

		public const int ITEM_TYPE_OTHER = 999;

		/// <summary>
		/// Values for tab_type; is_exclusion_from_list treats any tab_type outside 1 to 6 as not
		/// belonging to a list.
		/// </summary>
		public const int TAB_TYPE_STRENGTHENING = 1;

		public const int TAB_TYPE_SKILL = 2;

		public const int TAB_TYPE_APPRAISEMENT = 3;

		public const int TAB_TYPE_DELIVERY = 4;

		public const int TAB_TYPE_MATERIAL = 5;

		public const int TAB_TYPE_ETC = 6;

		/// <summary>
		/// Offense and defense kinds, named like the exp_type field.
		/// </summary>
		public const int ITEM_EXP_TYPE_OFFENSE = 1;

		public const int ITEM_EXP_TYPE_DEFENSE = 2;

		/// <summary>
		/// The eight attribute numbers are 1, 2, 3, 10, 11, 12, 20 and 21; the doping attribute
		/// codes below follow this same order.
		/// </summary>
		public const int EXP_ATTR_1 = 1;

		public const int EXP_ATTR_2 = 2;

		public const int EXP_ATTR_3 = 3;

		public const int EXP_ATTR_10 = 10;

		public const int EXP_ATTR_11 = 11;

		public const int EXP_ATTR_12 = 12;

		public const int EXP_ATTR_20 = 20;

		public const int EXP_ATTR_21 = 21;

		/// <summary>
		/// Stat kinds for the doping_type field: 1 to 7 are base stats, and the attribute codes
		/// follow in blocks of ten.
		/// </summary>
		public const int DOPING_TYPE_HP = 1;

		public const int DOPING_TYPE_MP = 2;

		public const int DOPING_TYPE_STRENGTH = 3;

		public const int DOPING_TYPE_DEXTERITY = 4;

		public const int DOPING_TYPE_INTELLECT = 5;

		public const int DOPING_TYPE_AGILITY = 6;

		public const int DOPING_TYPE_MIND = 7;

		/// <summary>
		/// Offense attribute codes run 11 to 18 in EXP_ATTR order, so EXP_ATTR_10, the fourth
		/// attribute, becomes 14 rather than 20.
		/// </summary>
		public const int DOPING_TYPE_OFFENSE_ATTR_1 = 11;

		public const int DOPING_TYPE_OFFENSE_ATTR_2 = 12;

		public const int DOPING_TYPE_OFFENSE_ATTR_3 = 13;

		public const int DOPING_TYPE_OFFENSE_ATTR_10 = 14;

		public const int DOPING_TYPE_OFFENSE_ATTR_11 = 15;

		public const int DOPING_TYPE_OFFENSE_ATTR_12 = 16;

		public const int DOPING_TYPE_OFFENSE_ATTR_20 = 17;

		public const int DOPING_TYPE_OFFENSE_ATTR_21 = 18;

		/// <summary>
		/// Defense attribute codes follow the same order, starting at 21.
		/// </summary>
		public const int DOPING_TYPE_DEFENSE_ATTR_1 = 21;

		public const int DOPING_TYPE_DEFENSE_ATTR_2 = 22;

		public const int DOPING_TYPE_DEFENSE_ATTR_3 = 23;

		public const int DOPING_TYPE_DEFENSE_ATTR_10 = 24;

		public const int DOPING_TYPE_DEFENSE_ATTR_11 = 25;

		public const int DOPING_TYPE_DEFENSE_ATTR_12 = 26;

		public const int DOPING_TYPE_DEFENSE_ATTR_20 = 27;

		public const int DOPING_TYPE_DEFENSE_ATTR_21 = 28;

		/// <summary>
		/// Resistance attribute codes follow the same order, starting at 31.
		/// </summary>
		public const int DOPING_TYPE_RESISTANCE_ATTR_1 = 31;

		public const int DOPING_TYPE_RESISTANCE_ATTR_2 = 32;

		public const int DOPING_TYPE_RESISTANCE_ATTR_3 = 33;

		public const int DOPING_TYPE_RESISTANCE_ATTR_10 = 34;

		public const int DOPING_TYPE_RESISTANCE_ATTR_11 = 35;

		public const int DOPING_TYPE_RESISTANCE_ATTR_12 = 36;

		public const int DOPING_TYPE_RESISTANCE_ATTR_20 = 37;

		public const int DOPING_TYPE_RESISTANCE_ATTR_21 = 38;

		public int id;

		public string name;

		/// <summary>
		/// num is copied by copyFrom, while total_num is not.
		/// </summary>
		public int num;

		public int total_num;

		public int code;

		public string icon_path;

		/// <summary>
		/// so is the key that so_Ascending sorts on; copyFrom leaves it unchanged.
		/// </summary>
		public int so;

		public int collision;

		public int rarity;

		public int item_type;

		/// <summary>
		/// tab_type is read by is_exclusion_from_list and, through it, by is_not_show_max_icon;
		/// copyFrom does not copy it.
		/// </summary>
		public int tab_type;

		public int enchant_item_kind;

		public int limit_quantity;

		public bool appraisement_item;

		public bool tradable;

		public bool important_flg;

		public int buy_price;

		public int sell_price;

		public int active_ability_code;

		public bool garden_produceable;

		public string description;

		public bool trashable;

		public int exp_type;

		public int exp_attr;

		public int exp_value;

		public int recive_count;

		public int target_kind;

		public int hp;

		public int mp;

		public string effect;

		public BattleEffectVO battle_effect;

		public int action_for_garden_object;

		public int doping_type;

		public int item_index;

		public int drop_type;

		public bool is_wday_bonus;

		public int left_msec;

		public int recast_sec;

		public double expectation;

		public bool appraisementItemInBag;

		/// <summary>
		/// unit_id starts at -1, while the other int fields start at 0.
		/// </summary>
		public int unit_id = -1;

		public ItemVO()
		{
		}

		/// <summary>
		/// Builds the display category from item_type alone; several types share one text.
		/// </summary>
		public string item_type_label
		{
			get
			{
				string result = string.Empty;
				int num = this.item_type;
				// Types 1 to 6 are handled by switch cases and every other value by the if chain
				// under default.
				switch (num)
				{
				case 1:
					result = "薬品";
					break;
				case 2:
					result = "薬品";
					break;
				case 3:
					result = "その他";
					break;
				case 4:
					result = "その他";
					break;
				case 5:
					result = "その他";
					break;
				case 6:
					result = "行動力回復";
					break;
				default:
					if (num == 11)
					{
						result = "薬品";
					}
					else if (num == 12)
					{
						result = "その他";
					}
					else if (num == 13)
					{
						result = "薬品";
					}
					else if (num == 16)
					{
						result = "薬品";
					}
					else if (num == 20)
					{
						result = "取得経験値アップ";
					}
					else if (num == 21)
					{
						result = "取得熟練度アップ";
					}
					else if (num == 25)
					{
						result = "修業即終了";
					}
					else if (num == 50)
					{
						result = "未鑑定品";
					}
					else if (num == 70)
					{
						result = "魚";
					}
					else if (num == 80)
					{
						result = "強化素材";
					}
					else if (num == 90 || num == 91)
					{
						result = "秘薬";
					}
					else if (num == 100)
					{
						result = "経験値増加";
					}
					else if (num == 101)
					{
						result = "心技体ポイント増加";
					}
					else if (num == 105)
					{
						result = "熟練度増加";
					}
					else if (num == 110)
					{
						result = "転職許可証";
					}
					else if (num == 120)
					{
						result = "式姫の型紙";
					}
					else if (num == 125)
					{
						result = "その他";
					}
					else if (num == 150)
					{
						result = "その他";
					}
					else if (num == 160)
					{
						result = "付呪の勾玉";
					}
					else if (num == 180)
					{
						result = "福袋";
					}
					else if (num == 190)
					{
						result = "技・術の秘伝書";
					}
					else if (num == 200)
					{
						result = "庭の置物";
					}
					else if (num == 500)
					{
						result = "フィールド鍵アイテム";
					}
					else if (num == 131 || num == 132 || num == 133)
					{
						result = "特別な型紙";
					}
					else if (num == 600)
					{
						result = "スタンプ";
					}
					else if (num == 700)
					{
						result = "遠征スキップアイテム";
					}
					else if (num == 999)
					{
						result = "その他";
					}
					else
					{
						result = "その他";
					}
					break;
				}
				return result;
			}
		}

		/// <summary>
		/// usable is true for ten item types. The six types in usable_to_unit are among them, plus
		/// AP healing, both exp-up types and item packs. HP and MP healing types return false.
		/// </summary>
		public bool usable
		{
			get
			{
				switch (this.item_type)
				{
				case ITEM_TYPE_HEAL_AP:
				case ITEM_TYPE_EXP_UP:
				case ITEM_TYPE_PROFICIENT_EXP_UP:
				case ITEM_TYPE_DOPING:
				case ITEM_TYPE_DOPING_RANDOM:
				case ITEM_TYPE_EXP_JOB:
				case ITEM_TYPE_EXP_MERIT:
				case ITEM_TYPE_EXP_PROFICIENT:
				case ITEM_TYPE_ITEM_PACK:
				case ITEM_TYPE_ACQUIRE_BOOK:
					return true;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// usable_to_unit lists the types used on a unit: both doping types, the three experience
		/// types and ACQUIRE_BOOK. Every one of them also makes usable true.
		/// </summary>
		public bool usable_to_unit
		{
			get
			{
				switch (this.item_type)
				{
				case ITEM_TYPE_DOPING:
				case ITEM_TYPE_DOPING_RANDOM:
				case ITEM_TYPE_EXP_JOB:
				case ITEM_TYPE_EXP_MERIT:
				case ITEM_TYPE_EXP_PROFICIENT:
				case ITEM_TYPE_ACQUIRE_BOOK:
					return true;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// is_not_show_max_icon is true for items excluded from the tab lists. It is also true when
		/// code matches any of the eight codes on App.core.gameInfoVO, which is read on every call.
		/// </summary>
		public bool is_not_show_max_icon
		{
			get
			{
				return this.is_exclusion_from_list || this.code == App.core.gameInfoVO.license_cut_code || this.code == App.core.gameInfoVO.license_pierce_code || this.code == App.core.gameInfoVO.license_crush_code || this.code == App.core.gameInfoVO.license_shoot_code || this.code == App.core.gameInfoVO.license_magic_code || this.code == App.core.gameInfoVO.license_heal_code || this.code == App.core.gameInfoVO.carrier_one_code || this.code == App.core.gameInfoVO.carrier_two_code;
			}
		}

		/// <summary>
		/// A default tab_type of 0 yields true, as does any value above 6.
		/// </summary>
		public bool is_exclusion_from_list
		{
			get
			{
				int num = this.tab_type;
				return num != 1 && num != 2 && num != 3 && num != 4 && num != 5 && num != 6;
			}
		}

		/// <summary>
		/// important_item is a property wrapper over important_flg with no other logic, so both
		/// names read and write the same state.
		/// </summary>
		public bool important_item
		{
			get
			{
				return this.important_flg;
			}
			set
			{
				this.important_flg = value;
			}
		}

		/// <summary>
		/// Collapses string.Compare's result to -1, 0 or 1. The comparison is culture-sensitive,
		/// and a null name sorts before any non-null name.
		/// </summary>
		public static int name_Ascending(ItemVO x, ItemVO y)
		{
			int num = string.Compare(x.name, y.name);
			int result;
			if (num == 0)
			{
				result = 0;
			}
			else if (num < 0)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// so_Ascending compares so directly and returns -1, 0 or 1, so it cannot overflow.
		/// </summary>
		public static int so_Ascending(ItemVO x, ItemVO y)
		{
			int result;
			if (x.so < y.so)
			{
				result = -1;
			}
			else if (x.so > y.so)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// item_type_Ascending orders by the sign of the difference; for example, item types 90 and
		/// 100 give -10, so the doping item sorts first.
		/// </summary>
		public static int item_type_Ascending(ItemVO x, ItemVO y)
		{
			return x.item_type - y.item_type;
		}

		/// <summary>
		/// copyFrom assigns the listed fields from a_vo, which must be non-null. total_num, so,
		/// rarity, tab_type, exp_attr, exp_value, recive_count, unit_id and some other fields keep
		/// this instance's values. battle_effect is assigned, not cloned.
		/// </summary>
		public void copyFrom(ItemVO a_vo)
		{
			this.id = a_vo.id;
			this.name = a_vo.name;
			this.num = a_vo.num;
			this.code = a_vo.code;
			this.collision = a_vo.collision;
			this.icon_path = a_vo.icon_path;
			this.item_type = a_vo.item_type;
			this.enchant_item_kind = a_vo.enchant_item_kind;
			this.limit_quantity = a_vo.limit_quantity;
			this.appraisement_item = a_vo.appraisement_item;
			this.tradable = a_vo.tradable;
			this.important_flg = a_vo.important_flg;
			this.buy_price = a_vo.buy_price;
			this.sell_price = a_vo.sell_price;
			this.action_for_garden_object = a_vo.action_for_garden_object;
			this.garden_produceable = a_vo.garden_produceable;
			this.description = a_vo.description;
			this.trashable = a_vo.trashable;
			this.exp_type = a_vo.exp_type;
			this.target_kind = a_vo.target_kind;
			this.hp = a_vo.hp;
			this.mp = a_vo.mp;
			this.effect = a_vo.effect;
			this.battle_effect = a_vo.battle_effect;
			this.doping_type = a_vo.doping_type;
			this.item_index = a_vo.item_index;
			this.left_msec = a_vo.left_msec;
			this.expectation = a_vo.expectation;
		}
	}
}
