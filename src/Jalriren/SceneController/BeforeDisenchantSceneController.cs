/*
 * Drives the screen where the player picks one enchantment on a single equipment to remove. Before
 * entry, a caller queues the unit face icon with BuildLoadAsseBundleNameList and passes the
 * equipment, unit and held material to Initialize. onBeforeEnter then builds the icon textures,
 * the equipment panel, the material warning and one list row per enchantment. Clicking a row
 * records it as the current selection, moves the shared cursor, and enables the button only when
 * the material is held. The button sends the removal request and opens a result window, and
 * Dispose tears down the rows and textures on quit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Scenes.EquipmentMenu.DisEnchantTargetsList;
using Jalriren.UI;
using Jalriren.VO;
namespace Jalriren.SceneController{
	public class BeforeDisenchantSceneController : SceneControllerBase {

		/// <summary>
		/// Equipment whose enchantments are listed; set by Initialize and needed before entry,
		/// since the row loop reads its enchant_infoVOs.
		/// </summary>
		private EquipmentVO _equipmentVO;
		private UnitVO _unitVO;
		/// <summary>
		/// Held disenchant material; a null value or a count of zero keeps the disenchant button
		/// disabled and shows the lack-material logo.
		/// </summary>
		private ItemVO _disenchantItemVO;
		
		[SerializeField]
		private GameObject _disenchantResultWindowPrefab;
		
		[SerializeField]
		private GameObject _equipmentIconTexturesPrefab;
		private EquipmentIconTextures _equipmentIconTextures;
		
		[SerializeField]
		private GameObject _disenchantTargetsListItemPrefab;
		
		[SerializeField]
		private GameObject _selectedCursorPrefab;
		
		/// <summary>
		/// Enchantment of the last clicked row; it is null until a click, and Disenchant does
		/// nothing while it is null.
		/// </summary>
		private EnchantInfoVO _currentSelectedEnchantInfoVO;
		private List<DisenchantTargetsListItem> _disenchantTargetsListItemsList = new List<DisenchantTargetsListItem>();
		
		/// <summary>
		/// One cursor object reused across clicks; it is reparented under the clicked row rather
		/// than created again.
		/// </summary>
		private Transform _selectedCursor;

		[SerializeField]
		private GameObject _selectedEquipmentGO;
		
		[SerializeField]
		private GameObject _requireMaterialsGO;
		
		[SerializeField]
		private GameObject _disenchantTargetsListGO;
		
		[SerializeField]
		private GameObject _desctiptionGO;
		
		[SerializeField]
		private GameObject _disenchantButton;
		
		private Jalriren.UI.ColorOutlinedTextButton _disenchantColorButton {
			get {
				// Looked up with GetComponent on every access rather than cached.
				return _disenchantButton.GetComponent <Jalriren.UI.ColorOutlinedTextButton>();
			}
		}
		
		[SerializeField]
		private GameObject _yesNoUsePointWindowPrefab;
		
		public override string sceneName { get { return "BeforeDisenchant"; } }
		
		protected override void Awake () {
			base.Awake ();
			
			onBeforeEnter += () => {
				// A new texture holder is made on each entry and destroyed in Dispose, and the
				// result windows opened later share this instance.
				_equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
				_currentSelectedEnchantInfoVO = null;
				// Reset before the rows exist, so the button stays disabled until a row is clicked
				// with material held.
				_disenchantColorButton.interactable = false;
				SetSelectedEquipment();
				ShowCannotAbleToDisEnchant();
				InstantiateDisenchantTargetsListItems();
			};
			
			onReturnButtonClickDefault = () => {
				// The first callback hands the list controller to its BuildLoadAsseBundleNameList,
				// and the second callback is empty.
				SceneLoader.Instance.LoadSceneAsync("DisenchantTargetEquipmentList", (controller) => {
					var c = (controller as DisenchantTargetEquipmentListSceneController);
					c.BuildLoadAsseBundleNameList();
				}, (controller) => {}, true);
			};
		}
		
		/// <summary>
		/// Must run before onBeforeEnter fires, because entry reads all three values; unitVO and
		/// the material may be null.
		/// </summary>
		public void Initialize (EquipmentVO equipmentVO, UnitVO unitVO = null, ItemVO disenchantItemVO = null) {
			_equipmentVO = equipmentVO;
			_unitVO = unitVO;
			_disenchantItemVO = disenchantItemVO;
		}

		private void SetSelectedEquipment () {
			_selectedEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData (_equipmentVO, _equipmentIconTextures);
		}
		
		private void ShowCannotAbleToDisEnchant () {
			bool ableToDisEnchant = AbleToDisEnchant ();
			// When material is missing, both the lack logo and the error message show; the
			// description shows only when material is held.
			_requireMaterialsGO.FindDeep ("LackMaterialLogo").SetActive (!ableToDisEnchant);
			var description = gameObject.transform.FindDeep ("Description");
			var errorMessage = gameObject.transform.FindDeep ("ErrorMessage");
			description.SetActive (ableToDisEnchant);
			errorMessage.SetActive (!ableToDisEnchant);
		}
		
		// Whether the disenchant material (equip_info's disenchant_item) is held, as ConfirmDisenchantWindow counts it.
		private bool AbleToDisEnchant () {
			return _disenchantItemVO != null && _disenchantItemVO.num > 0;
		}
		
		private void InstantiateDisenchantTargetsListItems () {
			for (int i = 0; i < _equipmentVO.enchant_infoVOs.Count; i++) {
				var enchantInfoVO = _equipmentVO.enchant_infoVOs [i];
				var listItem = Instantiate (_disenchantTargetsListItemPrefab).transform;
				var listItemComponent = listItem.GetComponent<DisenchantTargetsListItem>();
				listItem.SetParent (_disenchantTargetsListGO.transform, false);
				// The loop index i is stored in the row and handed back on click, so it matches
				// the row's position in _disenchantTargetsListItemsList.
				listItemComponent.SetData (enchantInfoVO, i);
				_disenchantTargetsListItemsList.Add (listItemComponent);
				// The lambda captures this iteration's listItem, so each row's click moves the
				// cursor under its own transform.
				listItemComponent.onClick = (argEnchantInfoVO, indexInList) => {
					OnClickDisenchantItemsListItem(listItem, argEnchantInfoVO, indexInList);
				};
			}
		}
		
		private void OnClickDisenchantItemsListItem (Transform targetListItem, EnchantInfoVO enchantInfoVO, int indexInList) {
			_currentSelectedEnchantInfoVO = enchantInfoVO;
			if (_selectedCursor == null) {
				_selectedCursor = Instantiate (_selectedCursorPrefab).transform;
			}
			// SetParent with false keeps the cursor's local position, so it sits at the same
			// offset inside whichever row is clicked.
			_selectedCursor.SetParent (targetListItem, false);
			
			// Only the row at indexInList gets the selected color and every other row is reset;
			// for example, clicking row 2 of 4 tints row 2 and clears rows 0, 1 and 3.
			for (int i = 0; i < _disenchantTargetsListItemsList.Count; i++) {
				if (i != indexInList) {
					_disenchantTargetsListItemsList [i].SetSelectedColor (false);
				} else {
					_disenchantTargetsListItemsList [i].SetSelectedColor (true);
				}
			}
			
			// Nothing here disables the button again, so after the first valid click it stays
			// enabled for the rest of the entry.
			if (AbleToDisEnchant ()) {
				_disenchantColorButton.interactable = true;
			}
		}
		
		public void OnClickDisenchantButton () {
			Disenchant ();
		}
	
		private void Disenchant () {
			// Stops a button press made before any row has been chosen.
			if (_currentSelectedEnchantInfoVO == null) return;
			DisenchantResultWindow window = Instantiate (_disenchantResultWindowPrefab).GetComponent <DisenchantResultWindow>();
			App.proxy.enchantProxy.Disenchant (_equipmentVO, _currentSelectedEnchantInfoVO, (newEquiupmentVO, deletedEnchantInfoVO) => {
				// The face icon is passed only if a unit exists and its icon was loaded for this
				// scene; otherwise the overload without a texture is used.
				if(_unitVO != null && assetBundleNameToAssetMap.Keys.Contains(_unitVO.face_icon_image_path)) {
					window.Initialize (_equipmentVO, newEquiupmentVO, deletedEnchantInfoVO, _equipmentIconTextures, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
				} else {
					window.Initialize (_equipmentVO, newEquiupmentVO, deletedEnchantInfoVO, _equipmentIconTextures);
				}
				WindowManager.OpenWithModal (window, true);
			});
		}

		protected override void OnQuitCompleteLocal () {
			Dispose ();
		}
		
		public void BuildLoadAsseBundleNameList (string face_icon_image_path) {
			loadAssetBundleNameList.Add (face_icon_image_path);
		}
		
		public override void Dispose () {
			_disenchantTargetsListItemsList.Clear ();
			_currentSelectedEnchantInfoVO = null;
			// Destroying the rows also destroys the cursor parented under one of them; Unity then
			// reports _selectedCursor as null, so the next click creates a new one.
			foreach (Transform listChild in _disenchantTargetsListGO.transform) {
				Destroy (listChild.gameObject);
			}
			if (_equipmentIconTextures != null) {
				Destroy (_equipmentIconTextures.gameObject);
				_equipmentIconTextures = null;
			}
			base.Dispose();
		}
		
	}
	
}
