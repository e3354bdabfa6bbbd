/*
 * Base class for equipment list scenes. It shows one scroll view per equipment category in a
 * carousel, with tabs that stay in step with the carousel pages. On every enter it creates fresh
 * icon textures, resets the status view, and rebuilds all lists. Each rebuild filters the global
 * equipment by type, passes it through the overridable GetDefaultFilter, sorts it by the current
 * sort type, and wraps each item in a row VO. The row's tap and long-tap callbacks carry the row's
 * index. Changing the status type or sort type triggers a full rebuild. Dispose clears the lists
 * and destroys the icon textures.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.SceneController
{
		// 装備品リストの基底クラス
		public class EquipmentListSceneControllerBase : SceneControllerBase
		{
				public override string sceneName {
						get { return "EquipmentList"; }
				}
		
				public override string explainText {
						get { return string.Empty; }
				}
		
				[SerializeField] private GameObject _equipmentIconTexturesPrefab;
				
				/// <summary>
				/// This is created on each enter and destroyed in Dispose. Every row VO points to
				/// the same instance.
				/// </summary>
				protected UI.EquipmentIconTextures _equipmentIconTextures;
		
				/// <summary>
				/// Selects the status columns shown in the rows: 0, 1 or 2, cycled by the status
				/// button.
				/// </summary>
				protected int _currentStatusType;

				[SerializeField] private CarouselRect _equipmentsCarouselRect;
		
				[SerializeField] private UIIndicator _uiIndicator;
		
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _weaponsScrollView;
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _shieldsScrollView;
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _armorsScrollView;
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _armsScrollView;
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _lowerPartsScrollView;
				[SerializeField] private Scenes.EquipmentMenu.EquipmentsList.EquipmentsListScrollView _accessoriesScrollView;

				[SerializeField] private GameObject _selectedEquipmentTabGO;
				
				[SerializeField] private EquipmentSortButton _equipmentSortButton;
		
				protected List<EquipmentsListItemVO> _weaponsListItemVOs = new List<EquipmentsListItemVO>();
				protected List<EquipmentsListItemVO> _shieldsListItemVOs = new List<EquipmentsListItemVO>();
				protected List<EquipmentsListItemVO> _armorsListItemVOs = new List<EquipmentsListItemVO>();
				protected List<EquipmentsListItemVO> _armsListItemVOs = new List<EquipmentsListItemVO>();
				protected List<EquipmentsListItemVO> _lowerPartsListItemVOs = new List<EquipmentsListItemVO>();
				protected List<EquipmentsListItemVO> _accessoriesListItemVOs = new List<EquipmentsListItemVO>();
		
				// ステータス表示変更ボタン
				[SerializeField] private GameObject _statusesChangeButtonGO;

				/// <summary>
				/// The carousel page to show on the next enter. It is read once in onBeforeEnter
				/// and then reset to 0.
				/// </summary>
				public int _currentItemIndex;

				private int _currentSortType = EquipmentSortWindow.SORT_TYPE_DEFAULT;
		
				protected override void Awake()
				{
						base.Awake();

						for (var i = 0; i < _selectedEquipmentTabGO.transform.childCount; i++) {
								// この変数tmpIndexが大事
								// これがないとiが参照され、全部が同じtmpIndexになる
								var tmpIndex = i;
								// Selecting tab n moves the carousel to page n.
								_selectedEquipmentTabGO.transform.GetChild(tmpIndex)
										.GetComponent<Jalriren.UI.SpriteChangeTab>()
										.onSelectedFunction = () => MoveToOptionalIndex(tmpIndex);
						}
		
						_statusesChangeButtonGO.GetComponent<Button>().onClick.AddListener(()=> {
								OnClickChangeStatusesButton();
						});
				
						// Page changes in the other direction highlight the matching tab, so the
						// tabs and pages stay in step. This assumes tab order matches carousel
						// page order.
						_uiIndicator.onChangeCurrentPage =
								(page) => {
										_selectedEquipmentTabGO.GetComponent<Jalriren.UI.TabGroup>().SetOptionalTabSelected(page);
								};
						
						// The sort button reports the chosen sort type back here, which re-sorts
						// and rebuilds every list.
						_equipmentSortButton.Initialize((sortType) => OnClickSortTypeButtonCallBack(sortType));
		
						// 画面が開始される直前
						onBeforeEnter += () => {
								// アイコンテクスチャの初期化
								_equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
			
								// ステータス表示変更ボタンを一番上にしておく
								_currentStatusType = 0;
								SetStatusesChangeButtonLabel("基本能力");

								// For example, if a caller set _currentItemIndex to 3 before
								// loading, the carousel opens on page 3. A later enter starts on
								// page 0.
								_equipmentsCarouselRect.SetForceIndexPosition(_currentItemIndex);
								_currentItemIndex = 0;

								UpdateScrollViews();
						};
				}
		
				/// <summary>
				/// Each category is handled only if its scroll view is assigned, so a scene can
				/// omit some categories. The field is replaced with a newly built list before the
				/// view is given it. Detail windows opened after a rebuild therefore index the
				/// current order.
				/// </summary>
				protected void UpdateScrollViews()
				{
						// 武器
						if(_weaponsScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.WEAPON);
								_weaponsListItemVOs.Clear();
								_weaponsListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_weaponsScrollView.Init(_weaponsListItemVOs);
						}

						// 盾
						if(_shieldsScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.SHIELD);
								_shieldsListItemVOs.Clear();
								_shieldsListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_shieldsScrollView.Init(_shieldsListItemVOs);
						}

						// 鎧
						if(_armorsScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.ARMOR);
								_armorsListItemVOs.Clear();
								_armorsListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_armorsScrollView.Init(_armorsListItemVOs);
						}

						// 腕
						if(_armsScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.GAUNTLET);
								_armsListItemVOs.Clear();
								_armsListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_armsScrollView.Init(_armsListItemVOs);
						}

						// 下半身
						if(_lowerPartsScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.LEGS);
								_lowerPartsListItemVOs.Clear();
								_lowerPartsListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_lowerPartsScrollView.Init(_lowerPartsListItemVOs);
						}

						// アクセサリ
						if(_accessoriesScrollView != null) {
								var equipmentVOs = GetEquipmentVOs((int)Constants.Type.EQUIPMENT.ACCESSORY);
								_accessoriesListItemVOs.Clear();
								_accessoriesListItemVOs = BuildEquipmentsListItemVOs(equipmentVOs);
								_accessoriesScrollView.Init(_accessoriesListItemVOs);
						}
				}

				/// <summary>
				/// This is a hook with an empty body here. Subclasses decide what a row tap does.
				/// </summary>
				protected virtual void OnClickListItemCallback(EquipmentVO equipmentVO, int itemIndex)
				{
						
				}

				protected virtual void OnLongTapListItemCallback(EquipmentVO equipmentVO, int itemIndex)
				{
						
				}
		
				/// <summary>
				/// Does nothing when the scene has no carousel.
				/// </summary>
				public void MoveToOptionalIndex(int index)
				{
						if(_equipmentsCarouselRect == null) {
							return;
						}

						_equipmentsCarouselRect.MoveToOptionalIndex(index);
				}
				
				public void SetTabSelected(int index)
				{
						_selectedEquipmentTabGO.GetComponent<Jalriren.UI.TabGroup>().SetOptionalTabSelected(index);
				}

				public void OnClickChangeStatusesButton()
				{
						// 文字変更
						_currentStatusType = (_currentStatusType + 1) % 3;
						switch(_currentStatusType) {
								case 0:
										SetStatusesChangeButtonLabel("基本能力");
										break;
										
								case 1:
										SetStatusesChangeButtonLabel("攻撃");
										break;

								case 2:
										SetStatusesChangeButtonLabel("防御");
										break;

								default:
										break;
						}

						// A rebuild is needed because each row VO copies _currentStatusType when
						// it is built.
						UpdateScrollViews();
				}

				/// <summary>
				/// The new sort type is stored before the rebuild, since GetEquipmentVOs reads it.
				/// </summary>
				public void OnClickSortTypeButtonCallBack(int sortType)
				{
						_currentSortType = sortType;
						UpdateScrollViews();
				}

				protected override void OnQuitCompleteLocal()
				{
						Dispose();
				}
		
				public override void Dispose()
				{
						base.Dispose();

						_weaponsListItemVOs.Clear();
						_shieldsListItemVOs.Clear();
						_armsListItemVOs.Clear();
						_armorsListItemVOs.Clear();
						_lowerPartsListItemVOs.Clear();
						_accessoriesListItemVOs.Clear();

						if(_equipmentIconTextures != null) {
								Destroy(_equipmentIconTextures.gameObject);
								_equipmentIconTextures = null;
						}
				}

				/// <summary>
				/// Keeps only the equipment of the given type, applies the subclass filter, then
				/// sorts. An empty result gives an empty list and an empty scroll view.
				/// </summary>
				private List<EquipmentVO> GetEquipmentVOs(int type) {
						var filteredEquipmentVOs = new List<EquipmentVO>();
						filteredEquipmentVOs.AddRange(GetDefaultFilter(App.core.all_equipmentVOs.Where(equipmentVO => equipmentVO.type == type)));
						return EquipmentSortWindow.SortBy(_currentSortType, filteredEquipmentVOs);
				}

				/// <summary>
				/// Returns its input unchanged. Subclasses can override this to narrow the items
				/// listed.
				/// </summary>
				protected virtual IEnumerable<EquipmentVO> GetDefaultFilter(IEnumerable<EquipmentVO> currentFilter)
				{
						return currentFilter;
				}

				/// <summary>
				/// Rows are numbered 0, 1, 2… in sorted order. That number is the index later
				/// passed to the detail window.
				/// </summary>
				private List<EquipmentsListItemVO> BuildEquipmentsListItemVOs(List<EquipmentVO> equipmentVOs)
				{
						var equipmentsListItemVOs = new List<EquipmentsListItemVO>();
						var itemIndex = 0;
						foreach(var equipmentVO in equipmentVOs) {
								var equipmentsListItemVO = new EquipmentsListItemVO();
								
								equipmentsListItemVO.equipmentVO = equipmentVO;
								
								equipmentsListItemVO.equipmentIconTexture = _equipmentIconTextures;
								var unitVO = UnitVO.FindBy(equipmentVO.unit_id);
								if(unitVO != null) {
										// This reads the unit's face icon from the loaded asset
										// map. So BuildLoadAsseBundleNameList must have queued
										// these paths before the scene loaded.
										equipmentsListItemVO.equippingUnitTexture = (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path];
								}

								equipmentsListItemVO.currentStatusType = _currentStatusType;

								// Each row needs its own copy of the index. Otherwise every
								// callback would see the final itemIndex value.
								var tmpIndex = itemIndex;
								
								// ボタンタップイベント
								equipmentsListItemVO.callback = (argEquipmemtVO) => {
										OnClickListItemCallback(argEquipmemtVO, tmpIndex);
								};

								// 長押しイベント
								equipmentsListItemVO.longTapCallback = (argEquipmentVO) => {
										OnLongTapListItemCallback(argEquipmentVO, tmpIndex);
								};
								
								equipmentsListItemVOs.Add(equipmentsListItemVO);

								itemIndex++;
						}

						return equipmentsListItemVOs;
				}

				private void SetStatusesChangeButtonLabel(string text)
				{
						// テキスト変更
						_statusesChangeButtonGO.FindDeep("Text").GetComponent<Text>().text = text;
				}

				/// <summary>
				/// Called from scene-load callbacks before the scene appears. It queues every
				/// unit's face icon, because any item may be equipped by any unit.
				/// </summary>
				public void BuildLoadAsseBundleNameList()
				{
						for(var index = 0; index < App.core.unitVOs.Count; index++) {
								loadAssetBundleNameList.Add(App.core.unitVOs[index].face_icon_image_path);
						}
				}
		}
}
