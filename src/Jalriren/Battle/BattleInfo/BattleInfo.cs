/*
 * Plain data classes with public fields that describe battle events and unit state, with no
 * behaviour except Effect.Copy. Each field starts at 0, false or null, so a missing value reads as
 * one of those.
 */
using System.Collections.Generic;

namespace Jalriren.Battle.BattleInfo {
	public abstract class InfoBase {
		/// <summary>
		/// Inherited by ActionInfo, HotDotInfo and HpBurstInfo.
		/// </summary>
		public int battle_message_id = 0;
	}

	public class ActionInfo : InfoBase {
		public ActionDetail action = null;
		public List<Unit> targets = null;
		public Unit actor = null;
		public List<Item> items = null;
	}

	public class HotDotInfo : InfoBase {
		public int value = 0;
		public Unit actor = null;
	}

	public class HpBurstInfo : InfoBase {
		public int value = 0;
		public Unit actor = null;
		public string ability_name = null;
	}

	public class NextAutoTargetInfo {
		public int player_id = 0;
		public int target_index = 0;
	}

	public class SyncItemInfo {
		public int player_id = 0;
		public List<Item> items = null;
	}

    public class PlayerDetail {
		public int player_id = 0;
		public int party_index = 0;
		public int target_index = 0;
		public string party_type = null;
		public string name = null;
		public bool waiting = false;
		public bool knockback = false;
		public int in_out_status = 0;
		public List<Unit> units = null;
		public List<Item> items = null;
	}

	public class ActionDetail {
		public string action = null;
		public string name = null;
		public int code = 0;
		public int kind = 0;
		public int ability_kind = 0;
		public bool magic_flg = false;
		public int target_kind = 0;
		public bool use_sp = false;
		public bool stance = false;
	}

    /// <summary>
    /// pos and hate_unit_id have no initializer but still start at 0, like the other int fields.
    /// </summary>
    public class Unit {
		public int unit_type = 0;
		public int id = 0;
		public int battle_index = 0;
		public int party_index = 0;
		public int until_next_turn = 0;
		public int atb_total_msec = 0;
		public int real_hp = 0;
		public int real_mp = 0;
		public int max_hp = 0;
		public int max_mp = 0;
		public int sp = 0;
		public List<Buff> buffs = null;
		public List<Ability> ability_info = null;
		public List<Effect> effect_infos = null;
		public int pos;
		public int hate_unit_id;
	}

	public class Ability {
		public int code = 0;
		public int left_msec = 0;

		public Ability() {
		}

		public Ability(int code, int left_msec) {
			this.code = code;
			this.left_msec = left_msec;
		}
	}

	public class Effect {
		public string effect_name = null;
		public List<int> hp_value = null;
		public List<int> mp_value = null;
		public int hp_type = 0;
		public int mp_type = 0;
		public string name = null;
		public int ability_kind = 0;
		public bool critical = false;
		public bool miss = false;

		/// <summary>
		/// Copies field by field; hp_value and mp_value are assigned by reference, so editing
		/// either list through the copy also changes the source.
		/// </summary>
		public static Effect Copy(Effect fromEffect) {
			Effect toEffect = new Effect();
			toEffect.hp_value = fromEffect.hp_value;
			toEffect.mp_value = fromEffect.mp_value;
			toEffect.effect_name = fromEffect.effect_name;
			toEffect.hp_type = fromEffect.hp_type;
			toEffect.mp_type = fromEffect.mp_type;
			toEffect.name = fromEffect.name;
			toEffect.ability_kind = fromEffect.ability_kind;
			toEffect.critical = fromEffect.critical;
			toEffect.miss = fromEffect.miss;
			return toEffect;
		}
	}

	public class Item {
		public int code = 0;
		public int left_msec = 0;
		public int num = 0;
		/// <summary>
		/// Nullable, so an item can have no unit id at all, which is different from an id of 0.
		/// </summary>
		public int? unit_id = null;
	}

	/// <summary>
	/// BattleBuffFrame reads start to add or remove an icon, buff to pick the buff or debuff list,
	/// and ability_kind with attr to find the same icon; level and actor are not used there.
	/// </summary>
	public class Buff {
		public int ability_kind = 0;
		public bool start = false;
		public bool buff = false;
		public int attr = 0;
		public int level = 0;
		public Unit actor = null;
	}

	public class Knockback {
		public PlayerDetail player_info = null;
		public int enemy_battle_index;
		public int hate_top_unit_id;
	}

	public class MessageNotify {
		public int player_id = 0;
		public List<int> notify = null;
	}

	public class FailedInfo {
		public Unit actor = null;
		public string rejected_cmd = null;
		public string message = null;
	}

	public class StancePrepareInfo {
		public int battle_index = 0;
		public string name = null;
		public List<int> share_targets = null;
	}
}
