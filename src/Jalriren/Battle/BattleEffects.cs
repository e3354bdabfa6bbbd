/*
 * Keeps a list of BattleEffect entries, each linking an effect name to a MovieClipAsset and to a
 * sound name of se_ plus that name. Load adds each distinct effect named by player, party and
 * enemy units, and LoadOtherEffect adds the fixed names. Both must run after
 * BattleAssets.LoadAssetBundle has cached effect_chip_path plus each name, because Initialize
 * reads that object directly and calls GetComponent on it.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.Battle {
	public class BattleEffects {
		List<BattleEffect> _list = new List<BattleEffect>();
		public readonly string[] effectNames = { "00_enemystance", "00_magic", "00_ws", "hp_auto_recovery", "mp_auto_recovery" };

		public void Load(BattleVO battleVO) {
			if(battleVO == null) {
				throw new System.Exception("[BattleEffects.Load] battle == null");
			}

			if(battleVO.p_battle_unitVOs != null) {
				battleVO.p_battle_unitVOs.ForEach(LoadUnitAssets);
			}

			if(battleVO.battle_partyVOs != null) {
				foreach(BattlePartyVO p in battleVO.battle_partyVOs) {
					p.unitVOs.ForEach(LoadUnitAssets);
				}
			}

			battleVO.p_battle_unitVOs.ForEach(LoadUnitAssets);

			if(battleVO.enemy_unitVOs != null) {
				battleVO.enemy_unitVOs.ForEach(LoadUnitAssets);
			}
		}

		/// <summary>
		/// Unlike LoadUnitAssets this skips the Find check, so a second call adds more entries and
		/// Find returns the earliest.
		/// </summary>
		public void LoadOtherEffect() {
			foreach(string effectName in effectNames) {
				Add(effectName);
			}
		}

		/// <summary>
		/// Only empties each entry's fields and leaves the entries in the list; a cleared entry has
		/// a null effectName and no longer matches Find.
		/// </summary>
		public void Clear() {
			if(this._list == null) return;
			this._list.ForEach(e => e.Clear());
		}

		public BattleEffect Find(string effectName) {
			return _list.Find(x => x.effectName == effectName);
		}

		public void Add(string effectName) {
			this._list.Add(new BattleEffect(effectName));
		}

		//アセットバンドルにエフェクトの画像をロード
		void LoadUnitAssets(UnitVOBase unit) {
			unit.battle_effects.ForEach(e => {
				if(Find(e.name) == null) {
					Debug.Log("ADD EFFECT [" + e.name + "]");
					Add(e.name);
				}
			});
		}
	}

	public class BattleEffect {
		public string effectName { get; private set; }
		public MovieClipAsset asset { get; private set; }
		public string se { get; private set; }

		public BattleEffect(string a_name) {
			Initialize(a_name);
		}

		public void Clear() {
			asset = null;
			effectName = null;
			se = null;
		}

		public void Initialize(string a_name) {
			if(a_name.Length <= 0) {
				throw new System.ArgumentNullException(a_name);
			}

			string path = AssetBundlePaths.effect_chip_path + a_name;
			GameObject gameObject = BattleAssets.Instance.GetAsset<GameObject>(path);
			// The cached GameObject has to carry a MovieClipAsset component.
			asset = gameObject.GetComponent<MovieClipAsset>();
			se = "se_" + a_name;
			effectName = a_name;
		}
	}
}
