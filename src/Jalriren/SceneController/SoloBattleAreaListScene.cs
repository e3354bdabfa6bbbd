/*
 * Builds the scrollable area list for one region. RegionListButton loads this scene, adds the
 * time-attack icon paths to the load list through BuildLoadAsseBundleNameList, and then calls
 * SetHeaderTitle and CreateAreaButtons. CreateAreaButtons clears the list and spawns one button
 * per area. It also records each time-attack button by area code, so that a coroutine can fill in
 * enemy icons once their bundles load. Textures are shared through assetBundleNameToAssetMap,
 * which both button creation and the coroutine read. When a normal area's first story ends, the
 * list is rebuilt and any first-clear reward or newly opened areas are announced.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Solo;

namespace Jalriren.SceneController {
	public class SoloBattleAreaListScene : SceneControllerBase {

		[SerializeField]
		private GameObject _openAreaPrefab;
		[SerializeField]
		private GameObject _firstClearRewardConfirmWindowPrefab;

		public GameObject scrollContentGO;
		public GameObject buttonPrefab;
		public GameObject timeAttackButtonPrefab;

		//外伝フラグ
		bool _isEvent = false;

		//外伝タイムアタックの画像読込用ボタンリスト
		Dictionary<int, TimeAttackAreaListButton> _timeAttackButtonsWithAreaCode;

		private static System.Action css;

		//シーン名
		public override string sceneName {
			get {
				return "SoloBattleAreaList";
			}
		}

		//BGM名
		public override string bgmName {
			get {
				return "worldmap";
			}
		}

		protected override void Awake() {
			base.Awake();

			// Returns to the region list in the mode stored by the last CreateAreaButtons call.
			this.onReturnButtonClickDefault = () => {
				SoloBattleRegionListScene.Load(this._isEvent);
			};

			// Stops any scroll momentum and sets the vertical offset to 0, so a re-entered list
			// does not keep the previous scroll position.
			this.onBeforeEnter += () => {
				var scrollView = this.FindDeep("ScrollView", false).GetComponent<ScrollRect>();
				var scrollContent = scrollContentGO.transform as RectTransform;
				scrollView.StopMovement();
				scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, 0);
			};
		}

		public void SetHeaderTitle(string titleName) {
			base.headerText.text = titleName;
		}

		public void CreateAreaButtons(List<AreaVO> areaVOList, bool isEvent) {
			this._isEvent = isEvent;

			// Clears old buttons so that a rebuild from OnFirstStoryEndCallBack does not duplicate
			// entries. Unity defers Destroy to the end of the frame, so the old children still
			// exist during this call.
			foreach (Transform child in scrollContentGO.transform) {
				GameObject.Destroy(child.gameObject);
			}

			// A fresh map is made on each rebuild. Add throws if two areas share a code.
			_timeAttackButtonsWithAreaCode = new Dictionary<int, TimeAttackAreaListButton>();

			//ストーリーマスター情報取得
			App.proxy.storyProxy.LoadList();

			foreach (AreaVO vo in areaVOList) {
				if (vo.is_time_attack) {
					var go = GameObject.Instantiate(timeAttackButtonPrefab) as GameObject;
					go.transform.SetParent(scrollContentGO.transform, false);
					var button = go.GetComponent<TimeAttackAreaListButton>();
					// Uses the icon if its bundle is already in the asset map. Otherwise it passes
					// null, and SetTimeAttackAreaEnemyIconAsync sets the texture later.
					Texture2D icon = assetBundleNameToAssetMap.Keys.Contains(vo.time_attack.icon_path) ? (Texture2D)this.assetBundleNameToAssetMap[vo.time_attack.icon_path] : null;
					button.Init(vo, icon);
					_timeAttackButtonsWithAreaCode.Add(vo.code, button);
				} else {
					var go = GameObject.Instantiate(buttonPrefab) as GameObject;
					go.transform.SetParent(scrollContentGO.transform, false);
					var button = go.GetComponent<AreaListButton>();
					// Each callback captures its own area's open_region_flg. This tells
					// OnFirstStoryEndCallBack whether finishing that area opened a new region.
					bool openRegionFlg = vo.open_region_flg;
					button.Init(vo, isEvent, (areaVOs, open_areas_list, is_achieve_reward, first_achievement_point_bonus) => {
						OnFirstStoryEndCallBack(areaVOs, isEvent, openRegionFlg, open_areas_list, is_achieve_reward, first_achievement_point_bonus);
					});
				}
			}

			// Started only after every button is registered, because the coroutine looks buttons
			// up by area code.
			StartCoroutine(SetTimeAttackAreaEnemyIconsAsync(areaVOList));
		}

		/// <summary>
		/// ロードするアセットバンドルリストを作成
		/// </summary>
		public void BuildLoadAsseBundleNameList(List<AreaVO> areaVOs) {
			areaVOs.ForEach(vo => {
				if (vo.time_attack != null) {
					loadAssetBundleNameList.Add(vo.time_attack.icon_path);
				}
			});
		}

		/// <summary>
		/// Rebuilds the list from the updated areas, resets the header from the current region, and
		/// reloads the player. It then shows the reward dialog, the open-area dialog, or both.
		/// </summary>
		private void OnFirstStoryEndCallBack(List<AreaVO> areaVOs, bool isEvent, bool isOpenRegion, List < Dictionary<string, string> > open_areas_list, bool is_achieve_reward, int first_achievement_point_bonus) {
			CreateAreaButtons(areaVOs, isEvent);
			SetHeaderTitle(App.core.currentRegionVO.name);

			// Loading the region list does not return early, so the player reload and the dialogs
			// below still run.
			if (isOpenRegion) {
				SoloBattleRegionListScene.Load(isEvent);

			}

			App.proxy.playerProxy.LoadSelf(() => { });

			// The reward window needs both the reward flag and a bonus above 0. For example, with
			// a bonus of 0 and two opened areas, only the open-area dialog at the else branch is
			// shown.
			if (is_achieve_reward && first_achievement_point_bonus > 0) {
				var firstClearRewardConfirmWindow = GameObject.Instantiate(_firstClearRewardConfirmWindowPrefab).GetComponent<FirstClearRewardConfirmWindow>();
				if (open_areas_list.Count > 0) {
					// The open-area dialog is passed as the reward window's callback rather than
					// being shown at the same time.
					firstClearRewardConfirmWindow.Initialize(first_achievement_point_bonus, ()=> {
						Scenes.ExpeditionMenu.Solo.OpenAreaDialog.Show(this._openAreaPrefab, open_areas_list, null);
					});
				} else {
					firstClearRewardConfirmWindow.Initialize(first_achievement_point_bonus, null);
				}
				WindowManager.OpenWithModal(firstClearRewardConfirmWindow);
			} else if (open_areas_list.Count > 0) {
				Scenes.ExpeditionMenu.Solo.OpenAreaDialog.Show(this._openAreaPrefab, open_areas_list, null);
			}
		}

		/// <summary>
		/// タイムアタックエリアの敵情報ボタンに敵情報画像を表示
		/// </summary>
		IEnumerator SetTimeAttackAreaEnemyIconsAsync(List<AreaVO> areaVOList) {
			//タイムアタックエリアのみ抽出
			var time_attack_areas = areaVOList.Where(a => a.is_time_attack == true);
			foreach (var area in time_attack_areas) {
				yield return SetTimeAttackAreaEnemyIconAsync(area);
			}
		}

		/// <summary>
		/// 指定タイムアタックエリアの敵情報画像をボタンに表示
		/// </summary>
		IEnumerator SetTimeAttackAreaEnemyIconAsync(AreaVO areaVO) {
			String icon_path = areaVO.time_attack.icon_path;
			//アセットバンドルロード
			yield return LoadAssetBundleAsync(icon_path);

			// Depends on CreateAreaButtons having registered a button for this code.
			var button = _timeAttackButtonsWithAreaCode[areaVO.code];
			// Only fills an empty icon, so a texture already passed to Init is kept.
			if (button.FindDeep("Icon", true).GetComponent<RawImage>().texture == null) {
				button.SetIconTexture((Texture2D)assetBundleNameToAssetMap[icon_path]);
			}
		}

		/// <summary>
		/// アセットバンドルロード
		/// </summary>
		IEnumerator LoadAssetBundleAsync(String path) {
			//ロード済みにないか
			if (!assetBundleNameToAssetMap.Keys.Contains(path)) {
				AssetBundleVO assetBundleVO;
				if (AssetBundleManager.FindVO(path, out assetBundleVO)) {
					// AssetBundleをアセットからロードする
					var op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
					yield return StartCoroutine(op);
					// After the texture is taken, the bundle is unloaded while the texture stays
					// in the map.
					if (op.IsDone()) {
						var asset = op.GetAsset<Texture2D>();
						// Checked again after the yield because another coroutine may have stored
						// this path meanwhile. The first stored texture is kept.
						if (!assetBundleNameToAssetMap.Keys.Contains(path)) {
							assetBundleNameToAssetMap[path] = asset;
						}
						AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
					}
				} else {
					Debug.logger.LogError("Error", "not found asset bundle: " + path);
				}
			}
		}

		public override void Dispose() {
			base.Dispose();
		}
	}
}
