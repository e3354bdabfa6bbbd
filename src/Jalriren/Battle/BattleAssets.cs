/*
 * Keeps one shared cache from asset path to loaded Unity object, and fills it before a battle.
 * LoadAssetBundle reads the current battle from App.core and builds a set of paths for the
 * battlefield, character chips and face icons, enemy icons and chips, effect chips and skill
 * icons, skipping any path already cached. It then runs a coroutine that loads the remaining paths
 * in batches into the same dictionary and calls onFinish afterwards. GetAsset looks up objects by
 * that same full path, for example BattleEffect reading effect_chip_path plus an effect name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.Battle;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using System.Linq;
using Jalriren.SceneController;
using Jalriren.VO;
using System;
using System.IO;

namespace Jalriren.Battle {

	/// <summary>
	/// 戦闘時に使用するアセットを管理するクラス。
	/// </summary>
	public class BattleAssets {
		/// <summary>
		/// The single shared instance, created on first access to Instance and not reset anywhere
		/// in this class.
		/// </summary>
		static BattleAssets _instance;
		/// <summary>
		/// Keyed by full path, meaning an AssetBundlePaths prefix plus a name; LoadAssetBundle
		/// reads the keys to skip loaded assets, and the coroutine writes into this same
		/// dictionary.
		/// </summary>
		Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();

		public static BattleAssets Instance {
			get {
				if(_instance == null) {
					_instance = new BattleAssets();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Drops only the references held here, so the next LoadAssetBundle requests every asset
		/// again.
		/// </summary>
		public void Clear() {
			Debug.logger.LogWarning("BattleAsset", "Clear");
			loadedAssets.Clear();
		}

		/// <summary>
		/// Replaces any object already stored under the same key.
		/// </summary>
		public void SetAsset(string assetName, UnityEngine.Object asset) {
			loadedAssets[assetName] = asset;
		}

		/// <summary>
		/// Returns null both when the key is missing and when the stored object is not a T, because
		/// the as cast gives null on a type mismatch.
		/// </summary>
		public T GetAsset<T>(string assetName) where T : UnityEngine.Object{
			UnityEngine.Object asset = null;
			if (loadedAssets.TryGetValue(assetName, out asset)) {
				return asset as T;
			}
			return null;
		}

		/// <summary>
		/// 戦闘に使用するアセットバンドルをロードしinstanceにセットします。
		/// </summary>
		public void LoadAssetBundle(BattleEffects effects, Action onFinish) {
			// A set, so a path reached from several units, such as two party members with the same
			// image_name, is requested once.
			var assetNameList = new HashSet<string>();

			if (!loadedAssets.ContainsKey(GetBattleFieldName())) {
				assetNameList.Add(GetBattleFieldName());
			}

			// Names are collected first and turned into paths afterwards, so each character image
			// yields a chip path and a face icon path.
			var charAssetNameHashSet = new HashSet<string>();
			var effectNameHashSet = new HashSet<string>();
			foreach (var p in App.core.currentBattleVO.battle_partyVOs) {
				foreach (var unit in p.unitVOs) {
					charAssetNameHashSet.Add(unit.image_name);
					unit.battle_effects.ForEach(e => effectNameHashSet.Add(e.name));
				}
			}

			foreach (var unit in App.core.currentBattleVO.carrier_unitVOs) {
				charAssetNameHashSet.Add(unit.image_name);
				unit.battle_effects.ForEach(e => effectNameHashSet.Add(e.name));
			}

			foreach (var charAssetName in charAssetNameHashSet) {
				if (!loadedAssets.ContainsKey(AssetBundlePaths.char_chip_path + charAssetName)) {
					assetNameList.Add(AssetBundlePaths.char_chip_path + charAssetName);
				}
				if (!loadedAssets.ContainsKey(AssetBundlePaths.face_icon_path + charAssetName)) {
					assetNameList.Add(AssetBundlePaths.face_icon_path + charAssetName);
				}
			}

			var mobAssetNameHashSet = new HashSet<string>();
			var bossAssetNameHashSet = new HashSet<string>();
			foreach (var m in App.core.currentBattleVO.enemy_unitVOs) {
				// Only the file name without its extension is used, e.g. a chip_path of
				// a/b/name.png gives name.
				var assetName = Path.GetFileNameWithoutExtension(m.chip_path);

				// Size "l" takes the boss chip prefix and any other size takes the enemy chip
				// prefix; both kinds take the small monster icon prefix.
				if (m.size == "l") {
					bossAssetNameHashSet.Add(assetName);
				} else {
					mobAssetNameHashSet.Add(assetName);
				}

				m.battle_effects.ForEach(e => effectNameHashSet.Add(e.name));
			}

			foreach (var m in mobAssetNameHashSet) {
				if (!loadedAssets.ContainsKey(AssetBundlePaths.monster_small_icon_path + m)) {
					assetNameList.Add(AssetBundlePaths.monster_small_icon_path + m);
				}
				if (!loadedAssets.ContainsKey(AssetBundlePaths.enemy_chip_path + m)) {
					assetNameList.Add(AssetBundlePaths.enemy_chip_path + m);
				}
			}

			foreach (var m in bossAssetNameHashSet) {
				if (!loadedAssets.ContainsKey(AssetBundlePaths.monster_small_icon_path + m)) {
					assetNameList.Add(AssetBundlePaths.monster_small_icon_path + m);
				}
				if (!loadedAssets.ContainsKey(AssetBundlePaths.boss_chip_path + m)) {
					assetNameList.Add(AssetBundlePaths.boss_chip_path + m);
				}
			}

			foreach (var e in effectNameHashSet) {
				if (!loadedAssets.ContainsKey(AssetBundlePaths.effect_chip_path + e)) {
					assetNameList.Add(AssetBundlePaths.effect_chip_path + e);
				}
			}

			// The fixed names from BattleEffects are requested as well, since
			// BattleEffect.Initialize reads each effect straight from this cache.
			foreach (var effectName in effects.effectNames) {
				if (!loadedAssets.ContainsKey(AssetBundlePaths.effect_chip_path + effectName)) {
					assetNameList.Add(AssetBundlePaths.effect_chip_path + effectName);
				}
			}

			foreach (BattlePartyVO p in App.core.currentBattleVO.battle_partyVOs) {
				foreach (UnitVO unit in p.unitVOs) {
					foreach (ActiveAbilityVO ability in unit.active_abilities) {
						string path = AssetBundlePaths.skill_icon_path + ability.icon_name;
						if (!loadedAssets.ContainsKey(path)) {
							assetNameList.Add(path);
						}
					}
				}
			}

			foreach (UnitVO unit in App.core.currentBattleVO.carrier_unitVOs) {
				foreach (ActiveAbilityVO ability in unit.active_abilities) {
					string path = AssetBundlePaths.skill_icon_path + ability.icon_name;
					if (!loadedAssets.ContainsKey(path)) {
						assetNameList.Add(path);
					}
				}
			}

			charAssetNameHashSet.Clear();
			effectNameHashSet.Clear();
			mobAssetNameHashSet.Clear();
			bossAssetNameHashSet.Clear();

			Debug.logger.LogWarning("BattleAssets", ("Count:" + assetNameList.Count));
			// With nothing to load and a callback present, onFinish runs at once and no modal or
			// coroutine starts; with a null onFinish the coroutine still starts on an empty list.
			if (assetNameList.Count == 0 && onFinish != null) {
				onFinish();
				return;
			} 
			float startTime = Time.realtimeSinceStartup;
			// The frame rate stays at 60 while loading and drops to 30 in the completion callback.
			Application.targetFrameRate = 60;
			// Runs on App.Instance, so this method returns before loading ends and callers must
			// continue inside onFinish.
			App.Instance.StartCoroutine(LoadAssetBundlesAsync(assetNameList.ToList(), loadedAssets,
				() => {
					Application.targetFrameRate = 30; 
					if(onFinish != null) {
						onFinish();
						Debug.logger.LogWarning("BattleAssets", ("Load time:" + string.Format("{0}", (Time.realtimeSinceStartup - startTime))));
					}
				}
			));
		}

		/// <summary>
		/// Each yield waits for one group from DivideAssetNameList, so groups load one after
		/// another; the callback runs before the modal is hidden.
		/// </summary>
		IEnumerator LoadAssetBundlesAsync(List<string> assetBundleNameList, Dictionary<string, UnityEngine.Object> outAssets, Action callback) {
			SceneLoader.Instance.ShowHTTPConnectionModal("ロード中", true);

			List<List<string>> assetNames = AssetDownloader.DivideAssetNameList(assetBundleNameList);
			foreach (List<string> list in assetNames) {
				yield return AssetDownloader.LoadAssetBundlesAsyncInternal(list, outAssets);
			}

			if (callback != null) {
				callback();
			}
			SceneLoader.Instance.HideHTTPConnectionModal();
		}

		public string GetBattleFieldName() {
			string realFileName = null;
			// A RAID battle takes its background config from battleFieldVO; any other battle type
			// takes it from currentSoloBattleFieldVO.
			if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID) {
				realFileName = AssetBundlePaths.battle_field_path + "bg" + App.core.battleFieldVO.battle_bg_config;
			} else {
				realFileName = AssetBundlePaths.battle_field_path + "bg" + App.core.currentSoloBattleFieldVO.battle_bg_config;
			}
			AssetBundleVO test = null;
			// When AssetBundleManager has no entry for the built path, the fixed bg10000 path is
			// returned instead.
			if(AssetBundleManager.FindVO(realFileName, out test)) {
				return realFileName;
			} else {
				return AssetBundlePaths.battle_field_path + "bg" + 10000;
			}
		}
	}

}
