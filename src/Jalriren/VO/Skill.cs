/*
 * Each constant here is the matching GameInfoVO or ActiveAbilityDef value, except
 * TargetKind.RECAST, so a kind read from an ability can be compared against these names directly;
 * Skill holds only the two nested sets.
 */
namespace Jalriren.VO
{
	/// <summary>
	/// Names the skill icons use for the target kinds (GameInfoVO.TARGET_KIND_*) and the ability
	/// kinds (ActiveAbilityDef.ABILITY_KIND_*) of an ability.
	/// </summary>
	public class Skill
	{
		public static class TargetKind
		{
			public const int ALLY_ONE = GameInfoVO.TARGET_KIND_ALLY_ONE;
			public const int ALLY_PARTY = GameInfoVO.TARGET_KIND_ALLY_PARTY;
			public const int ALLY_ALL = GameInfoVO.TARGET_KIND_ALLY_ALL;
			public const int ALLY_SELF = GameInfoVO.TARGET_KIND_ALLY_SELF;
			/// <summary>The one kind between ALLY_SELF and the dead-ally kinds that has no GameInfoVO name.</summary>
			public const int RECAST = 5;
			/// <summary>
			/// OWN_ONE and OWN_ALL take the dead-ally target kinds, one dead ally and all dead
			/// allies.
			/// </summary>
			public const int OWN_ONE = GameInfoVO.TARGET_KIND_ALLY_DEAD;
			public const int OWN_ALL = GameInfoVO.TARGET_KIND_ALLY_ALL_DEAD;
			public const int ENEMY_ONE = GameInfoVO.TARGET_KIND_ENEMY_ONE;
			public const int ENEMY_ALL = GameInfoVO.TARGET_KIND_ENEMY_ALL;
		}

		/// <summary>
		/// AbilityKind.RECAST takes ABILITY_KIND_NONE and is a separate constant from
		/// TargetKind.RECAST, which is the literal 5, so the two names are not interchangeable.
		/// </summary>
		public static class AbilityKind
		{
			public const int RECAST = ActiveAbilityDef.ABILITY_KIND_NONE;
			public const int DAMAGE_ENEMY = ActiveAbilityDef.ABILITY_KIND_ATTACK;
			/// <summary>
			/// Many names here differ from the ActiveAbilityDef name they take: BUFF is the
			/// tolerance kind, DEBUFF_REGION the taunt kind, BARRIER the skin kind and DEBUFF the
			/// bind kind.
			/// </summary>
			public const int BUFF = ActiveAbilityDef.ABILITY_KIND_TOLERANCE;
			public const int HEAL = ActiveAbilityDef.ABILITY_KIND_HEAL;
			public const int ABSORPTION = ActiveAbilityDef.ABILITY_KIND_DRAIN;
			public const int PROVOCATION = ActiveAbilityDef.ABILITY_KIND_PROVOKE;
			public const int REGEN = ActiveAbilityDef.ABILITY_KIND_REGEN;
			public const int QUICK = ActiveAbilityDef.ABILITY_KIND_HASTE;
			public const int COUNTER = ActiveAbilityDef.ABILITY_KIND_COUNTER;
			public const int OFFENCE = ActiveAbilityDef.ABILITY_KIND_OFFENSE;
			public const int REBIRTH = ActiveAbilityDef.ABILITY_KIND_RAISE;
			public const int POISON = ActiveAbilityDef.ABILITY_KIND_POISON;
			public const int BUFF_CANCEL = ActiveAbilityDef.ABILITY_KIND_DETOXIFY;
			public const int STUN = ActiveAbilityDef.ABILITY_KIND_STUN;
			public const int STINK = ActiveAbilityDef.ABILITY_KIND_STINK;
			public const int BERSERKER = ActiveAbilityDef.ABILITY_KIND_BERSERKER;
			public const int SILENCE = ActiveAbilityDef.ABILITY_KIND_SILENCE;
			public const int DEBUFF_REGION = ActiveAbilityDef.ABILITY_KIND_TAUNT;
			public const int BARRIER = ActiveAbilityDef.ABILITY_KIND_SKIN;
			public const int RECIPROCATE = ActiveAbilityDef.ABILITY_KIND_REVIVE;
			public const int MP_RECOVER = ActiveAbilityDef.ABILITY_KIND_REFRESH;
			public const int DEBUFF = ActiveAbilityDef.ABILITY_KIND_BIND;
			public const int REGEN_CONTROL = ActiveAbilityDef.ABILITY_KIND_ANTI_REGENE;
			public const int DAMAGE_DIRECT = ActiveAbilityDef.ABILITY_KIND_BLOODBUS;
			public const int PROTECT = ActiveAbilityDef.ABILITY_KIND_PROTECT;
			public const int DEBUFF_DEFENSE = ActiveAbilityDef.ABILITY_KIND_WEAKEN;
			/// <summary>
			/// CRITICAL is the last kind named; an ActiveAbilityDef kind not listed here has no
			/// icon name in this class.
			/// </summary>
			public const int CRITICAL = ActiveAbilityDef.ABILITY_KIND_CRITICAL_UP;
		}
	}
}
