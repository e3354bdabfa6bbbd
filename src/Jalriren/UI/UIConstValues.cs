/*
 * Holds shared UI constants: integer ids for status categories, status display modes and two
 * carousel tab sets, plus packed color values that other UI code turns into Colors with
 * Utils.ConvertHexToColor.
 */
using UnityEngine;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class UIConstValues
	{
		/// <summary>
		/// Built when the class loads, from the uint constants below, in this order: dark at index
		/// 0, then cut, pierce, crush, shoot, magic and heal at 1 to 6. It is static readonly
		/// rather than const because Color is a struct and cannot be a compile-time constant.
		/// </summary>
		public static readonly Color[] COLOR_JOB = { Utils.ConvertHexToColor(COLOR_DARK), Utils.ConvertHexToColor(COLOR_CUT), Utils.ConvertHexToColor(COLOR_PIERCE), Utils.ConvertHexToColor(COLOR_CRUSH), Utils.ConvertHexToColor(COLOR_SHOOT), Utils.ConvertHexToColor(COLOR_MAGIC), Utils.ConvertHexToColor(COLOR_HEAL) };
		/// <summary>
		/// Each status type id is paired with the display label declared right after it.
		/// </summary>
		public const int STATUS_TYPE_BASE = 0;
		public const string STATUS_TYPE_BASE_LABEL = "基本能力";
		public const int STATUS_TYPE_OFFENSE = 1;
		public const string STATUS_TYPE_OFFENSE_LABEL = "攻撃";
		public const int STATUS_TYPE_DEFENSE = 2;
		public const string STATUS_TYPE_DEFENSE_LABEL = "防御";

		public const int STATUS_DISPLAY_TYPE_TOTAL = 0;
		public const int STATUS_DISPLAY_TYPE_BONUS = 1;
		public const int STATUS_DISPLAY_TYPE_MERIT = 2;

		/// <summary>
		/// Indices 0 to 5 for the equipment carousel. The next group reuses the same numbers, so
		/// the two groups address different carousels and must not be mixed.
		/// </summary>
		public const int CAROUSEL_INDEX_WEAPON = 0;
		public const int CAROUSEL_INDEX_SHIELD = 1;
		public const int CAROUSEL_INDEX_ARMOR = 2;
		public const int CAROUSEL_INDEX_ARM = 3;
		public const int CAROUSEL_INDEX_LOWERPART = 4;
		public const int CAROUSEL_INDEX_ACCESSORY = 5;

		public const int CAROUSEL_INDEX_HEAL = 0;
		public const int CAROUSEL_INDEX_STRENGTHENING = 1;
		public const int CAROUSEL_INDEX_APPRAISEMENT = 2;
		public const int CAROUSEL_INDEX_DERIVERY = 3;
		public const int CAROUSEL_INDEX_MATERIAL = 4;
		public const int CAROUSEL_INDEX_ETC = 5;

		public const uint COLOR_BG_UNIT_TRAVELING = 0x4DE070FF;
		public const uint COLOR_BG_UNIT_DEFAULT = 0xF5E778FF;
		public const uint COLOR_BG_UNIT_RETURNABLE = 0xFFA6ECFF;
		public const uint COLOR_DARK = 0x4C4C4CFF;
		public const uint COLOR_SOFT_DARK = 0xC0C0C0FF;
		public const uint COLOR_PINK_DARK = 0xD35986FF;
		public const uint COLOR_ERROR_RED = 0xFF4E4EFF;
		public const uint COLOR_ATTENTION_YELLOW = 0xFFFC00FF;
		public const uint COLOR_STATUS_UP = 0x38FF41FF;
		public const uint COLOR_STATUS_DOWN = 0xFF414EFF;
		public const uint COLOR_SKILL_ADD = 0xE46CFFFF;
		public const uint COLOR_TEXT_OUTLINE_RED = 0x9D03107F;
		public const uint COLOR_TEXT_OUTLINE_GREEN = 0x0254287F;
		public const uint COLOR_TEXT_OUTLINE_ORANGE = 0xB300247F;
		public const uint COLOR_TEXT_OUTLINE_BLUE = 0x294E937F;
		public const uint COLOR_TEXT_OUTLINE_OCHER = 0x764A237F;


		public const uint COLOR_CUT = 0xEC260BFF;
		public const uint COLOR_PIERCE = 0x1FAF45FF;
		public const uint COLOR_CRUSH = 0xFEB230FF;
		public const uint COLOR_SHOOT = 0xC4F96AFF;
		public const uint COLOR_MAGIC = 0xEBA0FFFF;
		public const uint COLOR_HEAL = 0xA7C3FCFF;
		public const uint COLOR_NARRATION = 0x323C82FF;
	}
}
