/*
 * Drives a menu of five produceable facility buttons: money, soul, weapon material, armor material
 * and katagami. Before each scene entry, Initialize clears the previous state and matches the
 * player's garden objects against the facility codes in gameInfoVO. It stores each match, maps it
 * to its button, and hands every button its VO and the shared selection callback. Selecting a
 * button deselects the others and enables the operation buttons. Activating sends the selected
 * facility to the proxy, and all buttons are refreshed on the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Proxy;

namespace Jalriren.SceneController
{
	public class ProduceableFacilityMenuSceneController : SceneControllerBase
	{
		[SerializeField] ProduceableFacilityButton _moneyProduceableFacilityButton;
		[SerializeField] ProduceableFacilityButton _soulProduceableFacilityButton;
		[SerializeField] ProduceableFacilityButton _weaponMaterialProduceableFacilityButton;
		[SerializeField] ProduceableFacilityButton _armorMaterialProduceableFacilityButton;
		[SerializeField] ProduceableFacilityButton _katagamiProduceableFacilityButton;
		// Prefabs
		[SerializeField, HideInInspector] GameObject __detailWindowPrefab;
		/// <summary>
		/// Static, so every instance shares it, and the value set by the latest Awake is the one
		/// read through detailWindowPrefab.
		/// </summary>
		private static GameObject _detailWindowPrefab;
		public static GameObject detailWindowPrefab { get { return _detailWindowPrefab; } }
		// VOs
		private GardenObjectVO _moneyProduceableFacility;
		private GardenObjectVO _soulProduceableFacility;
		private GardenObjectVO _weaponMaterialProduceableFacility;
		private GardenObjectVO _armorMaterialProduceableFacility;
		private GardenObjectVO _katagamiProduceableFacility;
		
		private ProduceableFacilityButton _selectedProduceableFacilityButton;
		private ProduceableFacilityButton selectedProduceableFacilityButton
		{
			get
			{
				return _selectedProduceableFacilityButton;
			}
			set
			{
				_selectedProduceableFacilityButton = value;
				
				// Both objects are looked up by name on every assignment. A null selection clears
				// the name text and makes the operation group non-interactable, so the activate
				// and info buttons cannot be pressed without a selection.
				Text selectedFacilityNameText = this.FindDeep("SelectedFacilityNameText", true).GetComponent<Text>();
				CanvasGroup operationButtonGroup = this.FindDeep("OperationButtonGroup", true).GetComponent<CanvasGroup>();
				if (_selectedProduceableFacilityButton != null)
				{
					selectedFacilityNameText.text = _selectedProduceableFacilityButton.gardenObjectVO.name;
					operationButtonGroup.interactable = true;
				}
				else
				{
					selectedFacilityNameText.text = string.Empty;
					operationButtonGroup.interactable = false;
				}
			}
		}
		
		/// <summary>
		/// Built in Initialize and emptied in Dispose; OnFacilitySelected walks it to pick the
		/// selected button.
		/// </summary>
		private Dictionary<GardenObjectVO, ProduceableFacilityButton> _voToButtonMap = new Dictionary<GardenObjectVO, ProduceableFacilityButton>();
		
		public override string sceneName { get { return "ProduceableFacilityMenu"; } }
		public override DisplayType displayType { get { return DisplayType.Fullscreen; } }
		
		protected override void Awake()
		{
			base.Awake();
			
			// Initialize runs before each scene entry rather than once, which is why it begins by
			// disposing the previous state.
			this.onBeforeEnter += Initialize;
			this.onReturnButtonClickDefault = delegate() { MainMenuSceneController.Load(null); };
			
			_detailWindowPrefab = __detailWindowPrefab;
		}
		
		void Initialize()
		{
			// Resets the selection, facility fields, buttons and map so each entry starts empty; a
			// facility missing from gardenObjectVOs leaves its field null.
			Dispose();
			
			foreach (var gardenObjectVO in App.core.gardenObjectVOs)
			{
				// The else-if chain lets each VO match at most one facility code. If two VOs share
				// a code, the later one overwrites the field and both map to the same button.
				// Dictionary.Add throws if the same VO instance appears twice.
				if (gardenObjectVO.item_code == App.core.gameInfoVO.money_produceable_facility_code)
				{
					_moneyProduceableFacility = gardenObjectVO;
					_voToButtonMap.Add(gardenObjectVO, _moneyProduceableFacilityButton);
				}
				else if (gardenObjectVO.item_code == App.core.gameInfoVO.soul_produceable_facility_code)
				{
					_soulProduceableFacility = gardenObjectVO;
					_voToButtonMap.Add(gardenObjectVO, _soulProduceableFacilityButton);
				}
				else if (gardenObjectVO.item_code == App.core.gameInfoVO.weapon_material_produceable_facility_code)
				{
					_weaponMaterialProduceableFacility = gardenObjectVO;
					_voToButtonMap.Add(gardenObjectVO, _weaponMaterialProduceableFacilityButton);
				}
				else if (gardenObjectVO.item_code == App.core.gameInfoVO.armor_material_produceable_facility_code)
				{
					_armorMaterialProduceableFacility = gardenObjectVO;
					_voToButtonMap.Add(gardenObjectVO, _armorMaterialProduceableFacilityButton);
				}
				else if (gardenObjectVO.item_code == App.core.gameInfoVO.katagami_produceable_facility_code)
				{
					_katagamiProduceableFacility = gardenObjectVO;
					_voToButtonMap.Add(gardenObjectVO, _katagamiProduceableFacilityButton);
				}
			}
			
			// Buttons are initialized even when no VO matched, in which case they receive null.
			_moneyProduceableFacilityButton.Initialize(_moneyProduceableFacility, OnFacilitySelected);
			_soulProduceableFacilityButton.Initialize(_soulProduceableFacility, OnFacilitySelected);
			_weaponMaterialProduceableFacilityButton.Initialize(_weaponMaterialProduceableFacility, OnFacilitySelected);
			_armorMaterialProduceableFacilityButton.Initialize(_armorMaterialProduceableFacility, OnFacilitySelected);
			_katagamiProduceableFacilityButton.Initialize(_katagamiProduceableFacility, OnFacilitySelected);
		}
		
		
		
		private void SwitchActive(GardenObjectVO gardenObjectVO)
		{
			// The reply refreshes all five buttons, not only the switched one; the third argument
			// is passed as null.
			App.proxy.produceableFacilityProxy.SwitchActive(new List<GardenObjectVO>() { gardenObjectVO }, delegate(List<GardenObjectVO> updatedGardenObjectVOList) {
				_moneyProduceableFacilityButton.UpdateGardenObjectVO();
				_soulProduceableFacilityButton.UpdateGardenObjectVO();
				_weaponMaterialProduceableFacilityButton.UpdateGardenObjectVO();
				_armorMaterialProduceableFacilityButton.UpdateGardenObjectVO();
				_katagamiProduceableFacilityButton.UpdateGardenObjectVO();
			}, null);
		}
		
		
		public override void Dispose()
		{
			// Clearing the selection goes through the setter, so the name text and the operation
			// group reset as well.
			this.selectedProduceableFacilityButton = null;
			_moneyProduceableFacility = null;
			_soulProduceableFacility = null;
			_weaponMaterialProduceableFacility = null;
			_armorMaterialProduceableFacility = null;
			_katagamiProduceableFacility = null;
			
			_moneyProduceableFacilityButton.Dispose();
			_soulProduceableFacilityButton.Dispose();
			_weaponMaterialProduceableFacilityButton.Dispose();
			_armorMaterialProduceableFacilityButton.Dispose();
			_katagamiProduceableFacilityButton.Dispose();
			
			_voToButtonMap.Clear();
			
			base.Dispose();
		}
		
		
		// ****************************************************************************************
		// UnityEvent
		// ****************************************************************************************
		
		public void OnClickActivateButton()
		{
			// Expects a selection; the operation group is interactable only while one exists.
			SwitchActive(this.selectedProduceableFacilityButton.gardenObjectVO);
		}
		
		public void OnClickReinforceButton()
		{
			Debug.logger.LogWarning("Warning", "TODO: 強化");
		}
		
		public void OnClickInfoButton()
		{
			this.selectedProduceableFacilityButton.OpenDetailWindow();
		}
		
		
		private void OnFacilitySelected(GardenObjectVO gardenObjectVO)
		{
			foreach (var pair in _voToButtonMap)
			{
				var vo = pair.Key;
				var button = pair.Value;
				
				// Buttons are matched by VO id, not by reference. Every other button is
				// deselected, and the one with the same id becomes the selection. An id with no
				// entry deselects all buttons but leaves the previous selection in the field.
				if (vo.id != gardenObjectVO.id)
				{
					button.Deselect();
				}
				else
				{
					this.selectedProduceableFacilityButton = button;
				}
			}
		}
	}
}
