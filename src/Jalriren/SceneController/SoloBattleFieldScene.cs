/*
 * Runs the solo battle field scene, with static loaders to bring it up and instance methods to
 * take it down again. A scene can be brought up fresh, restarted from save data, after a won
 * battle, or after a detail screen. Load's first callback records the starting point and fills the
 * asset bundle name list. Its second callback runs Initialize, which builds FieldMapAssets from
 * assetBundleNameToAssetMap and hands points, units and background to SoloBattleField. Exit plays
 * an effect and requests result data at the same time, and Update starts _Exit only when both have
 * finished. Surrender and Abort reset SaveData and clear assets before returning to the main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using Jalriren.Battle.Solo;
using Jalriren.Battle;
using Jalriren.Core;
using Jalriren.Effect;
using Scenes.ExpeditionMenu.Solo;

namespace Jalriren.SceneController
{
	public class SoloBattleFieldScene : SceneControllerBase
	{
		public override SceneControllerBase.DisplayType displayType { get { return DisplayType.Fullscreen; } }
		public override string sceneName { get { return "SoloBattleField"; } }

		[SerializeField]
		private GameObject _battleEncountEffectPrefab;
		[SerializeField]
		private GameObject _soloBattleAchieveEffectPrefab;		
		[SerializeField]
		private GameObject _lostEffectPrefab;

		public override string bgmName { get; protected set;}
		private FieldMapAssets _assets;
		private SoloBattleField _soloBattleField;
		/// <summary>
		/// _effectFinished and _expeditionResultVO are the two halves of the exit handshake: the
		/// achieve effect sets the first, the proxy reply sets the second, and Update acts only
		/// once both are set, in either order.
		/// </summary>
		private bool _effectFinished;
		private ExpeditionResultVO _expeditionResultVO;

		public SoloBattleField soloBattleField {
			get {
				if (_soloBattleField == null) {
					_soloBattleField = GetComponent<SoloBattleField>();
				}
				return _soloBattleField;
			}
		}

		public static void Load(List<UnitVO> fieldPartyUnitVOList, bool restartFlg = false)
		{
			SceneLoader.Instance.LoadSceneAsync(
				"SoloBattleField",
				scene => {
					var fieldScene = scene as SoloBattleFieldScene;
					var pointVOList = App.core.currentSoloBattleFieldVO.points;
					// A fresh start stores the code of the first point with kind 1 as the current
					// point and saves it. A restart keeps whatever point is already saved.
					if (!restartFlg) {
						var point = pointVOList.FirstOrDefault(pointVO => pointVO.kind == 1);
						if (point != null) {
							SaveData.Instance.currentPointCode = point.code;
							SaveData.Instance.Save();
						}
					}

					// Only the bundle name list is built here; the loaded assets are read later
					// from assetBundleNameToAssetMap in Initialize.
					fieldScene.BuildAsseBundleList(fieldPartyUnitVOList, pointVOList);
				},
				scene => {
					App.sceneLoader.ClearCachedScenes();
					var fieldScene = scene as SoloBattleFieldScene;
					fieldScene.loadAssetBundleNameList.Clear();
					fieldScene.Initialize(fieldPartyUnitVOList, restartFlg);
					fieldScene.ClearEventOnEnterComplete();
					// On restart, the units' HP and MP come from SaveData rather than from the
					// passed UnitVOs.
					if (restartFlg) {
						// 保存されているユニットのHPとMP情報からソロ戦闘のリアルなHPとMPを更新する
						fieldScene.soloBattleField.UpdateUnitsHpAndMpFromSaveData();
					}
					// Background layers are turned off each time this scene finishes entering.
					fieldScene.onEnterComplete += App.sceneLoader.DisableAllBackground;
				}
			);
		}

		private void BuildAsseBundleList(List<UnitVO> fieldPartyUnitVOList, List<SoloBattlePointVO> pointVOList)
		{
			loadAssetBundleNameList = FieldMapAssets.GetAssetBundleNameList(fieldPartyUnitVOList, pointVOList);
		}

		protected override void Awake()
		{
			base.Awake();

			onBeforeEnter += () => {
				soloBattleField.UnlockFieldCarrier();
			};
		}

		private void Initialize(List<UnitVO> fieldPartyUnitVOList, bool restartFlg)
		{

			// In the tutorial, SaveData is wiped before anything reads it, so no saved progress
			// carries in.
			if (App.core.playerVO.is_tutorial) SaveData.Instance.Reset();

			// A restart resumes the running battle timer from the saved battle time; a fresh start
			// counts from 0.
			if (restartFlg) {
				App.core.totalBattleTime = SaveData.Instance.battleTime;
			} else {
				App.core.totalBattleTime = 0;
			}

			var nameToAssetMap = this.assetBundleNameToAssetMap;
			_assets = new FieldMapAssets(nameToAssetMap);

			// Must run after _assets is created, because CreateFieldMapUnitVOList looks up face
			// icons and chara chips through it.
			var fieldMapUnitVOList = CreateFieldMapUnitVOList(fieldPartyUnitVOList);

			var pointVOList = App.core.currentSoloBattleFieldVO.points;
			// Attaches the map part and map object GameObjects to each point VO, so
			// SoloBattleField receives points that are ready to place.
			foreach(var pointVO in pointVOList)
			{
				pointVO.mapPartGO = _assets.FindMapPart( pointVO.field_map_part_code );
				pointVO.mapObjectGO = _assets.FindMapObject( pointVO.field_map_object_code );
			}

			// Surrender is passed in as a callback, so SoloBattleField can start the surrender
			// sequence itself.
			soloBattleField.Initialize(fieldMapUnitVOList, pointVOList, _assets.FindBgGO(), Surrender, restartFlg);
			soloBattleField.onStartBattle += StartSoloBattle;
			soloBattleField.onExit += Exit;

			SetBGMName();
		}

		private List<FieldMapUnitVO> CreateFieldMapUnitVOList(List<UnitVO> fieldPartyUnitVOList) {
			var fieldMapUnitVOList = new List<FieldMapUnitVO>();
			foreach(var unitVO in fieldPartyUnitVOList) {
				var fieldMapUnitVO = new FieldMapUnitVO(
					unitVO,
					_assets.FindFaceIconTexture(unitVO.image_name),
					_assets.FindCharaChip(unitVO.image_name)
				);
				fieldMapUnitVOList.Add(fieldMapUnitVO);
			}

			return fieldMapUnitVOList;
		}

		private void SetBGMName() {
			// The cast to IList is what makes Contains available on BGMName.names. An unknown
			// bgm_path only logs a warning and falls back to bgmNone, so the scene still loads.
			if(((IList<string>)BGMName.names).Contains( App.core.currentSoloBattleFieldVO.bgm_path ) ) {
				bgmName = App.core.currentSoloBattleFieldVO.bgm_path;
			} else {
				Debug.logger.LogWarning("Warning", "not found bgm:" + App.core.currentSoloBattleFieldVO.bgm_path);
				bgmName = bgmNone;
			}
		}

		/// <summary>
		/// Polls every frame for the exit handshake. Both fields are reset before and after the
		/// call, so _Exit runs once per Exit.
		/// </summary>
		protected override void Update() {
			if(_effectFinished && _expeditionResultVO != null) {
				_effectFinished = false;
				_Exit(_expeditionResultVO);
				_expeditionResultVO = null;
			}
		}

		public void StartSoloBattle(int pointCode, int enemyGroupCode)
		{
			Jalriren.SceneController.WindowManager.CloseAllWindow();
			// After the encounter effect finishes, the tutorial battle scene is loaded if the
			// player is in the tutorial; otherwise the normal solo battle scene is loaded.
			EffectManager.PlayEffect(_battleEncountEffectPrefab, () => {
				if (App.core.playerVO.is_tutorial){
					TutorialSoloBattleScene.Load(pointCode, enemyGroupCode);
				} else {
					SoloBattleScene.Load(pointCode, enemyGroupCode);
				}

			}, true);
		}

		/// <summary>
		/// Returns to the field after a win. The current battle is cleared before loading, and the
		/// field then marks cleared points and restores the timer from totalBattleTime and the
		/// area's time-attack flag.
		/// </summary>
		public static void LoadAfterWonBattle()
		{
			App.core.currentSoloBattle = null;
			Debug.logger.LogWarning("SoloBattleFieldScene", "App.core.currentSoloBattle = null");

			SceneLoader.Instance.LoadSceneAsync(
				"SoloBattleField",
				scene => {
					App.sceneLoader.ClearCachedScenes();
					var fieldScene = scene as SoloBattleFieldScene;
					fieldScene.soloBattleField.UpdateClearedPoint();
					fieldScene.soloBattleField.SetBattleTimer(App.core.totalBattleTime, App.core.currentAreaVO.is_time_attack);
					// The callback is declared before it is assigned so the lambda can unsubscribe
					// itself. As a result, ClearCurrentBattlePoint runs on the first enter
					// completion only.
					Action callback = null;
					callback = () => {
						// 一度きりのコールバックを登録
						fieldScene.onEnterComplete -= callback;
						fieldScene.soloBattleField.ClearCurrentBattlePoint();
					};
					fieldScene.onEnterComplete += callback;
				}
			);
		}

		/// <summary>
		/// Returns from a detail screen by refreshing cleared points only; the timer and battle
		/// state are left untouched.
		/// </summary>
		public static void LoadAfterDetail()
		{
			SceneLoader.Instance.LoadSceneAsync(
				"SoloBattleField",
				scene => {
					var fieldScene = scene as SoloBattleFieldScene;
					fieldScene.soloBattleField.UpdateClearedPoint();
				}
			);
		}

		public void Exit()
		{
			Jalriren.SceneController.WindowManager.CloseAllWindow();
			SoundManager.Instance.PlayBGM("result_win");
			// When the effect finishes, it disposes the field and hides the map, status, carrier
			// and timer UI behind the black image. It then sets the first half of the handshake.
			EffectManager.PlayEffect(_soloBattleAchieveEffectPrefab, () => {
				_soloBattleField.Dispose();

				if (mainContentGO != null) {
					mainContentGO.FindDeep("BlackImage").SetActive(true);
					mainContentGO.FindDeep("FieldMap").SetActive(false);
					mainContentGO.FindDeep("FieldStatus").SetActive(false);
					mainContentGO.FindDeep("FieldCarrier").SetActive(false);
					mainContentGO.FindDeep("BattleTimer").SetActive(false);
				}

				_effectFinished = true;
			}, true);

			// HPやMPの回復じゃなく、結果画面で表示するためのデータ取得
			App.proxy.soloBattleProxy.Exit(expeditionResultVO => {
				_expeditionResultVO = expeditionResultVO;
			});
		}

		private void _Exit(ExpeditionResultVO expeditionResultVO)
		{
			BattleAssets.Instance.Clear();
			SaveData.Instance.Reset();
			assetBundleNameToAssetMap.Clear();

			// Destroys this scene's GameObject once it has been quit for the result scene.
			onQuitComplete += () => {
				Destroy(gameObject);
			};
			// A carrier value of 0 selects the ExpeditionResultExp scene, initialized with -1. Any
			// other value selects the carrier result scene.
			if (App.core.playerVO.carrier == 0) {
				SceneLoader.Instance.LoadSceneAsync(
					"ExpeditionResultExp",
					scene => {
						(scene as ExpeditionResultExpSceneController).BuildLoadAsseBundleNameList(expeditionResultVO);
					}, 
					scene => {
						(scene as ExpeditionResultExpSceneController).Initialize(expeditionResultVO, -1);
					}
				);
			} else {
				SceneLoader.Instance.LoadSceneAsync(
					"ExpeditionResultExpCarrier",
					scene => {
						(scene as ExpeditionResultExpCarrierSceneController).BuildLoadAsseBundleNameList(expeditionResultVO);
					}, 
					scene => {
						(scene as ExpeditionResultExpCarrierSceneController).Initialize(expeditionResultVO);
					}
				);
			}
		}

		/// <summary>
		/// Loads this same scene to obtain its instance, then tears it down. The surrender is sent
		/// to the server, the player is reloaded, and the main menu is opened; cached scenes are
		/// cleared only after the menu has loaded.
		/// </summary>
		public static void Abort()
		{
			BattleAssets.Instance.Clear();
			SceneLoader.Instance.LoadSceneAsync(
				"SoloBattleField",
				scene => {
					var currentScene = scene as SoloBattleFieldScene;
					currentScene.soloBattleField.Dispose();
					SaveData.Instance.Reset();
					currentScene.assetBundleNameToAssetMap.Clear();

					currentScene.onQuitComplete += () => {
						Destroy(currentScene.gameObject);
					};

					App.proxy.soloBattleProxy.Surrender(() => {
						App.proxy.playerProxy.LoadSelf(() => {
							MainMenuSceneController.Load(() => {
								App.sceneLoader.ClearCachedScenes();
								SceneLoader.Instance.EnterOverlay();
							});
						});
					});
				}
			);
		}

		/// <summary>
		/// Battle assets are cleared at once. SaveData and the asset map are reset only after the
		/// server confirms the surrender, which happens after the lost effect has played.
		/// </summary>
		public void Surrender()
		{
			BattleAssets.Instance.Clear();
			EffectManager.PlayEffect(_lostEffectPrefab, () => {
				_soloBattleField.Dispose();
				App.proxy.soloBattleProxy.Surrender(() => {
					SaveData.Instance.Reset();
					assetBundleNameToAssetMap.Clear();
					onQuitComplete += () => {
						Destroy(gameObject);
					};
					App.proxy.playerProxy.LoadSelf(() => {
						MainMenuSceneController.Load(SceneLoader.Instance.EnterOverlay);
					});
				});
			}, true);
		}
	}
}
