/*
 * Shows all non-protagonist units for training, with three slot displays for units that are
 * training or ready to return. UpdateAll rebuilds the sorted list and refills the slots. It is
 * passed as the refresh callback to the training windows, so their actions redraw the screen. A
 * one-second timer advances the elapsed time of each training item, which the list cells turn into
 * remaining time. Face icons must already be in assetBundleNameToAssetMap, which
 * BuildLoadAsseBundleNameList prepares before load. Character chips and face images are loaded on
 * demand into that same map.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using Jalriren.Sound;
using Jalriren.Util;
using Jalriren.SwfMovieClip;

namespace Jalriren.SceneController
{
	public class TravelConfirmSceneController : SceneControllerBase
	{
		[SerializeField] private GameObject _unitsListItemPrefab;
		[SerializeField] private GameObject _rewardItemsListItemPrefab;
		[SerializeField] private GameObject _beforeTravelWindowPrefab;
		[SerializeField] private GameObject _travelRewardWindowPrefab;
		[SerializeField] private GameObject _travelFinishWindowPrefab;
		[SerializeField] private GameObject[] _unitsSlotGOs;
		[SerializeField] private Scenes.UnitMenu.TravelUnitsList.TravelUnitsListScrollView _scrollView;
		[SerializeField] private UnitSortButton _unitSortButton;
		/// <summary>
		/// Sort type chosen with the sort button; it is passed to UnitSortWindow.SortBy each time
		/// the list is read.
		/// </summary>
		private int _currentSortType;
		private UnitVO _candidateReturnUnitVO;
		/// <summary>
		/// Single one-second interval; replaced on each list rebuild and disposed with the scene.
		/// </summary>
		private IDisposable _timersSubscription;
		public override string explainText{get{return string.Empty;}}
		
		protected override void Awake()
		{
			// base.Awake runs before the sort button is wired; the enter handler both refreshes
			// the screen and points the return button at the main menu.
			base.Awake();
			this._unitSortButton.Initialize(this.OnClickSortTypeButtonCallBack);
			this.onBeforeEnter += () => {
				UpdateAll();
				this.onReturnButtonClickDefault = () => {
					MainMenuSceneController.Load();
				};
			};
		}

		/// <summary>
		/// ScrollViewの情報を更新する
		/// </summary>
		private void UpdateScrollView()
		{
			// List items are rebuilt with elapsed time at zero, so remaining time counts down from
			// the left_sec values now held by each unit.
			var unitVOs = this.GetUnitVOs();
			var unitsListItemVOs = BuildUnitsListItemVOs(unitVOs);

			// Disposing first keeps only one interval running; otherwise old timers would keep
			// advancing discarded items.
			this.DisposeTimerSubscription();
			this._timersSubscription = Observable.Interval(TimeSpan.FromSeconds(1.0f)).Subscribe(
				(_) => {
					// Only units that are training and not yet returnable tick; after 5 ticks a
					// unit's leftSecFromAPICalled is 5.
					unitsListItemVOs.Where(unitsListItemVO => unitsListItemVO.unitVO.traveling && !unitsListItemVO.unitVO.returnable).ForEach(unitsListItemVO => unitsListItemVO.leftSecFromAPICalled.Value += 1.0f);
				});

			this._scrollView.Init(unitsListItemVOs);
		}

		private void DisposeTimerSubscription()
		{
			if(this._timersSubscription != null){
				this._timersSubscription.Dispose();
				this._timersSubscription = null;
			}
		}

		/// <summary>
		/// ユニットがタップされたときのコールバック
		/// </summary>
		/// <param name="unitVO">タップされたユニットの情報</param>
		private void OnClickUnitsListItem(UnitVO unitVO)
		{
			if(unitVO.returnable){	// 帰還中
				// A returnable unit first collects its reward, then is returned, and only then
				// does the reward window open with that reward.
				App.proxy.travelProxy.ComeBack(unitVO, (travelRewardVO) => {
					App.proxy.travelProxy.ReturnUnit(unitVO, () => {
						this.OpenTravelRewardWindow(unitVO, travelRewardVO);
					});
				});
				return;
			}else if(unitVO.traveling){	// 探索中
				this.OpenTravelFinishWindow(unitVO);
			}else{	// 修行できる状態
				this.OpenBeforeTravelWindow(unitVO);
			}
		}

		/// <summary>
		/// 修行中のユニット枠の情報を更新
		/// </summary>
		private IEnumerator UpdateSlotsInfo()
		{
			// Slots are filled in the sorted order of units that are returnable or training,
			// loading each missing chip before it is placed. For example, one training unit fills
			// slot 0 and hides slots 1 and 2. The loop expects no more such units than slot
			// objects.
			int slotIndex = 0;
			List<UnitVO> unitVOs = this.GetUnitVOs();
			foreach(UnitVO unitVO in unitVOs)
			{
				if(unitVO.returnable || unitVO.traveling){
					if(!this.assetBundleNameToAssetMap.ContainsKey(unitVO.chip_path)){
						yield return this.LoadCharChipDataAssetBundleAsync(unitVO);
					}
					SetCharChipToSlot(unitVO, slotIndex);
					slotIndex++;
				}
			}

			for(int i = slotIndex; i < 3; i++)
			{
				this._unitsSlotGOs[i].FindDeep("Returnable", true).SetActive(false);
				this._unitsSlotGOs[i].FindDeep("Traveling", true).SetActive(false);
			}
		}

		/// <summary>
		/// ユニットのキャラチップをロードします
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		private IEnumerator LoadCharChipDataAssetBundleAsync(UnitVO unitVO)
		{
			// Goes through the shared loader, which adds the chip to assetBundleNameToAssetMap for
			// SetCharChipToSlot to read.
			yield return this.LoadAssetBundleAsyncAdditional(unitVO.chip_path);
		}

		/// <summary>
		/// ユニットのキャラチップをセットする
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		/// <param name="slotIndex">Slot index.</param>
		private void SetCharChipToSlot(UnitVO unitVO, int slotIndex)
		{
			// Expects the chip to be in the map already; UpdateSlotsInfo loads it just before this
			// call.
			GameObject assetGO = this.assetBundleNameToAssetMap[unitVO.chip_path] as GameObject;
			GameObject returnableGO = this._unitsSlotGOs[slotIndex].FindDeep("Returnable", true);
			GameObject travelingGO = this._unitsSlotGOs[slotIndex].FindDeep("Traveling", true);

			if(unitVO.returnable){
				travelingGO.SetActive(false);
				returnableGO.SetActive(true);
				ShikihimeMovieClip returnableMovieClip = returnableGO.FindDeep("MovieClip", false).GetComponent<ShikihimeMovieClip>();
				returnableMovieClip.Initialize(assetGO.GetComponent<MovieClipAsset>());
				// A returnable unit loops the standing clip, while a training unit below loops the
				// walking clip; other units leave the slot untouched.
				returnableMovieClip.GotoAndPlay("stay_f", true, null);
			}else if(unitVO.traveling){
				travelingGO.SetActive(true);
				returnableGO.SetActive(false);
				ShikihimeMovieClip travelingMovieClip = travelingGO.FindDeep("MovieClip", false).GetComponent<ShikihimeMovieClip>();
				travelingMovieClip.Initialize(assetGO.GetComponent<MovieClipAsset>());
				travelingMovieClip.GotoAndPlay("walk_f", true, null);
			}
		}

		/// <summary>
		/// 修行前のウィンドウを開く
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		private void OpenBeforeTravelWindow(UnitVO unitVO)
		{
			BeforeTravelWindow window = Instantiate(this._beforeTravelWindowPrefab).GetComponent<BeforeTravelWindow>();
			// Passes UpdateAll so the screen refreshes once the window's action finishes.
			window.Initialize(unitVO, this.UpdateAll);
			WindowManager.OpenWithModal(window);

			// The string form of StartCoroutine takes a single argument, so the path and window
			// are packed into one array. The window opens first and receives its face image once
			// the load completes.
			var parameter = new object[]{unitVO.face_scene_image_path, window};
			StartCoroutine("LoadAssetBundleAsyncOnWindowOpen", parameter);
		}

		/// <summary>
		/// 修行終了ウィンドウを開く
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		private void OpenTravelFinishWindow(UnitVO unitVO)
		{
			TravelFinishWindow window = Instantiate(this._travelFinishWindowPrefab).GetComponent<TravelFinishWindow>();
			window.Initialize(unitVO, this.UpdateAll, this.UpdateAll);
			WindowManager.OpenWithModal(window);
		}

		/// <summary>
		/// 修行報酬ウィンドウを開く
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		/// <param name="travelRewardVO">Travel reward V.</param>
		private void OpenTravelRewardWindow(UnitVO unitVO, TravelRewardVO travelRewardVO)
		{
			TravelRewardWindow window = Instantiate(this._travelRewardWindowPrefab).GetComponent<TravelRewardWindow>();
			window.Initialize(unitVO, travelRewardVO);
			WindowManager.OpenWithModal(window);
			// Refreshes right after opening, since the unit has just been returned and no longer
			// counts as training.
			this.UpdateAll();

			var parameter = new object[]{unitVO.face_scene_image_path, window};
			StartCoroutine("LoadAssetBundleAsyncOnWindowOpen", parameter);
		}

		private List<UnitsListItemVO> BuildUnitsListItemVOs(List<UnitVO> unitVOs)
		{
			List<UnitsListItemVO> unitsListItemVOs = new List<UnitsListItemVO>();
			// The protagonist is left out, and each face texture is read straight from the map, so
			// its bundle must already be loaded.
			unitVOs.Where(unitVO => !unitVO.player_unit_flg).ForEach(
				(unitVO) => {
					UnitsListItemVO unitsListItemVO = new UnitsListItemVO();
					unitsListItemVO.unitVO = unitVO;
					unitsListItemVO.texture = this.assetBundleNameToAssetMap[unitVO.face_icon_image_path] as Texture2D;
					unitsListItemVO.leftSecFromAPICalled = new ReactiveProperty<float>(0.0f);
					unitsListItemVO.callback = this.OnClickUnitsListItem;
					unitsListItemVOs.Add(unitsListItemVO);
				}
			);
			return unitsListItemVOs;
		}

		public List<UnitVO> GetUnitVOs()
		{
			// Sorting works on a new list, leaving the order of App.core.unitVOs unchanged.
			List<UnitVO> tmpUnitVOs = new List<UnitVO>();
			tmpUnitVOs.AddRange(App.core.unitVOs);
			return UnitSortWindow.SortBy(this._currentSortType, tmpUnitVOs);
		}

		public void OnClickSortTypeButtonCallBack(int sortType)
		{
			this._currentSortType = sortType;
			this.UpdateScrollView();
		}

		public void UpdateAll()
		{
			this.UpdateScrollView();
			StartCoroutine("UpdateSlotsInfo");
		}

		protected override void OnQuitCompleteLocal()
		{
			this.Dispose();
		}

		public override void Dispose()
		{
			base.Dispose();
			this.DisposeTimerSubscription();
		}

		public void BuildLoadAsseBundleNameList()
		{
			// Queues the face icon bundles that BuildUnitsListItemVOs will read, using the same
			// protagonist filter.
			var unitVOs = App.core.unitVOs;
			unitVOs.Where(unitVO => !unitVO.player_unit_flg).ForEach(
				(unitVO) => {
					this.loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
				}
			);
		}

		private IEnumerator LoadAssetBundleAsyncOnWindowOpen(object[] obj)
		{
			string path = (string)obj[0];
			WindowBase window = (WindowBase)obj[1];
			// A face image loaded once stays in the map, so reopening a window for the same unit
			// skips the load.
			if(!this.assetBundleNameToAssetMap.ContainsKey(path)){
				yield return this.LoadAssetBundleAsyncAdditional(path);
			}
			this.SetFaceSceneTextureToWindow(this.assetBundleNameToAssetMap[path], window);
		}

		private IEnumerator LoadAssetBundleAsyncAdditional(string path)
		{
			AssetBundleLoadAssetOperation assetBundleOperation = null;
			AssetBundleVO assetBundleVO = null;
			// An unknown path is logged and nothing is added to the map.
			if(AssetBundleManager.FindVO(path, out assetBundleVO)){
				assetBundleOperation = AssetBundleManager.LoadAssetAsync(assetBundleVO);
				yield return assetBundleOperation;
			}else{
				Debug.logger.LogError("TravelConfrimScene", "assetBundleVO == null, path:"+path);
				yield break;
			}

			UnityEngine.Object asset = assetBundleOperation.GetAsset();
			// The first asset stored for a path is kept, and a null asset is not stored. The
			// bundle is unloaded afterwards while the asset object stays in the map.
			if(!this.assetBundleNameToAssetMap.ContainsKey(path) && asset != null) {
				this.assetBundleNameToAssetMap.Add(path, asset);
			}
			AssetBundleManager.UnloadAssetBundle(path);
		}

		private void SetFaceSceneTextureToWindow(UnityEngine.Object asset, WindowBase window)
		{
			if(window == null){return;}

			// Only the before-training and reward windows take a face image; other windows are
			// ignored.
			if(window is BeforeTravelWindow){
				(window as BeforeTravelWindow).SetUnitFaceScene(asset as GameObject);
			}else if(window is TravelRewardWindow){
				(window as TravelRewardWindow).SetUnitFaceScene(asset as GameObject);
			}
		}
	}
}
