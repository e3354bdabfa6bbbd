/*
 * Shows a full-screen detail view of one unit in two pages: the first holds experience, equipment,
 * abilities, strategy and action buttons, and the second holds stat totals and a per-source
 * breakdown. The static Load fetches the unit, then opens the scene with two callbacks: the first
 * queues the asset bundle paths whose assets are later read back from assetBundleNameToAssetMap,
 * and the second stores the unit through Initialize. When the scene is about to show, the handler
 * registered in Awake resets the view and calls UpdateData, which fills both pages from the one
 * shared _unitVO. Button handlers leave for other scenes, and several of them return here through
 * Load with infoOnly false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Jalriren.Core;
using Jalriren.Util;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Sound;

using Scenes.UnitMenu.Ability;
using Scenes.HeroineMenu;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Scene controller for the unit detail screen; every Set and Update method reads the _unitVO
	/// stored by Initialize, so none of them may run before it.
	/// </summary>
	public class UnitDetailSceneController : SceneControllerBase
	{
		#region interfase

		public override DisplayType displayType { get { return DisplayType.Fullscreen; } }

		public override string sceneName { get { return "UnitDetail"; } }

		/// <summary>
		/// Keeps whatever music was already playing instead of switching tracks when this scene
		/// opens.
		/// </summary>
		public override string bgmName { get { return bgmContinued; } }

		#endregion interfase

		#region variable

		/// <summary>
		/// Unit being shown; set by Initialize and read by every page-filling method, the rename
		/// flow and the buttons that pass it on to other scenes.
		/// </summary>
		private VO.UnitVO _unitVO;
		[SerializeField] private GameObject _detailContentGO = null;
		[SerializeField] private GameObject _tabGroupGO = null;
		[SerializeField] private GameObject _page1GO = null;
		[SerializeField] private GameObject _page2GO = null;
		[SerializeField] private GameObject _unitFaceIcon = null;
		[SerializeField] private GameObject _unitFaceSceneGO = null;
		[SerializeField] private GameObject _unitFaceViewSceneGO = null;
		[SerializeField] private GameObject _buttonGroupGO = null;
		/// <summary>
		/// When true, the action buttons and the rename button stay hidden, so the screen is view
		/// only; set by Initialize and defaults to true there.
		/// </summary>
		private bool _infoOnly = false;
		[SerializeField] private SkillIconAsset _skillIconAsset = null;
		[SerializeField] private GameObject[] _activeAbilityGOs = null;
		[SerializeField] private GameObject[] _passiveAbilityGOs = null;
		[SerializeField] private Texture2D[] _strategyTextures = null;
		/// <summary>
		/// Maps an ability's index value to the slot it is drawn in, through IndexOf: index 1 goes
		/// to slot 0, 11 to slot 4, 21 to slot 8 and 32 to slot 11. A value not in this list yields
		/// -1, which the drawing loop never reaches.
		/// </summary>
		private List<int> _icon_position = new List<int> { 1,  2,   3,  4,  11,  12,  13,  14,  21,  22,  31,  32 };
		[SerializeField] private GameObject _changeEquipmentsButtonGO = null;
		[SerializeField] private GameObject _changeAbilitiesButtonGO = null;
		[SerializeField] private GameObject[] _statusBoards = null;
		[SerializeField] private GameObject[] _activeAbilityLvBonusButtonGOs = null;
		/// <summary>
		/// Whether the base column of the detail boards includes the active ability level bonus;
		/// reset to true each time the scene is entered.
		/// </summary>
		private bool _activeAbilityLvBonusOn = true;
		/// <summary>
		/// Child object names on the base status board, in the same order as the hp, mp, strength,
		/// intellect, agility, dexterity and mind fields read in SetTotalStatusBoard and
		/// SetDetailStatusBoard.
		/// </summary>
		private List<string> _base_status_names = new List<string> { "Hp", "Mp", "Strength", "Intellect", "Agility", "Dexterity", "Mind"                     };
		/// <summary>
		/// Child object names on the offense, defense and resistance boards; position k pairs with
		/// the unit's attribute fields 1, 2, 3, 10, 11, 12, 20 and 21 in that order.
		/// </summary>
		private List<string> _other_status_names = new List<string> { "Strike", "Slash", "Stick", "Fire", "Water", "Wind", "Holy", "Curse"                       };
		private StrategyAsset _strategy_asset = new StrategyAsset();
		[SerializeField] private Text _charNameText = null;
		[SerializeField] private GameObject _renameButtonGO = null;
		[SerializeField] private GameObject _renameConfirmWindowPrafab = null;

		#endregion variable

		#region function

		/// <summary>
		/// Entry point for opening this screen. An owned unit is reloaded with LoadUnitSelf and the
		/// passed unitVO is then used; another player's unit is fetched with LoadOthersSelf and the
		/// VO it delivers replaces the passed one. A null backButtonCallabck leaves
		/// onReturnButtonClick null, so OnClickReturnButton falls back to returning to the unit
		/// list.
		/// </summary>
		public static void Load(VO.UnitVO unitVO, List<VO.UnitVO> unitVOList, System.Action backButtonCallabck, bool infoOnly = true)
		{
			if(unitVO.isOwn)
			{
				App.proxy.unitProxy.LoadUnitSelf(unitVO.id,
					() => {
						// The first callback queues the asset paths for this unit and the second
						// stores the unit and its return callback; the same two steps are repeated
						// in the other branch.
						SceneLoader.Instance.LoadSceneAsync("UnitDetail",
							(baseC) => {
								UnitDetailSceneController controller = baseC as UnitDetailSceneController;
								controller.BuildLoadAsseBundleNameList(unitVO);
							},
							(baseC) => {
								UnitDetailSceneController controller = baseC as UnitDetailSceneController;
								controller.Initialize(unitVO, unitVOList, infoOnly);
								controller.onReturnButtonClick = backButtonCallabck;
							});
					});
			}
			else
			{
				App.proxy.unitProxy.LoadOthersSelf(unitVO.id,
					(VO.UnitVO vo) => {
						SceneLoader.Instance.LoadSceneAsync("UnitDetail",
							(baseC) => {
								UnitDetailSceneController controller = baseC as UnitDetailSceneController;
								controller.BuildLoadAsseBundleNameList(vo);
							},
							(baseC) => {
								UnitDetailSceneController controller = baseC as UnitDetailSceneController;
								controller.Initialize(vo, unitVOList, infoOnly);
								controller.onReturnButtonClick = backButtonCallabck;
							});
					});
			}
		}

		/// <summary>
		/// Registers the enter handler once per controller instance, so each entry into the scene
		/// redraws from the current _unitVO.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			onBeforeEnter += () =>
			{
				Debug.logger.LogWarning("Warning", "UnitDetailSceneController.onBeforeEnter called");
				mainGO.SetActive(true);
				// Closes any zoomed face view left open and drops its button listener before the
				// page is rebuilt.
				CloseUnitFace();
				// Rebuilds the face scene from the prefab loaded for this unit, replacing whatever
				// a previous unit left under the container.
				SetFaceScene();
				// Resets the level bonus toggle so the first button shows and the flag is true,
				// matching what SetDetailStatus will draw inside UpdateData.
				_activeAbilityLvBonusButtonGOs[0].SetActive(true);
				_activeAbilityLvBonusButtonGOs[1].SetActive(false);
				_activeAbilityLvBonusOn = true;
				UpdateData();
				// Default return target, used only when no explicit onReturnButtonClick was given.
				onReturnButtonClickDefault = () => ReturnUnitList();
			};
		}

		/// <summary>
		/// Only stores state; drawing is left to the enter handler registered in Awake. unitVOList
		/// is accepted but not stored.
		/// </summary>
		public void Initialize(UnitVO unitVO, List<UnitVO> unitVOList, bool infoOnly = true)
		{
			Debug.logger.LogWarning("Warning", "UnitDetailSceneController.Initialize called");
			_unitVO = unitVO;
			_infoOnly = infoOnly;
		}

		/// <summary>
		/// Opens the unit list scene; its second callback is empty, so that controller needs no
		/// setup beyond its asset list.
		/// </summary>
		public void ReturnUnitList()
		{
			SceneLoader.Instance.LoadSceneAsync("UnitList",
				(baseC) => {
					UnitListSceneController controller = baseC as UnitListSceneController;
					controller.BuildLoadAsseBundleNameList();
				},
				(baseC) => {
				});
		}

		/// <summary>
		/// Redraws both pages, the header and the tabs from _unitVO. SetPageTabs runs after
		/// UpdateRenameButtonState, and through ChangePage(0) it sets the rename button state again
		/// for page one.
		/// </summary>
		public void UpdateData()
		{
			UpdatePage1();
			UpdatePage2();
			SetBaseInfo();
			UpdateRenameButtonState();
			SetPageTabs();

			GameObject unitLockToggleGO = transform.FindDeep("UnitLockToggle");
			// The lock toggle is hidden for the player's own character and for units owned by
			// someone else, and set up only for other owned units.
			if(_unitVO.player_unit_flg || !_unitVO.isOwn)
			{
				unitLockToggleGO.SetActive(false);
			}
			else
			{
				unitLockToggleGO.SetActive(true);
				unitLockToggleGO.GetComponent<UnitLockToggle>().Initialize(_unitVO);
			}
			GameObject BackGroundsGO = transform.FindDeep("BackGrounds");
			GameObject UnitBackGO = BackGroundsGO.FindDeep("UnitBack");
			GameObject PlayerUnitBackGO = BackGroundsGO.FindDeep("PlayerUnitBack");
			// Exactly one of the two backgrounds is shown, chosen by whether this is the player's
			// own character.
			UnitBackGO.SetActive(!_unitVO.player_unit_flg);
			PlayerUnitBackGO.SetActive(_unitVO.player_unit_flg);
		}

		private void UpdatePage1()
		{
			SetButtonGroup();
			SetStatuses();
			SetEquipments();
			SetActiveAbilities();
			SetPassiveAbilities();
			SetStrategy();
		}

		private void UpdatePage2()
		{
			SetTotalStatus();
			SetDetailStatus();
			SetDetailStetusTabs();
		}

		/// <summary>
		/// Fills the header and prepares the face icon, which stays hidden until page two is
		/// selected in ChangePage.
		/// </summary>
		private void SetBaseInfo()
		{
			GameObject BaseInfoGO = _detailContentGO.FindDeep("BaseInfo");
			BaseInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO);
			// The icon texture comes from the asset map under the same path that
			// BuildLoadAsseBundleNameList queued.
			_unitFaceIcon.GetComponent<UnitFaceIcon>().Initialize(_unitVO, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
			_unitFaceIcon.SetActive(false);
		}

		#region Rename

		/// <summary>
		/// Opens a modal confirmation from the prefab; on confirm, Rename sends the change to the
		/// server.
		/// </summary>
		public void OnClickNameChangeButton()
		{
			ConfirmRenameWindow confirmRenameWindowPrafab = Instantiate(_renameConfirmWindowPrafab).GetComponent<ConfirmRenameWindow>();
			confirmRenameWindowPrafab.Initialize(_unitVO, () => Rename());
			WindowManager.OpenWithModal(confirmRenameWindowPrafab);
		}

		#endregion Rename

		#region PageTab

		/// <summary>
		/// Wires the two page tabs. Each closure captures a copy of the loop index, so tab 0 always
		/// opens page 0 and tab 1 page 1 rather than the final loop value.
		/// </summary>
		private void SetPageTabs()
		{
			ClearPageTabs();
			for(int i = 0; i < 2; i++)
			{
				int index = i;
				Toggle toggle = _tabGroupGO.FindDeep("Tabs").transform.GetChild(i).GetComponent<Toggle>();
				toggle.onValueChanged.RemoveAllListeners();
				toggle.onValueChanged.AddListener((flg) => {
					OnClickPageTab(flg, index);
					// The sound plays on every value change, including when a tab is switched off,
					// while the page changes only when the tab turns on.
					GetComponent<SEContainer>().PlaySE();

				});
			}
		}

		/// <summary>
		/// Toggle groups fire for both the tab turning off and the one turning on; ignoring false
		/// keeps ChangePage to one call per switch.
		/// </summary>
		public void OnClickPageTab(bool flg, int index)
		{
			if(flg)
			{
				ChangePage(index);
			}
		}

		public void OnClickCloseButton()
		{
			OnClickReturnButton();
		}

		/// <summary>
		/// Shows page 0 or 1 by scaling; any other index falls back to page 0. The face icon
		/// appears only on page 1. The rename button state is set again after each switch.
		/// </summary>
		public void ChangePage(int index)
		{
			switch(index)
			{
				case 0:
					_page1GO.transform.localScale = ActiveToScale(true);
					_page2GO.transform.localScale = ActiveToScale(false);
					_unitFaceIcon.SetActive(false);
					break;
				case 1:
					_page1GO.transform.localScale = ActiveToScale(false);
					_page2GO.transform.localScale = ActiveToScale(true);
					_unitFaceIcon.SetActive(true);
					break;
				default:
					_page1GO.transform.localScale = ActiveToScale(true);
					_page2GO.transform.localScale = ActiveToScale(false);
					_unitFaceIcon.SetActive(false);
					break;
			}
			UpdateRenameButtonState();
		}

		/// <summary>
		/// Hides a page by squashing its X scale to 0 instead of deactivating it, so the page
		/// object stays active while it is not visible.
		/// </summary>
		private Vector3 ActiveToScale(bool active)
		{
			if(active)
			{
				return new Vector3(1f, 1f, 1f);
			}
			else
			{
				return new Vector3(0f, 1f, 1f);
			}
		}

		/// <summary>
		/// Removes the listeners before setting the Equip tab on, so that assignment does not
		/// trigger OnClickPageTab or the sound, then shows page 0 directly.
		/// </summary>
		private void ClearPageTabs()
		{
			for(int i = 0; i < 2; i++)
			{
				Toggle toggle = _tabGroupGO.FindDeep("Tabs").transform.GetChild(i).GetComponent<Toggle>();
				toggle.onValueChanged.RemoveAllListeners();
			}
			_tabGroupGO.FindDeep("Equip").GetComponent<Toggle>().isOn = true;
			ChangePage(0);
		}

		#endregion PageTab

		#region Page1

		/// <summary>
		/// Action buttons appear only for an owned unit opened in edit mode. The player's own
		/// character gets only job change, while other units get compose, evolve and bulk acquire
		/// instead.
		/// </summary>
		private void SetButtonGroup()
		{
			if(_unitVO.isOwn && !_infoOnly)
			{
				_buttonGroupGO.SetActive(true);
				_changeEquipmentsButtonGO.SetActive(true);
				_changeAbilitiesButtonGO.SetActive(true);
				if(_unitVO.player_unit_flg)
				{
					_buttonGroupGO.FindDeep("JobChangeButton").SetActive(true);
					_buttonGroupGO.FindDeep("ComposeButton").SetActive(false);
					_buttonGroupGO.FindDeep("EvolveButton").SetActive(false);
					_buttonGroupGO.FindDeep("BulkAcquireButton").SetActive(false);
				}
				else
				{
					_buttonGroupGO.FindDeep("JobChangeButton").SetActive(false);
					_buttonGroupGO.FindDeep("ComposeButton").SetActive(true);
					_buttonGroupGO.FindDeep("EvolveButton").SetActive(true);
					_buttonGroupGO.FindDeep("BulkAcquireButton").SetActive(true);
				}
			}
			else
			{
				_buttonGroupGO.SetActive(false);
				_changeEquipmentsButtonGO.SetActive(false);
				_changeAbilitiesButtonGO.SetActive(false);
			}
		}

		private void SetStatuses()
		{
			// Shows experience as "exp/next_exp" and fills the gauge with their ratio, for example
			// 30 of 120 gives a fill of 0.25; merit experience is shown with comma grouping.
			_page1GO.FindDeep("ExpValue").GetComponent<Text>().text = _unitVO.exp.ToString() + "/" + _unitVO.next_exp;
			_page1GO.FindDeep("ExpGauge").GetComponent<Image>().fillAmount = (float)_unitVO.exp / (float)_unitVO.next_exp;
			_page1GO.FindDeep("MeritExpValue").GetComponent<Text>().text = Utils.ConvertIntegerToCommaString(_unitVO.merit_exp);
		}

		/// <summary>
		/// Each slot name here must match a child under Equipments; each slot is filled from the
		/// matching field on the unit.
		/// </summary>
		private void SetEquipments()
		{
			GameObject EquipmentsGO = _page1GO.FindDeep("Equipments");
			SetEquipment(EquipmentsGO.FindDeep("Weapon"), _unitVO.weapon);
			SetEquipment(EquipmentsGO.FindDeep("Shield"), _unitVO.shield);
			SetEquipment(EquipmentsGO.FindDeep("Arm"), _unitVO.arm);
			SetEquipment(EquipmentsGO.FindDeep("Armor"), _unitVO.armor);
			SetEquipment(EquipmentsGO.FindDeep("LowerPart"), _unitVO.lower_part);
			SetEquipment(EquipmentsGO.FindDeep("Accessory"), _unitVO.accessory);
		}

		/// <summary>
		/// An empty slot shows a fixed "not equipped" label. The long tap handler is replaced on
		/// every call, so a redraw never stacks handlers.
		/// </summary>
		private void SetEquipment(GameObject go, EquipmentVO vo)
		{
			go.FindDeep("Name").GetComponent<Text>().text = vo == null ? "装備していません" : vo.name;
			go.GetComponent<LongTap>().onLongTap = () => { ToolTipManager.OpenEquipmentToolTip(vo); };
		}

		/// <summary>
		/// Clears all slots to the locked state first, then draws only the abilities marked as set,
		/// each placed by _icon_position. Slots with no ability keep their lock icon.
		/// </summary>
		private void SetActiveAbilities()
		{
			ClearActiveAbilities();
			Dictionary<int, ActiveAbilityVO> activeAbilityVOs = new Dictionary<int, ActiveAbilityVO>();
			var where = _unitVO.active_abilities.Where(a => a.is_set == true);
			foreach(ActiveAbilityVO vo in where)
			{
				// Keyed by display slot, not by ability index; for example an ability with index
				// 12 lands under key 5.
				activeAbilityVOs.Add(_icon_position.IndexOf(vo.index), vo);
			}
			for(int i = 0; i < _activeAbilityGOs.Length; i++)
			{
				if(activeAbilityVOs.ContainsKey(i))
				{
					// Copied so the long tap closure reads this slot's ability rather than the
					// final loop value.
					int index = i;
					_activeAbilityGOs[i].FindDeep("SkillIcon").SetActive(true);
					_activeAbilityGOs[i].FindDeep("SkillIcon").GetComponent<SkillIcon>().SetData(activeAbilityVOs[index], (Texture2D)assetBundleNameToAssetMap[activeAbilityVOs[index].icon_image_path], _skillIconAsset);
					_activeAbilityGOs[i].FindDeep("SkillIcon").GetComponent<LongTap>().onLongTap = () => {
						ToolTipManager.Open(ActiveAbilityToolTip.Build(activeAbilityVOs[index]));
					};
					_activeAbilityGOs[i].FindDeep("LevelText").GetComponent<Text>().text = activeAbilityVOs[index].level_label;
					_activeAbilityGOs[i].FindDeep("IconLock").SetActive(false);
				}
			}
		}

		/// <summary>
		/// Slots below passive_limit_count show either a set ability or an empty marker; slots at
		/// or past the limit stay blank after the clear. For example, with a limit of 3 and one set
		/// ability, slot 0 shows it, slots 1 and 2 show the empty marker and the rest show nothing.
		/// </summary>
		private void SetPassiveAbilities()
		{
			ClearPassiveAbilities();
			List<PassiveAbilityVO> passiveAbilityVOs = _unitVO.passive_abilities.Where(a => a.is_set == true).ToList();
			for(int i = 0; i < _passiveAbilityGOs.Length; i++)
			{
				if(i < _unitVO.passive_limit_count)
				{
					if(i < passiveAbilityVOs.Count)
					{
						GameObject go = _passiveAbilityGOs[i].FindDeep("Set");
						int index = i;
						go.SetActive(true);
						go.FindDeep("Name").GetComponent<Text>().text = passiveAbilityVOs[index].name;
						// The closure reads through the captured index copy, which is needed
						// because the loop variable changes after the handler is assigned.
						go.GetComponent<LongTap>().onLongTap = () => { ToolTipManager.Open(PassiveAbilityToolTip.Build(passiveAbilityVOs[index])); };
					}
					else
					{
						_passiveAbilityGOs[i].FindDeep("UnSet").SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// ai_type indexes both the texture array and the strategy asset's type list, so both must
		/// hold an entry for every value the unit can have.
		/// </summary>
		private void SetStrategy()
		{
			GameObject StrategyGO = _page1GO.FindDeep("Strategy");
			StrategyGO.FindDeep("Icon").GetComponent<RawImage>().texture = _strategyTextures[_unitVO.ai_type];
			StrategyGO.FindDeep("Text").GetComponent<Text>().text = _strategy_asset.typeList[_unitVO.ai_type].trend;
		}

		/// <summary>
		/// Destroys the previous face scene children, then places a new instance of the loaded
		/// prefab at half size. The zoom view reuses the sprite from the prefab's own Image child
		/// rather than from the new instance.
		/// </summary>
		private void SetFaceScene()
		{
			foreach(Transform item in _unitFaceSceneGO.transform)
			{
				Destroy(item.gameObject);
			}
			Transform faceScene = Instantiate((GameObject)assetBundleNameToAssetMap[_unitVO.face_scene_image_path]).transform;
			faceScene.SetParent(_unitFaceSceneGO.transform, false);
			faceScene.localScale = new Vector3(0.5f, 0.5f, 1f);
			_unitFaceViewSceneGO.FindDeep("Image").GetComponent<Image>().sprite = ((GameObject)assetBundleNameToAssetMap[_unitVO.face_scene_image_path]).FindDeep("Image").GetComponent<Image>().sprite;
		}

		/// <summary>
		/// The player's own character goes straight to merit type selection. Other units are
		/// reloaded first, then their merit bonus is fetched, and that result is passed to the
		/// merit status change scene.
		/// </summary>
		public void OnClickMeritButton()
		{
			if(_unitVO.player_unit_flg)
			{
				SceneLoader.Instance.LoadSceneAsync("MeritTypeSelect",
					(controller) => {
						MeritTypeSelectSceneController meritTypeSelectSceneController = (MeritTypeSelectSceneController)controller;
						meritTypeSelectSceneController.BuildLoadAsseBundleNameList(_unitVO);
					},
					(controller) => {
						MeritTypeSelectSceneController meritTypeSelectSceneController = (MeritTypeSelectSceneController)controller;
						meritTypeSelectSceneController.Initialize(_unitVO);
					});
			}
			else
			{
				App.proxy.unitProxy.LoadUnitSelf(_unitVO.id,
					() => {
						App.proxy.unitProxy.MeritBonus(_unitVO,
							(VO.MeritBonusVO meritBonusVO) => {
								SceneLoader.Instance.LoadSceneAsync("MeritStatusesChange",
									(controller) => {
										MeritStatusesChangeSceneController meritStatusesChangeSceneController = (MeritStatusesChangeSceneController)controller;
										meritStatusesChangeSceneController.BuildLoadAsseBundleNameList(_unitVO);
									},
									(controller) => {
										MeritStatusesChangeSceneController meritStatusesChangeSceneController = (MeritStatusesChangeSceneController)controller;
										meritStatusesChangeSceneController.Initialize(_unitVO, meritBonusVO);
									});
							});
					});
			}
		}

		/// <summary>
		/// After the job list loads, the job change scene opens. Both finishing it and pressing
		/// return reopen this screen in edit mode through Load with no return callback, so
		/// returning from here then falls back to the unit list.
		/// </summary>
		public void OnClickJobChangeButton()
		{
			App.proxy.unitProxy.LoadHeroineAllJobs(
				(List<JobMasterVO> jobVOs) => {
					App.sceneLoader.LoadSceneAsync("ChangeJob",
						(c) => {
							ChangeJobScene scene = (ChangeJobScene)c;
							scene.CreateAssetBundleList();
						},
						(c) => {
							ChangeJobScene scene = (ChangeJobScene)c;
							scene.Init(jobVOs, () => Load(_unitVO, null, null, false));
							scene.onReturnButtonClick = () => Load(_unitVO, null, null, false);
						});
				});
		}

		/// <summary>
		/// Fetches the count of a required item first and hands it to the compose scene before
		/// Initialize runs.
		/// </summary>
		public void OnClickComposeButton()
		{
			App.proxy.composeProxy.Info(
				(int secretBookNum) => {
					SceneLoader.Instance.LoadSceneAsync("BeforeCompose",
						(controller) => {
							BeforeComposeSceneController beforeComposeSceneController = (BeforeComposeSceneController)controller;
							beforeComposeSceneController.BuildLoadAsseBundleNameList(_unitVO);
						},
						(controller) => {
							BeforeComposeSceneController beforeComposeSceneController = (BeforeComposeSceneController)controller;
							beforeComposeSceneController.secretBookNum = secretBookNum;
							beforeComposeSceneController.Initialize(_unitVO);
						});
				});
		}

		public void OnClickEvolveButton()
		{
			BeforeEvolveSceneController.Load(_unitVO);
		}

		public void OnClickBulkAcquireButton()
		{
			SceneLoader.Instance.LoadSceneAsync("BulkAcquire",
				(controller) => {
					BulkAcquireSceneController bulkAcquireSceneController = (BulkAcquireSceneController)controller;
					bulkAcquireSceneController.BuildLoadAssetBundleNameList(_unitVO);
				},
				(controller) => {
					BulkAcquireSceneController bulkAcquireSceneController = (BulkAcquireSceneController)controller;
					bulkAcquireSceneController.Initialize(_unitVO);
				});
		}

		/// <summary>
		/// Swaps the detail content for the zoomed face view and centers the image. The close
		/// listener added here is removed in CloseUnitFace, so open and close must stay paired or
		/// listeners would build up.
		/// </summary>
		public void OnClickZoomButton()
		{
			_detailContentGO.SetActive(false);
			_unitFaceViewSceneGO.SetActive(true);
			_unitFaceViewSceneGO.FindDeep("Image").transform.localPosition = new Vector3(0f, 0f);
			_unitFaceViewSceneGO.FindDeep("Button").GetComponent<Button>().onClick.AddListener(() => {
				CloseUnitFace();
			});
		}

		/// <summary>
		/// Loads the full equipment inventory before the change scene opens; returning from it
		/// reopens this screen in edit mode.
		/// </summary>
		public void OnClickChangeEquipmentButton()
		{
			App.proxy.inventoryProxy.LoadAllEquipments(
				() => {
					SceneLoader.Instance.LoadSceneAsync("EquipChange",
						(controller) => {
							EquipChangeSceneController equipChangeSceneController = (EquipChangeSceneController)controller;
							equipChangeSceneController.BuildLoadAsseBundleNameList();
						},
						(controller) => {
							EquipChangeSceneController equipChangeSceneController = (EquipChangeSceneController)controller;
							equipChangeSceneController.Initialize(_unitVO);
							equipChangeSceneController.onReturnButtonClick = () => {
								Load(_unitVO, null, null, false);
							};
						});
				});
		}

		public void OnClickChangeAbilitiesButton()
		{
			// Passes this unit as a one-item list, with this scene's name as the place to come
			// back to.
			ActiveAbilityChangeSceneController.LoadScene(_unitVO, new List<UnitVO> { _unitVO }, sceneName);
		}

		/// <summary>
		/// Restores the detail content, hides the zoom view and clears its button listeners; also
		/// run on every scene entry.
		/// </summary>
		public void CloseUnitFace()
		{
			_detailContentGO.SetActive(true);
			_unitFaceViewSceneGO.SetActive(false);
			_unitFaceViewSceneGO.FindDeep("Button").GetComponent<Button>().onClick.RemoveAllListeners();
		}
		#endregion Page1

		#region Page2

		/// <summary>
		/// Each board name here pairs with a kind number that SetTotalStatusBoard switches on: 0
		/// base, 1 offense, 2 defense, 3 resistance.
		/// </summary>
		private void SetTotalStatus()
		{
			GameObject TotalStatusGO = _page2GO.FindDeep("TotalStatus");
			SetTotalStatusBoard(TotalStatusGO.FindDeep("BaseStatus"), 0);
			SetTotalStatusBoard(TotalStatusGO.FindDeep("OffenseStatus"), 1);
			SetTotalStatusBoard(TotalStatusGO.FindDeep("DefenseStatus"), 2);
			SetTotalStatusBoard(TotalStatusGO.FindDeep("ResistanceStatus"), 3);
		}

		/// <summary>
		/// Fills every board in _statusBoards; the array position is used as the kind, so the
		/// boards must be ordered base, offense, defense, resistance.
		/// </summary>
		private void SetDetailStatus()
		{
			for(int i = 0; i < _statusBoards.Length; i++)
			{
				SetDetailStatusBoard(_statusBoards[i], i);
			}
		}



		/// <summary>
		/// Writes the unit's totals into each named child; unknown kinds do nothing. Only the
		/// resistance board formats its values as percentages.
		/// </summary>
		private void SetTotalStatusBoard(GameObject board, int kind)
		{
			switch(kind)
			{
				default:
					break;

				case 0:
					SetTotalValue(board.FindDeep(_base_status_names[0]), _unitVO.max_hp);
					SetTotalValue(board.FindDeep(_base_status_names[1]), _unitVO.max_mp);
					SetTotalValue(board.FindDeep(_base_status_names[2]), _unitVO.total_strength);
					SetTotalValue(board.FindDeep(_base_status_names[3]), _unitVO.total_intellect);
					SetTotalValue(board.FindDeep(_base_status_names[4]), _unitVO.total_agility);
					SetTotalValue(board.FindDeep(_base_status_names[5]), _unitVO.total_dexterity);
					SetTotalValue(board.FindDeep(_base_status_names[6]), _unitVO.total_mind);
					break;

				case 1:
					SetTotalValue(board.FindDeep(_other_status_names[0]), _unitVO.total_offense_attr1);
					SetTotalValue(board.FindDeep(_other_status_names[1]), _unitVO.total_offense_attr2);
					SetTotalValue(board.FindDeep(_other_status_names[2]), _unitVO.total_offense_attr3);
					SetTotalValue(board.FindDeep(_other_status_names[3]), _unitVO.total_offense_attr10);
					SetTotalValue(board.FindDeep(_other_status_names[4]), _unitVO.total_offense_attr11);
					SetTotalValue(board.FindDeep(_other_status_names[5]), _unitVO.total_offense_attr12);
					SetTotalValue(board.FindDeep(_other_status_names[6]), _unitVO.total_offense_attr20);
					SetTotalValue(board.FindDeep(_other_status_names[7]), _unitVO.total_offense_attr21);
					break;

				case 2:
					SetTotalValue(board.FindDeep(_other_status_names[0]), _unitVO.total_defense_attr1);
					SetTotalValue(board.FindDeep(_other_status_names[1]), _unitVO.total_defense_attr2);
					SetTotalValue(board.FindDeep(_other_status_names[2]), _unitVO.total_defense_attr3);
					SetTotalValue(board.FindDeep(_other_status_names[3]), _unitVO.total_defense_attr10);
					SetTotalValue(board.FindDeep(_other_status_names[4]), _unitVO.total_defense_attr11);
					SetTotalValue(board.FindDeep(_other_status_names[5]), _unitVO.total_defense_attr12);
					SetTotalValue(board.FindDeep(_other_status_names[6]), _unitVO.total_defense_attr20);
					SetTotalValue(board.FindDeep(_other_status_names[7]), _unitVO.total_defense_attr21);
					break;

				case 3:
					SetTotalValue(board.FindDeep(_other_status_names[0]), _unitVO.total_resistance_attr1, true);
					SetTotalValue(board.FindDeep(_other_status_names[1]), _unitVO.total_resistance_attr2, true);
					SetTotalValue(board.FindDeep(_other_status_names[2]), _unitVO.total_resistance_attr3, true);
					SetTotalValue(board.FindDeep(_other_status_names[3]), _unitVO.total_resistance_attr10, true);
					SetTotalValue(board.FindDeep(_other_status_names[4]), _unitVO.total_resistance_attr11, true);
					SetTotalValue(board.FindDeep(_other_status_names[5]), _unitVO.total_resistance_attr12, true);
					SetTotalValue(board.FindDeep(_other_status_names[6]), _unitVO.total_resistance_attr20, true);
					SetTotalValue(board.FindDeep(_other_status_names[7]), _unitVO.total_resistance_attr21, true);
					break;
			}
		}

		/// <summary>
		/// Fills the Base, Bonus, Merit and Equip columns for one board. With the level bonus on,
		/// the ability level bonus is added into the base column, so base 40 with bonus 5 shows 45;
		/// when off it shows 40. The resistance board never adds that bonus and always shows 0 for
		/// bonus and merit.
		/// </summary>
		private void SetDetailStatusBoard(GameObject board, int kind)
		{
			if(_activeAbilityLvBonusOn)
			{
				switch(kind)
				{
					default:
						break;

					case 0:
						SetDetailValue(board.FindDeep(_base_status_names[0]), _unitVO.base_hp + _unitVO.active_ability_lv_bonus_hp, _unitVO.hp, _unitVO.merit_hp, GetEquipmentsStatus("hp"));
						SetDetailValue(board.FindDeep(_base_status_names[1]), _unitVO.base_mp + _unitVO.active_ability_lv_bonus_mp, _unitVO.mp, _unitVO.merit_mp, GetEquipmentsStatus("mp"));
						SetDetailValue(board.FindDeep(_base_status_names[2]), _unitVO.base_strength + _unitVO.active_ability_lv_bonus_strength, _unitVO.strength, _unitVO.merit_strength, GetEquipmentsStatus("strength"));
						SetDetailValue(board.FindDeep(_base_status_names[3]), _unitVO.base_intellect + _unitVO.active_ability_lv_bonus_intellect, _unitVO.intellect, _unitVO.merit_intellect, GetEquipmentsStatus("intellect"));
						SetDetailValue(board.FindDeep(_base_status_names[4]), _unitVO.base_agility + _unitVO.active_ability_lv_bonus_agility, _unitVO.agility, _unitVO.merit_agility, GetEquipmentsStatus("agility"));
						SetDetailValue(board.FindDeep(_base_status_names[5]), _unitVO.base_dexterity + _unitVO.active_ability_lv_bonus_dexterity, _unitVO.dexterity, _unitVO.merit_dexterity, GetEquipmentsStatus("dexterity"));
						SetDetailValue(board.FindDeep(_base_status_names[6]), _unitVO.base_mind + _unitVO.active_ability_lv_bonus_mind, _unitVO.mind, _unitVO.merit_mind, GetEquipmentsStatus("mind"));
						break;

					case 1:
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_offense_attr1 + _unitVO.active_ability_lv_bonus_offense_attr1, _unitVO.offense_attr1, _unitVO.merit_offense_attr1, GetEquipmentsStatus("offense_attr1"));
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_offense_attr2 + _unitVO.active_ability_lv_bonus_offense_attr2, _unitVO.offense_attr2, _unitVO.merit_offense_attr2, GetEquipmentsStatus("offense_attr2"));
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_offense_attr3 + _unitVO.active_ability_lv_bonus_offense_attr3, _unitVO.offense_attr3, _unitVO.merit_offense_attr3, GetEquipmentsStatus("offense_attr3"));
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_offense_attr10 + _unitVO.active_ability_lv_bonus_offense_attr10, _unitVO.offense_attr10, _unitVO.merit_offense_attr10, GetEquipmentsStatus("offense_attr10"));
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_offense_attr11 + _unitVO.active_ability_lv_bonus_offense_attr11, _unitVO.offense_attr11, _unitVO.merit_offense_attr11, GetEquipmentsStatus("offense_attr11"));
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_offense_attr12 + _unitVO.active_ability_lv_bonus_offense_attr12, _unitVO.offense_attr12, _unitVO.merit_offense_attr12, GetEquipmentsStatus("offense_attr12"));
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_offense_attr20 + _unitVO.active_ability_lv_bonus_offense_attr20, _unitVO.offense_attr20, _unitVO.merit_offense_attr20, GetEquipmentsStatus("offense_attr20"));
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_offense_attr21 + _unitVO.active_ability_lv_bonus_offense_attr21, _unitVO.offense_attr21, _unitVO.merit_offense_attr21, GetEquipmentsStatus("offense_attr21"));
						break;

					case 2:
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_defense_attr1 + _unitVO.active_ability_lv_bonus_defense_attr1, _unitVO.defense_attr1, _unitVO.merit_defense_attr1, GetEquipmentsStatus("defense_attr1"));
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_defense_attr2 + _unitVO.active_ability_lv_bonus_defense_attr2, _unitVO.defense_attr2, _unitVO.merit_defense_attr2, GetEquipmentsStatus("defense_attr2"));
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_defense_attr3 + _unitVO.active_ability_lv_bonus_defense_attr3, _unitVO.defense_attr3, _unitVO.merit_defense_attr3, GetEquipmentsStatus("defense_attr3"));
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_defense_attr10 + _unitVO.active_ability_lv_bonus_defense_attr10, _unitVO.defense_attr10, _unitVO.merit_defense_attr10, GetEquipmentsStatus("defense_attr10"));
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_defense_attr11 + _unitVO.active_ability_lv_bonus_defense_attr11, _unitVO.defense_attr11, _unitVO.merit_defense_attr11, GetEquipmentsStatus("defense_attr11"));
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_defense_attr12 + _unitVO.active_ability_lv_bonus_defense_attr12, _unitVO.defense_attr12, _unitVO.merit_defense_attr12, GetEquipmentsStatus("defense_attr12"));
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_defense_attr20 + _unitVO.active_ability_lv_bonus_defense_attr20, _unitVO.defense_attr20, _unitVO.merit_defense_attr20, GetEquipmentsStatus("defense_attr20"));
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_defense_attr21 + _unitVO.active_ability_lv_bonus_defense_attr21, _unitVO.defense_attr21, _unitVO.merit_defense_attr21, GetEquipmentsStatus("defense_attr21"));
						break;

					case 3:
						// The 0 values here are shown as "--" by SetValueText, since the
						// resistance flag is set.
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_resistance_attr1, 0, 0, GetEquipmentsStatus("resistance_attr1"), true);
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_resistance_attr2, 0, 0, GetEquipmentsStatus("resistance_attr2"), true);
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_resistance_attr3, 0, 0, GetEquipmentsStatus("resistance_attr3"), true);
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_resistance_attr10, 0, 0, GetEquipmentsStatus("resistance_attr10"), true);
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_resistance_attr11, 0, 0, GetEquipmentsStatus("resistance_attr11"), true);
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_resistance_attr12, 0, 0, GetEquipmentsStatus("resistance_attr12"), true);
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_resistance_attr20, 0, 0, GetEquipmentsStatus("resistance_attr20"), true);
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_resistance_attr21, 0, 0, GetEquipmentsStatus("resistance_attr21"), true);
						break;
				}
			}
			else
			{
				switch(kind)
				{
					default:
						break;

					case 0:
						SetDetailValue(board.FindDeep(_base_status_names[0]), _unitVO.base_hp, _unitVO.hp, _unitVO.merit_hp, GetEquipmentsStatus("hp"));
						SetDetailValue(board.FindDeep(_base_status_names[1]), _unitVO.base_mp, _unitVO.mp, _unitVO.merit_mp, GetEquipmentsStatus("mp"));
						SetDetailValue(board.FindDeep(_base_status_names[2]), _unitVO.base_strength, _unitVO.strength, _unitVO.merit_strength, GetEquipmentsStatus("strength"));
						SetDetailValue(board.FindDeep(_base_status_names[3]), _unitVO.base_intellect, _unitVO.intellect, _unitVO.merit_intellect, GetEquipmentsStatus("intellect"));
						SetDetailValue(board.FindDeep(_base_status_names[4]), _unitVO.base_agility, _unitVO.agility, _unitVO.merit_agility, GetEquipmentsStatus("agility"));
						SetDetailValue(board.FindDeep(_base_status_names[5]), _unitVO.base_dexterity, _unitVO.dexterity, _unitVO.merit_dexterity, GetEquipmentsStatus("dexterity"));
						SetDetailValue(board.FindDeep(_base_status_names[6]), _unitVO.base_mind, _unitVO.mind, _unitVO.merit_mind, GetEquipmentsStatus("mind"));
						break;

					case 1:
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_offense_attr1, _unitVO.offense_attr1, _unitVO.merit_offense_attr1, GetEquipmentsStatus("offense_attr1"));
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_offense_attr2, _unitVO.offense_attr2, _unitVO.merit_offense_attr2, GetEquipmentsStatus("offense_attr2"));
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_offense_attr3, _unitVO.offense_attr3, _unitVO.merit_offense_attr3, GetEquipmentsStatus("offense_attr3"));
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_offense_attr10, _unitVO.offense_attr10, _unitVO.merit_offense_attr10, GetEquipmentsStatus("offense_attr10"));
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_offense_attr11, _unitVO.offense_attr11, _unitVO.merit_offense_attr11, GetEquipmentsStatus("offense_attr11"));
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_offense_attr12, _unitVO.offense_attr12, _unitVO.merit_offense_attr12, GetEquipmentsStatus("offense_attr12"));
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_offense_attr20, _unitVO.offense_attr20, _unitVO.merit_offense_attr20, GetEquipmentsStatus("offense_attr20"));
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_offense_attr21, _unitVO.offense_attr21, _unitVO.merit_offense_attr21, GetEquipmentsStatus("offense_attr21"));
						break;

					case 2:
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_defense_attr1, _unitVO.defense_attr1, _unitVO.merit_defense_attr1, GetEquipmentsStatus("defense_attr1"));
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_defense_attr2, _unitVO.defense_attr2, _unitVO.merit_defense_attr2, GetEquipmentsStatus("defense_attr2"));
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_defense_attr3, _unitVO.defense_attr3, _unitVO.merit_defense_attr3, GetEquipmentsStatus("defense_attr3"));
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_defense_attr10, _unitVO.defense_attr10, _unitVO.merit_defense_attr10, GetEquipmentsStatus("defense_attr10"));
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_defense_attr11, _unitVO.defense_attr11, _unitVO.merit_defense_attr11, GetEquipmentsStatus("defense_attr11"));
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_defense_attr12, _unitVO.defense_attr12, _unitVO.merit_defense_attr12, GetEquipmentsStatus("defense_attr12"));
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_defense_attr20, _unitVO.defense_attr20, _unitVO.merit_defense_attr20, GetEquipmentsStatus("defense_attr20"));
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_defense_attr21, _unitVO.defense_attr21, _unitVO.merit_defense_attr21, GetEquipmentsStatus("defense_attr21"));
						break;

					case 3:
						SetDetailValue(board.FindDeep(_other_status_names[0]), _unitVO.base_resistance_attr1, 0, 0, GetEquipmentsStatus("resistance_attr1"), true);
						SetDetailValue(board.FindDeep(_other_status_names[1]), _unitVO.base_resistance_attr2, 0, 0, GetEquipmentsStatus("resistance_attr2"), true);
						SetDetailValue(board.FindDeep(_other_status_names[2]), _unitVO.base_resistance_attr3, 0, 0, GetEquipmentsStatus("resistance_attr3"), true);
						SetDetailValue(board.FindDeep(_other_status_names[3]), _unitVO.base_resistance_attr10, 0, 0, GetEquipmentsStatus("resistance_attr10"), true);
						SetDetailValue(board.FindDeep(_other_status_names[4]), _unitVO.base_resistance_attr11, 0, 0, GetEquipmentsStatus("resistance_attr11"), true);
						SetDetailValue(board.FindDeep(_other_status_names[5]), _unitVO.base_resistance_attr12, 0, 0, GetEquipmentsStatus("resistance_attr12"), true);
						SetDetailValue(board.FindDeep(_other_status_names[6]), _unitVO.base_resistance_attr20, 0, 0, GetEquipmentsStatus("resistance_attr20"), true);
						SetDetailValue(board.FindDeep(_other_status_names[7]), _unitVO.base_resistance_attr21, 0, 0, GetEquipmentsStatus("resistance_attr21"), true);
						break;
				}
			}
		}

		/// <summary>
		/// Totals use a single Value child, while the detail boards use four columns.
		/// </summary>
		private void SetTotalValue(GameObject go, int value, bool resistance = false)
		{
			SetValueText(go.FindDeep("Value"), value, resistance);
		}

		/// <summary>
		/// Each column is a child named Base, Bonus, Merit or Equip under the stat's row.
		/// </summary>
		private void SetDetailValue(GameObject go, int base_value, int bonus, int merit, int equip, bool resistance = false)
		{
			SetValueText(go.FindDeep("Base"), base_value, resistance);
			SetValueText(go.FindDeep("Bonus"), bonus, resistance);
			SetValueText(go.FindDeep("Merit"), merit, resistance);
			SetValueText(go.FindDeep("Equip"), equip, resistance);
		}

		/// <summary>
		/// Resistance values are stored in tenths of a percent: 0 shows "--", 255 shows "25.5%",
		/// -30 shows "-3.0%", and 1000 or more is capped at "99.9%". Other values print as plain
		/// integers. Any negative value is drawn in a fixed hex color and everything else in white,
		/// so a reused label never keeps an old color.
		/// </summary>
		private void SetValueText(GameObject go, int value, bool resistance)
		{
			Text text = go.GetComponent<Text>();
			if(resistance)
			{
				if(value == 0)
				{
					text.text = "--";
				}
				else if(value >= 1000)
				{
					text.text = "99.9%";
				}
				else
				{
					text.text = (((float)value * 0.1f).ToString("#0.0") + "%");
				}
			}
			else
			{
				text.text = value.ToString();
			}
			if(value < 0)
			{
				text.color = Utils.ConvertHexToColor(0xff4646ff);
			}
			else
			{
				text.color = Color.white;
			}
		}

		/// <summary>
		/// Sums one named stat over all six equipment slots, treating an empty slot as 0; for
		/// example weapon 12 and accessory 3 with the rest empty gives 15.
		/// </summary>
		private int GetEquipmentsStatus(string name)
		{
			int weapon = _unitVO.weapon == null ? 0 : _unitVO.weapon.GetEquipmentStatus(name);
			int shield = _unitVO.shield == null ? 0 : _unitVO.shield.GetEquipmentStatus(name);
			int armor = _unitVO.armor == null ? 0 : _unitVO.armor.GetEquipmentStatus(name);
			int arm = _unitVO.arm == null ? 0 : _unitVO.arm.GetEquipmentStatus(name);
			int lower_part = _unitVO.lower_part == null ? 0 : _unitVO.lower_part.GetEquipmentStatus(name);
			int accessory = _unitVO.accessory == null ? 0 : _unitVO.accessory.GetEquipmentStatus(name);
			return weapon + shield + armor + arm + lower_part + accessory;
		}

		#endregion Page2

		#region DetailStatusTab

		/// <summary>
		/// Same wiring as SetPageTabs but for the four detail boards; the index copy keeps each
		/// closure tied to its own tab.
		/// </summary>
		private void SetDetailStetusTabs()
		{
			ClearDetailStatusTabs();
			for(int i = 0; i < 4; i++)
			{
				int index = i;
				Toggle toggle = _page2GO.FindDeep("TabGroup").transform.GetChild(i).GetComponent<Toggle>();
				toggle.onValueChanged.RemoveAllListeners();
				toggle.onValueChanged.AddListener((flg) => {
					OnClickDetailStatusTab(flg, index);
					GetComponent<SEContainer>().PlaySE();
				});
			}
		}

		public void OnClickDetailStatusTab(bool flg, int index)
		{
			if(flg)
			{
				ChangeDetailStatusPage(index);
			}
		}

		/// <summary>
		/// Shows only the board at index; an index outside the array hides all of them.
		/// </summary>
		public void ChangeDetailStatusPage(int index)
		{
			for(int i = 0; i < _statusBoards.Length; i++)
			{
				if(i == index)
				{
					_statusBoards[i].SetActive(true);
				}
				else
				{
					_statusBoards[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Listeners are removed before the Base tab is set on, so that assignment triggers neither
		/// the board switch nor the sound; board 0 is then shown directly.
		/// </summary>
		private void ClearDetailStatusTabs()
		{
			for(int i = 0; i < 4; i++)
			{
				Toggle toggle = _page2GO.FindDeep("TabGroup").transform.GetChild(i).GetComponent<Toggle>();
				toggle.onValueChanged.RemoveAllListeners();
			}
			_page2GO.FindDeep("TabGroup").FindDeep("Base").GetComponent<Toggle>().isOn = true;
			ChangeDetailStatusPage(0);
		}

		/// <summary>
		/// Flips the bonus flag, swaps which of the two buttons is visible, and redraws only the
		/// detail boards; the totals on the other board do not change.
		/// </summary>
		public void OnClickActiveAbilityLvBonusButton()
		{
			if(_activeAbilityLvBonusOn)
			{
				_activeAbilityLvBonusOn = false;
				_activeAbilityLvBonusButtonGOs[0].SetActive(false);
				_activeAbilityLvBonusButtonGOs[1].SetActive(true);
				SetDetailStatus();
			}
			else
			{
				_activeAbilityLvBonusOn = true;
				_activeAbilityLvBonusButtonGOs[0].SetActive(true);
				_activeAbilityLvBonusButtonGOs[1].SetActive(false);
				SetDetailStatus();
			}
		}
		#endregion DetailStatusTab

		/// <summary>
		/// An explicit return callback from the caller takes priority over the default set on
		/// entry; if neither is set, the button does nothing.
		/// </summary>
		public void OnClickReturnButton()
		{
			if(onReturnButtonClick != null)
			{
				onReturnButtonClick.Invoke();
			}
			else if(onReturnButtonClickDefault != null)
			{
				onReturnButtonClickDefault.Invoke();
			}
		}

		/// <summary>
		/// Queues the asset paths that later lookups expect in assetBundleNameToAssetMap: the face
		/// icon, the face scene and every ability icon. This includes abilities that are not set,
		/// so any slot SetActiveAbilities draws has its icon. A null ability list is skipped.
		/// </summary>
		public void BuildLoadAsseBundleNameList(VO.UnitVO unitVO)
		{
			loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
			loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
			if(unitVO.active_abilities != null)
			{
				unitVO.active_abilities.ForEach((activeAbilityVO) => {
					loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);
				});
			}
		}

		/// <summary>
		/// After the server confirms, if the player still has at least the rename cost in points, a
		/// yes/no window offers another rename that loops back into this method. Otherwise a plain
		/// confirmation is shown. Either way the on-screen name is updated to the new one.
		/// </summary>
		private void Rename()
		{
			App.proxy.unitProxy.Rename(_unitVO, (string newName, string oldName) => {
				if(App.core.playerVO.point >= App.core.gameInfoVO.change_name_power)
				{
					YesNoWindow retryWindow = YesNoWindow.Build("確認", _unitVO.job_name + "の名前\n" + "「<color=#A5E94BFF>" + oldName + "</color>」が\n「<color=#A5E94BFF>" + newName + "</color>」に変更されました。\n" + "\n" + App.core.gameInfoVO.change_name_power + "神力消費してもう一度変更しますか？\n(所持神力数:" + App.core.playerVO.point + ")", () => Rename(), null, "はい", "いいえ");
					// Starts the delay before the window opens, so the yes button is already
					// disabled when the player first sees it.
					StartCoroutine(SetYesButtonInterActive(retryWindow));
					WindowManager.OpenWithModal(retryWindow);
				}
				else
				{
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", _unitVO.job_name + "の名前\n" + "「<color=#A5E94BFF>" + oldName + "</color>」が\n「<color=#A5E94BFF>" + newName + "</color>」に変更されました。", null, "閉じる"));
				}
				_charNameText.text = newName;
			});
		}

		/// <summary>
		/// Disables the yes button and dims its text outline, waits 1.1 seconds, then restores
		/// both, so a quick repeated tap cannot start another paid rename right away.
		/// </summary>
		private IEnumerator SetYesButtonInterActive(YesNoWindow retryWindow)
		{
			Button yesButton = retryWindow.FindDeep("ButtonGroup").FindDeep("YesButton").GetComponent<Button>();
			GameObject text = yesButton.FindDeep("Text");
			text.GetComponent<Outline>().effectColor = Utils.ConvertHexToColor(0x4c4c4cff);
			yesButton.interactable = false;

			yield return new WaitForSeconds(1.1f);

			text.GetComponent<Outline>().effectColor = Utils.ConvertHexToColor(0x9d0310ff);
			yesButton.interactable = true;
		}

		private void UpdateRenameButtonState()
		{
			_renameButtonGO.SetActive(AbleToRename(_unitVO));
		}

		/// <summary>
		/// Renaming is allowed only outside the tutorial, for units other than the player's own
		/// character, for units in the player's own unit list, in edit mode, and while the page one
		/// object is active.
		/// </summary>
		private bool AbleToRename(UnitVO unitVO)
		{
			return	!App.core.playerVO.is_tutorial &&
				!_unitVO.player_unit_flg &&
				App.core.unitVOs.Exists((UnitVO a) => a.id == _unitVO.id) &&
				!_infoOnly &&
				_page1GO.activeSelf;
		}
		#region quit scene

		/// <summary>
		/// Destroys the face scene instance, resets every ability slot so no long tap handler keeps
		/// references to this unit, hides the main object and then disposes the base controller.
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			foreach(Transform item in _unitFaceSceneGO.transform)
			{
				Destroy(item.gameObject);
			}
			ClearActiveAbilities();
			ClearPassiveAbilities();
			mainGO.SetActive(false);
			base.Dispose();
		}

		/// <summary>
		/// Returns each active slot to its locked, empty state and drops its long tap handler; also
		/// run before each redraw.
		/// </summary>
		private void ClearActiveAbilities()
		{
			for(int i = 0; i < _activeAbilityGOs.Length; i++)
			{
				_activeAbilityGOs[i].FindDeep("SkillIcon").SetActive(false);
				_activeAbilityGOs[i].FindDeep("SkillIcon").GetComponent<LongTap>().onLongTap = null;
				_activeAbilityGOs[i].FindDeep("IconLock").SetActive(true);
			}
		}

		/// <summary>
		/// Hides both the set and empty markers in every passive slot, so slots past the unit's
		/// limit stay blank after the next draw.
		/// </summary>
		private void ClearPassiveAbilities()
		{
			for(int i = 0; i < _passiveAbilityGOs.Length; i++)
			{
				_passiveAbilityGOs[i].FindDeep("Set").SetActive(false);
				_passiveAbilityGOs[i].FindDeep("Set").GetComponent<LongTap>().onLongTap = null;
				_passiveAbilityGOs[i].FindDeep("UnSet").SetActive(false);
			}
		}

		#endregion quit scene

		#endregion function
	}
}
