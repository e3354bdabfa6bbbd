/*
 * Mirrors ActiveAbility.TARGET_TYPE member for member, so a target kind cast through int from one
 * enum to the other keeps its name and meaning.
 */
namespace Jalriren.Battle.Solo
{
	/// <summary>Target kinds of the solo battle engine (the values of ActiveAbility.target_kind).</summary>
	public class TargetConst
	{
		public enum TARGET_TYPE
		{
			/// <summary>
			/// Each value is taken from ActiveAbility.TARGET_TYPE instead of being written out, so
			/// renumbering that enum renumbers this one too.
			/// </summary>
			ally_one = (int)ActiveAbility.TARGET_TYPE.ally_one,
			ally_party = (int)ActiveAbility.TARGET_TYPE.ally_party,
			ally_all = (int)ActiveAbility.TARGET_TYPE.ally_all,
			ally_self = (int)ActiveAbility.TARGET_TYPE.ally_self,
			ally_dead = (int)ActiveAbility.TARGET_TYPE.ally_dead,
			ally_all_dead = (int)ActiveAbility.TARGET_TYPE.ally_all_dead,
			enemy_one = (int)ActiveAbility.TARGET_TYPE.enemy_one,
			enemy_all = (int)ActiveAbility.TARGET_TYPE.enemy_all,
		}
	}
}
