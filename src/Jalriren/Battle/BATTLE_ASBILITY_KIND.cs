using Jalriren.VO;

namespace Jalriren.Battle
{
	/// <summary>Ability kinds the battle units check among their buffs.</summary>
	public static class BATTLE_ASBILITY_KIND
	{
		public const int TAUNT = ActiveAbilityDef.ABILITY_KIND_TAUNT;
	}
}
