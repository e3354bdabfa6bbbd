/*
 * Lists the player's units as face icons. On enter, one icon is made per unit from
 * App.core.unitVOs after GetDefaultFilter and sorting, tap and long tap events are wired, and the
 * count is shown. Sort and show-type changes reuse the same icons by index. A per-frame update
 * drives two alphas in opposite phase that make the icons' texts blink. Subclasses change the
 * filter, the click events, the disabled labels and the return action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class UnitListSceneController : SceneControllerBase
	{
		// ユニット一覧
		GameObject _unitListScrollViewGO;
		// Content
		GameObject _scrollViewContentGO;
		// ユニットアイコン
		GameObject _unitFaceIconPrefab;
		// ソートボタン

		GameObject _unitCountGO;
		/// <summary>
		/// Its Initialize callback is OnClickSortTypeButtonCallBack, which re-sorts the icons in
		/// place.
		/// </summary>
		UnitSortButton _unitSortButton;

		/// <summary>
		/// Passed to UnitSortWindow.SortBy and to each icon; 0 is the starting sort.
		/// </summary>
		int _currentSortType = 0;
		/// <summary>
		/// Index into showTypeLabel; each button press steps 0 → 1 → 2 → 0.
		/// </summary>
		int _currentShowType = SHOW_TYPE_RARITY;

		public static int SHOW_TYPE_RARITY = 0;
		public static int SHOW_CHAR_NAME = 1;
		public static int SHOW_JOB_NAME = 2;
		string[] showTypeLabel = new string[]{
			"レアリティ",
			"式姫の名前",
			"式姫の種族"
		};

		/// <summary>
		/// 表示中のFaceIconList 
		/// </summary>
		List<UnitFaceIcon> _unitFaceIconList = new List<UnitFaceIcon>();
		/// <summary>
		/// 表示切替用ボタンGameObject
		/// </summary>
		GameObject _showTypeButtonGO;

		/// <summary>
		/// Seconds since enter, reset to 0 on each enter; it sets the blink phase.
		/// </summary>
		float _sec;

		public override string sceneName {
			get {
				return "UnitList";
			}
		}

		public override string explainText
		{
			get {
				return string.Empty;
			}
		}

		protected override void Awake () {
			base.Awake();
			
			_unitListScrollViewGO = rootGO.FindDeep("UnitListScrollView");
			_scrollViewContentGO = _unitListScrollViewGO.FindDeep("Content");

			_unitFaceIconPrefab = Resources.Load<GameObject>("Prefabs/UnitFaceIcon");
			_unitSortButton = transform.FindDeep("UnitSortButton").GetComponent<UnitSortButton>();
			_unitCountGO = transform.FindDeep("UnitCount");
			// The show-type button can be absent, so every use of it checks for null.
			_showTypeButtonGO = transform.FindDeep("ShowTypeButton", true);
			
			this.onBeforeEnter += () => {
				_sec = 0f;

				_unitSortButton.Initialize(OnClickSortTypeButtonCallBack);
				InstantiateUnitFaceIcons();
			};

			this.onReturnButtonClickDefault = () => {
				SetReturnEvent();
			};

			// UpdateでBlink処理
			this.UpdateAsObservable()
				.Where(_ => _unitFaceIconList != null)
				.Subscribe(_ => {
					// The rate is 1.25 rad/s, so one blink cycle lasts 2π/1.25 ≈ 5.03 s.
					float floatValue = _sec * 1.25f;

					// Scaling the cosine by 5 and clamping it to 0..1 keeps the text fully on or
					// off for most of the cycle. The fade occurs only while cos is between 0 and
					// 0.2. For example, sec = 0 gives 5 → 1, and cos = 0.1 gives 0.5.
					float alpha = 5f * Mathf.Cos(floatValue);
					if (alpha > 1f)
					{
						alpha = 1f;
					}
					else if(alpha < 0f)
					{
						alpha = 0f;
					}

					// Shifting by π makes alpha2 the opposite of alpha: at sec = 0, alpha2 = 5·cos
					// π = −5, clamped to 0.
					float alpha2 = 5f * Mathf.Cos(floatValue + Mathf.PI);
					if (alpha2 > 1f)
					{
						alpha2 = 1f;
					}
					else if (alpha2 < 0f)
					{
						alpha2 = 0f;
					}

					_unitFaceIconList.ForEach(unitFaceIcon =>
					{
						// Level and status text blinks only for sort types other than 0 and 1; the
						// avatar's own blink below runs whatever the sort.
						if (IsBlink())
                        {
                            unitFaceIcon.BlinkLevelAndSatusText(alpha, alpha2);
						}
                        
                        // 主人公に設定しているキャラクターをフッター情報と
                        // 式入替テキストで繰り返し点滅を行う
                        if (unitFaceIcon.unitVO.IsAvatar())
                        {
                            unitFaceIcon.BlinkInChangeAndFooterInfo(alpha, alpha2);
						}
					});

					_sec += Time.deltaTime;
				});

			if(_showTypeButtonGO != null)
			{
				_showTypeButtonGO.GetComponent<Button>().onClick.AddListener(() => {

					// With three labels, 2 + 1 = 3 wraps to 0.
					_currentShowType = (_currentShowType + 1) % showTypeLabel.Length;

					UpdateCurrentShowType();
				});
			}
		}

		// 戻るボタン
		protected virtual void SetReturnEvent ()
		{
			MainMenuSceneController.Load();
		}

		// クリックイベント
		protected virtual void SetOnClickEvent (UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onClick += () => {
				// The detail scene receives the current sorted list and a callback that reloads
				// this scene by its sceneName, so a subclass reloads itself.
				UnitDetailSceneController.Load(unitFaceIcon.unitVO, GetUnitVOs(),
					() => {

						// シーンのReloadをするときはシーンのインスタンスは新しい方に切り替える。
						// シーンのインスタンスにロジックを書かないように。
						SceneLoader.Instance.LoadSceneAsync(sceneName,
													 controller => {
														 var unitListSceneController = controller as UnitListSceneController;
														 // シーンのReloadにはReloadするシーンの
														 // 依存しているAssetBundleを積んでおく
														unitListSceneController.BuildLoadAsseBundleNameList();
													 }, controller => {
														 
													 }, true);
					}, false);
			};
		}

		// 長押ししたときに詳細画面になるイベント
		protected virtual void SetOnLongTapEvent (UnitFaceIcon unitFaceIcon)
		{
			unitFaceIcon.onLongTap += () => {
				UnitDetailSceneController.Load(unitFaceIcon.unitVO, GetUnitVOs(),
					() => {

						// シーンのReloadをするときはシーンのインスタンスは新しい方に切り替える。
						// シーンのインスタンスにロジックを書かないように。
						SceneLoader.Instance.LoadSceneAsync(sceneName,
													 controller => {
														 var unitListSceneController = controller as UnitListSceneController;
														 // シーンのReloadにはReloadするシーンの
														 // 依存しているAssetBundleを積んでおく
														unitListSceneController.BuildLoadAsseBundleNameList();
													 }, controller => {
														 
													 }, true);
					}, false);
			};
		}

		/// <summary>
		/// _unitFaceIconList is filled in the same order as unitVOs, which UpdateUnitIconsList
		/// depends on when it pairs icon i with unit i.
		/// </summary>
		void InstantiateUnitFaceIcons ()
		{
			List<UnitVO> unitVOs = GetUnitVOs();
			foreach (UnitVO unitVO in unitVOs)
			{
				GameObject unitFaceIconGO = GameObject.Instantiate(_unitFaceIconPrefab);

				UnitFaceIcon unitFaceIcon = unitFaceIconGO.GetComponent<UnitFaceIcon>();		
				
				// 点滅させるためにリストで保持
				_unitFaceIconList.Add(unitFaceIcon);

				SetUnitFaceIcon(unitFaceIcon, unitVO);

				unitFaceIconGO.transform.SetParent(_scrollViewContentGO.transform, false);
				
				SetOnClickEvent(unitFaceIcon);

				SetOnLongTapEvent(unitFaceIcon);
			}

			SetUnitNumber(unitVOs.Count);
		}

		/// <summary>
		/// Runs both when an icon is created and on every sort or show-type change, so it must
		/// fully reset the icon each time.
		/// </summary>
		void SetUnitFaceIcon (UnitFaceIcon unitFaceIcon, UnitVO unitVO)
		{
			unitFaceIcon.Initialize(unitVO, (Texture2D)
				                        this.assetBundleNameToAssetMap[unitVO.face_icon_image_path]);

			unitFaceIcon.SetSortTypeStatusText(_currentSortType);
			unitFaceIcon.SetFooterShowType(_currentShowType);
			unitFaceIcon.InitializeBlink();

			CheckAndSetIconDisable(unitFaceIcon);
		}

		// ソート時に点滅させるか
		bool IsBlink ()
		{
			// Sort types 0 and 1 do not blink.
			return _currentSortType != 0 && _currentSortType != 1;
		}

		/// <summary>
		/// ShowTypeButtonの表示切り替え
		/// </summary>
		void UpdateCurrentShowType()
		{
			if (_showTypeButtonGO != null)
			{
				_showTypeButtonGO.FindDeep("Text", true).GetComponent<Text>().text 
					= showTypeLabel[_currentShowType];

				UpdateUnitIconsList();
			}

		}

		// アイコン毎のイベント処理
		protected virtual void CheckAndSetIconDisable(UnitFaceIcon unitFaceIcon)
		{

		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		/// <summary>
		/// DefaultEmptyUnitFaceIcon is kept as part of the scene layout; every other child is
		/// destroyed, and the blink list is emptied.
		/// </summary>
		public override void Dispose () { 
			// 「DefaultEmptyUnitFaceIcon」以外のオブジェクトをDestroyする
			foreach (Transform child in _scrollViewContentGO.transform) { 
				if (child.name == "DefaultEmptyUnitFaceIcon") continue;
				Destroy(child.gameObject);
			}

			_unitFaceIconList.Clear();

			base.Dispose();
		}

		/// <summary>
		/// Re-sorts and gives the existing icons new units by index instead of making new icons.
		/// </summary>
		public void UpdateUnitIconsList()
		{
			List<UnitVO> unitVOs = GetUnitVOs();
			for (int i = 0; i < unitVOs.Count; i++)
			{
				SetUnitFaceIcon(_unitFaceIconList[i], unitVOs[i]);		
			}
		}

		public void OnClickSortTypeButtonCallBack(int sortType)
		{
			_currentSortType = sortType;

            UpdateUnitIconsList();
		}

		protected virtual IEnumerable<UnitVO> GetDefaultFilter(IEnumerable<UnitVO> currentFilter)
		{
			return currentFilter;
		}

		/// <summary>
		/// The filtered units are copied into a new list before they go to SortBy, so
		/// App.core.unitVOs itself is not what gets passed.
		/// </summary>
		protected List<UnitVO> GetUnitVOs()
		{
			List<UnitVO> unitVOsTemp = new List<UnitVO>();
			unitVOsTemp.AddRange(GetDefaultFilter(App.core.unitVOs));

            return UnitSortWindow.SortBy(_currentSortType, unitVOsTemp);
		}

		/// <summary>
		/// AssetBundleリストに取得アセットの作成
		/// </summary>
		public void BuildLoadAsseBundleNameList ()
		{
			// Queues a face icon for every unit before any filter, which covers whatever subset a
			// subclass shows.
			for (int i = 0; i < App.core.unitVOs.Count; i++) {
				loadAssetBundleNameList.Add(App.core.unitVOs[i].face_icon_image_path);
			}
		}

		//　式の数更新
		private void SetUnitNumber (int unitNumber)
		{
			GameObject MaxUnitTextGO = _unitCountGO.FindDeep("MaxUnitNumber");
			MaxUnitTextGO.GetComponent<Text>().text = "/" + App.core.playerVO.unit_max_num;

			GameObject CurrentUnitTextGO = _unitCountGO.FindDeep("CurrentUnitNumber");
			Text currentUnitText = CurrentUnitTextGO.GetComponent<Text>();
			currentUnitText.text = unitNumber.ToString();

			// The count turns red when it equals gameInfoVO.unit_max_num and is white otherwise.
			if (unitNumber == App.core.gameInfoVO.unit_max_num)
			{
				currentUnitText.color = Color.red;
			}
			else
			{
				currentUnitText.color = Color.white;
			}
		}
	}
}
