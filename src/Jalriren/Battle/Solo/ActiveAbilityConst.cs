using Jalriren.VO;

namespace Jalriren.Battle.Solo
{
	/// <summary>
	/// Names the solo battle engine uses for the ability kinds of ActiveAbilityDef and for the
	/// bonus attributes.
	/// </summary>
	public class ActiveAbilityConst
	{
		public enum ABILITY_KIND
		{
			attack = ActiveAbilityDef.ABILITY_KIND_ATTACK,
			resist = ActiveAbilityDef.ABILITY_KIND_TOLERANCE,
			heal = ActiveAbilityDef.ABILITY_KIND_HEAL,
			drain = ActiveAbilityDef.ABILITY_KIND_DRAIN,
			target_ratio = ActiveAbilityDef.ABILITY_KIND_PROVOKE,
			regene = ActiveAbilityDef.ABILITY_KIND_REGEN,
			speed = ActiveAbilityDef.ABILITY_KIND_HASTE,
			counter = ActiveAbilityDef.ABILITY_KIND_COUNTER,
			offense = ActiveAbilityDef.ABILITY_KIND_OFFENSE,
			resurrection = ActiveAbilityDef.ABILITY_KIND_RAISE,
			poison = ActiveAbilityDef.ABILITY_KIND_POISON,
			detoxify = ActiveAbilityDef.ABILITY_KIND_DETOXIFY,
			stun = ActiveAbilityDef.ABILITY_KIND_STUN,
			cure_stink = ActiveAbilityDef.ABILITY_KIND_CURE_STINK,
			berserker = ActiveAbilityDef.ABILITY_KIND_BERSERKER,
			taunt = ActiveAbilityDef.ABILITY_KIND_TAUNT,
			skin = ActiveAbilityDef.ABILITY_KIND_SKIN,
			revive = ActiveAbilityDef.ABILITY_KIND_REVIVE,
			refresh = ActiveAbilityDef.ABILITY_KIND_REFRESH,
			anti_regene = ActiveAbilityDef.ABILITY_KIND_ANTI_REGENE,
			physic_drain = ActiveAbilityDef.ABILITY_KIND_BLOODBUS,
			protect = ActiveAbilityDef.ABILITY_KIND_PROTECT,
			critical_up = ActiveAbilityDef.ABILITY_KIND_CRITICAL_UP,
			/// <summary>The kind whose bonus1 is a critical ratio (ten per mille per point).</summary>
			CRITICAL_UP_RATIO = critical_up,
			hp_burst = ActiveAbilityDef.ABILITY_KIND_HP_BURST,
			dual_ability = ActiveAbilityDef.ABILITY_KIND_DUAL_ABILITY,
			resist_and_taunt = ActiveAbilityDef.ABILITY_KIND_RESIST_AND_TAUNT,
			resist_and_protect = ActiveAbilityDef.ABILITY_KIND_RESIST_AND_PROTECT,
			speed_and_attack = ActiveAbilityDef.ABILITY_KIND_SPEED_AND_ATTACK,
		}

		/// <summary>The eight attributes; the name is the stat suffix ("attr1" → total_offense_attr1).</summary>
		public enum BONUS_ATTRIBUTE
		{
			attr1 = 1,
			attr2 = 2,
			attr3 = 3,
			attr10 = 10,
			attr11 = 11,
			attr12 = 12,
			attr20 = 20,
			attr21 = 21,
		}
	}
}
