/*
 * Holds the BGM track names as string constants, each equal to its own identifier, and gathers all
 * 32 of them into one static array so callers can use a single constant directly or iterate over
 * every track.
 */
using UnityEngine;

/// <summary>
///  BGMName.names に全部の BGM 名が入っています
///  </summary>
public class BGMName {
	/// <summary>
	/// Entries are in alphabetical order and refer to the constants below; because those are
	/// compile-time constants, the array gets their values even though they are declared after it.
	/// A new track needs both a constant and an entry here, or it will be left out of names.
	/// </summary>
	public static readonly string[] names = new string[] {
		battle01,
		battle02,
		battle03,
		battle04,
		battle05,
		battle06,
		battle09,
		battle14,
		battle19,
		charamake,
		dungeon05a,
		dungeon05b,
		ev_crisis01,
		ev_funny01,
		ev_kindly01,
		ev_kindly02,
		ev_peaceful01,
		ev_sneak01,
		ev_strange01,
		home,
		home_browser_version,
		map_hasu,
		map_jinjya,
		map_ousyuu,
		map_setsugen,
		map_suruga,
		map_tanbo,
		map_umi,
		opening_short,
		result_win,
		summon,
		worldmap,
	};

	/// <summary>
	/// Each value spells its own identifier, e.g. map_umi holds "map_umi".
	/// </summary>
	public const string battle01 = "battle01";
	public const string battle02 = "battle02";
	public const string battle03 = "battle03";
	public const string battle04 = "battle04";
	public const string battle05 = "battle05";
	public const string battle06 = "battle06";
	public const string battle09 = "battle09";
	public const string battle14 = "battle14";
	public const string battle19 = "battle19";
	public const string charamake = "charamake";
	public const string dungeon05a = "dungeon05a";
	public const string dungeon05b = "dungeon05b";
	public const string ev_crisis01 = "ev_crisis01";
	public const string ev_funny01 = "ev_funny01";
	public const string ev_kindly01 = "ev_kindly01";
	public const string ev_kindly02 = "ev_kindly02";
	public const string ev_peaceful01 = "ev_peaceful01";
	public const string ev_sneak01 = "ev_sneak01";
	public const string ev_strange01 = "ev_strange01";
	public const string home = "home";
	public const string home_browser_version = "home_browser_version";
	public const string map_hasu = "map_hasu";
	public const string map_jinjya = "map_jinjya";
	public const string map_ousyuu = "map_ousyuu";
	public const string map_setsugen = "map_setsugen";
	public const string map_suruga = "map_suruga";
	public const string map_tanbo = "map_tanbo";
	public const string map_umi = "map_umi";
	public const string opening_short = "opening_short";
	public const string result_win = "result_win";
	public const string summon = "summon";
	public const string worldmap = "worldmap";
}
