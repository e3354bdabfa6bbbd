/*
 * Shows and changes the equipment of one unit at a time. Initialize picks the unit, and optionally
 * a list of units, before the scene is entered. On entry, onBeforeEnter creates the icon textures
 * and UpdateContents draws the unit info and the list for the current slot type. Each tab switch
 * or unit change rebuilds that list from App.core.all_equipmentVOs, destroying the previous items
 * first. Dispose, run on quit, releases the items and the created textures.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.UnitMenu.EquipChangeList;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Changes a unit's equipment: one tab per slot (type 1 weapon … 6 accessory) lists the owned
	/// pieces the unit's job can wear; tapping one opens EquipChangeWindow to compare and equip it.
	/// With a unit list, the arrows switch between its units.
	/// </summary>
	public class EquipChangeSceneController : SceneControllerBase
	{
		[SerializeField] private GameObject _equipmentIconTexturesPrefab;
		[SerializeField] private GameObject _equipChangeWindowPrefab;
		[SerializeField] private GameObject _equipmentsListItemPrefab;
		[SerializeField] private Transform _equipmentsListContent;
		[SerializeField] private GameObject _selectedEquipmentTabGO;
		[SerializeField] private UnitInfoGameObject _unitInfo;
		[SerializeField] private GameObject _unitChangeArrowsGO;

		private UnitVO _unitVO;
		private List<UnitVO> _unitVOList;
		private int _currentUnitIndex;
		/// <summary>
		/// Starts at 1, the weapon slot of the first tab; afterwards it is set from a tab's
		/// position in Awake.
		/// </summary>
		private int _currentType = 1;
		private EquipmentIconTextures _equipmentIconTextures;
		private List<EquipmentsListItemForChange> _listItems = new List<EquipmentsListItemForChange>();

		public override string sceneName {
			get { return "EquipChange"; }
		}

		protected override void Awake()
		{
			base.Awake();

			for (var i = 0; i < _selectedEquipmentTabGO.transform.childCount; i++) {
				// Copied into a fresh local on each pass so every tab's closure keeps its own
				// value. Tab i sets type i + 1, so the tab order must match the slot numbers in
				// GetCurrentEquipment.
				var type = i + 1;
				_selectedEquipmentTabGO.transform.GetChild(i).GetComponent<SpriteChangeTab>().onSelectedFunction = () => {
					_currentType = type;
					UpdateEquipmentsList();
				};
			}

			// Callers that come from elsewhere set onReturnButtonClick themselves.
			onReturnButtonClickDefault = () => PartyListSceneController.Load();

			onBeforeEnter += () => {
				_equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
				UpdateContents();
			};
		}

		public void Initialize(UnitVO unitVO, List<UnitVO> unitVOList)
		{
			_unitVO = unitVO;
			_unitVOList = unitVOList;
			// This is -1 when unitVO is not in the list, which hides the arrows and makes
			// ChangeUnit do nothing.
			_currentUnitIndex = unitVOList.IndexOf(unitVO);
			_unitChangeArrowsGO.SetActive(unitVOList.Count > 1 && _currentUnitIndex >= 0);
		}

		public void Initialize(UnitVO unitVO)
		{
			Initialize(unitVO, new List<UnitVO> { unitVO });
		}

		/// <summary>
		/// Every unit's face icon, for the unit shown and for the wearers of the listed pieces.
		/// </summary>
		public void BuildLoadAsseBundleNameList()
		{
			foreach (var unitVO in App.core.unitVOs) {
				loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
			}
		}

		public void OnClickLeft()
		{
			// Stepping Count - 1 forward moves one step back without a negative remainder: with 4
			// units, index 0 gives (0 + 3) % 4 = 3, and index 2 gives 1.
			ChangeUnit(_unitVOList.Count - 1);
		}

		public void OnClickRight()
		{
			ChangeUnit(1);
		}

		private void ChangeUnit(int step)
		{
			if (_unitVOList.Count <= 1 || _currentUnitIndex < 0) {
				return;
			}
			_currentUnitIndex = (_currentUnitIndex + step) % _unitVOList.Count;
			_unitVO = _unitVOList[_currentUnitIndex];
			UpdateContents();
		}

		private void UpdateContents()
		{
			_unitInfo.SetData(_unitVO, FindAsset<Texture2D>(_unitVO.face_icon_image_path));
			UpdateEquipmentsList();
		}

		private void UpdateEquipmentsList()
		{
			ClearEquipmentsList();

			// Keeps only the pieces of the current slot type that EquipmentCheck allows for the
			// shown unit, then applies the default sort order.
			var equipmentVOs = App.core.all_equipmentVOs.Where(vo => vo.type == _currentType && _unitVO.EquipmentCheck(vo)).ToList();
			equipmentVOs = EquipmentSortWindow.SortBy(EquipmentSortWindow.SORT_TYPE_DEFAULT, equipmentVOs);
			for (var i = 0; i < equipmentVOs.Count; i++) {
				var item = Instantiate(_equipmentsListItemPrefab).GetComponent<EquipmentsListItemForChange>();
				item.transform.SetParent(_equipmentsListContent, false);
				// A piece worn by nobody gets no wearer icon. The wearers' icons come from the
				// bundles listed in BuildLoadAsseBundleNameList.
				var wearer = UnitVO.FindBy(equipmentVOs[i].unit_id);
				item.SetData(equipmentVOs[i], i, _equipmentIconTextures, _unitVO, wearer == null ? null : FindAsset<Texture2D>(wearer.face_icon_image_path));
				item.OnClick = OpenEquipChangeWindow;
				_listItems.Add(item);
			}
		}

		private void OpenEquipChangeWindow(EquipmentVO equipmentVO, int index)
		{
			var window = Instantiate(_equipChangeWindowPrefab).GetComponent<EquipChangeWindow>();
			// The window gets the live item list, the piece already in this slot and the tapped
			// index; UpdateContents is handed over as its callback.
			window.Initialize(_unitVO, FindAsset<Texture2D>(_unitVO.face_icon_image_path), _listItems, GetCurrentEquipment(), index, _equipmentIconTextures, UpdateContents);
			WindowManager.OpenWithModal(window, true);
		}

		private EquipmentVO GetCurrentEquipment()
		{
			switch (_currentType) {
				case 1: return _unitVO.weapon;
				case 2: return _unitVO.shield;
				case 3: return _unitVO.armor;
				case 4: return _unitVO.arm;
				case 5: return _unitVO.lower_part;
				case 6: return _unitVO.accessory;
			}
			// A type outside 1 to 6 has no slot, so the window then gets null as the current
			// piece.
			return null;
		}

		private void ClearEquipmentsList()
		{
			foreach (var item in _listItems) {
				Destroy(item.gameObject);
			}
			// A new list, since an open window keeps the one it was given.
			_listItems = new List<EquipmentsListItemForChange>();
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
			ClearEquipmentsList();
			// This check lets Dispose run before entry, or a second time, without touching a
			// destroyed object.
			if (_equipmentIconTextures != null) {
				Destroy(_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
			base.Dispose();
		}
	}
}
