/*
 * Drives the screen where one unit's active abilities (skills and magic) are placed into equip
 * slots and its AI type is chosen, keeping edits local until they are posted to the server.
 * LoadScene first lists the face and ability icon bundles to preload, then calls Initialize to
 * store the unit, the optional unit list and the return scene. onBeforeEnter then builds the
 * owned-ability lists, the equip slots and the strategy list from that state. Edits only set
 * _isChangeSkill or _isChangeAI, and every way of leaving or switching unit goes through
 * ConfirmSaveChange, which calls Save first when either flag is set. Switching units reloads icons
 * through two coroutines and blocks further switching until both have finished.
 */
namespace Jalriren.SceneController
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	using UI;
	using VO;
	using Core;
	using Core.AssetBundle;

	public class ActiveAbilityChangeSceneController : SceneControllerBase
	{
		/// <summary>
		/// Carousel page indexes; AI_INDEX is compared with the index given to MoveToOptionalIndex
		/// to detect the strategy page.
		/// </summary>
		private const int SKILL_INDEX = 0;
		private const int MAGIC_INDEX = 1;
		private const int AI_INDEX = 2;
		/// <summary>
		/// ChangeUnit resets _currentLoadEndNum to 0, and LoadFaceIconAsync and LoadSkillIconAsync
		/// each add one when done, so unit switching is allowed again only once the count is back
		/// at 2.
		/// </summary>
		private const int LOAD_END_NUM = 2; //ロードが終わるのに必要なAsyncOperation数

		/// <summary>
		/// The unit being edited, with its index in _unitVOList. The index stays -1 when Initialize
		/// gets a list of two or more that lacks the unit, and IsAbleToChangeUnit then refuses to
		/// switch.
		/// </summary>
		private VO.UnitVO _unitVO;
		private int _currentUnitIndex;
		private List<VO.UnitVO> _unitVOList;

		[SerializeField]
		private GameObject _activesListItemPrefab;
		int _currentLoadEndNum = LOAD_END_NUM;

		//持っている技と魔法に表示するデータリスト
		List<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>
		_haveSkillsListItemsList = new List<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>();
		/// <summary>
		/// These two lists keep the list-item scripts in on-screen order, so UpdateHaveActivesList
		/// can refill the rows in place and OnSkillIconSetCallBack can refresh their set marks.
		/// </summary>
		List<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>
		_haveMagicsListItemsList = new List<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>();

		[SerializeField]
		GameObject __strategyListItemPrefab;

		[SerializeField]
		GameObject _skillIconAssetPrefab;
		/// <summary>
		/// Instance created from _skillIconAssetPrefab in onBeforeEnter and destroyed in Dispose;
		/// it is handed to every list item and equip icon.
		/// </summary>
		Scenes.ExpeditionMenu.Battle.SkillIconAsset _skillIconAsset;

		[SerializeField]
		GameObject __activeAbilitySortWindowPrefab;
		/// <summary>
		/// Static copy of the serialized prefab, filled in Awake, so other code can read it through
		/// the static property without a reference to this controller.
		/// </summary>
		static GameObject _activeAbilitySortWindowPrefab;
		public static GameObject activeAbilitySortWindowPrefab {
			get { return _activeAbilitySortWindowPrefab; }
		}

		public override string sceneName {
			get { return "ActiveAbilityChange"; }
		}

		[SerializeField]
		EquipActiveAbilitiesList _equipActivesList;

		[SerializeField]
		GameObject _haveSkillsListGO;

		[SerializeField]
		GameObject _haveMagicsListGO;

		[SerializeField]
		GameObject _strategiesListGO;

		[SerializeField]
		GameObject _sortButtonGO;
		/// <summary>
		/// Sort type chosen in ActiveAbilitySortWindow; GetItemList applies it, so every rebuild or
		/// refill of the owned lists follows it.
		/// </summary>
		int _currentSortType;

		[SerializeField]
		CarouselRect _carouselRect;

		[SerializeField]
		EventBubblingScrollRect _skillScrollRect;

		[SerializeField]
		EventBubblingScrollRect _magicScrollRect;

		[SerializeField]
		UnitInfoGameObject _unitInfo;

		[SerializeField]
		Text _setMagicNumValue;

		[SerializeField]
		Text _setSkillNumValue;

		[SerializeField]
		Text _setLimitAbilityNumValue;

		[SerializeField]
		Text _setEsotericaNumValue;

		/// <summary>
		/// Last carousel page seen; Update compares it with the carousel each frame so the tabs
		/// follow swipes as well as tab clicks.
		/// </summary>
		int _currentIndex;

		[SerializeField]
		TabGroup _tabGroup;

		/// <summary>
		/// Decides where OnClickReturnButton goes: "PartyList" and "UnitDetail" are handled, and
		/// any other value leads to the main menu.
		/// </summary>
		private string _returnScene = "PartyList";

		[SerializeField]
		List<Texture2D> _strategyIcons;

		[SerializeField]
		RawImage aiTypeIcon;

		[SerializeField]
		GameObject _unitChangeArrowsGO;

		/// <summary>
		/// Pending-edit flags. ConfirmSaveChange calls Save only when one is set, and Save,
		/// UpdateAllInfo and ChangeUnit clear them.
		/// </summary>
		bool _isChangeSkill;
		bool _isChangeAI;

		/// <summary>
		/// AI type picked on screen but not yet sent. It also indexes _strategyIcons, so it must be
		/// a valid index into that list.
		/// </summary>
		int _currentAiTypeIndex;

		/// <summary>
		/// The static prefab copy is set before anything else can ask for it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_activeAbilitySortWindowPrefab = __activeAbilitySortWindowPrefab;

			// Each time the scene is entered, the overlay menu buttons are routed through this
			// controller so a pending edit is saved before navigating. The lists are then built
			// from _unitVO, so Initialize must already have run.
			onBeforeEnter += () =>
				{
					SceneLoader.Instance.SetOnClickMainMenuButtonAction(OnClickHomeButton);
					SceneLoader.Instance.SetOnClickItemMenuButtonAction(OnClickItemButton);
					SceneLoader.Instance.SetOnClickUnitMenuButtonAction(OnClickUnitButton);
					SceneLoader.Instance.SetOnClickSchoolMenuButtonAction(OnClickSchoolButton);
					SceneLoader.Instance.SetOnClickShopMenuButtonAction(OnClickShopButton);
					SceneLoader.Instance.SetOnClickSummonMenuButtonAction(OnClickSummonButton);
					SceneLoader.Instance.SetOnClickHeroineMenuButtonAction(OnClickHeroineButton);
					SceneLoader.Instance.SetOnClickSoloButtonAction(OnClickSoloButton);
					SceneLoader.Instance.SetOnClickRaidButtonAction(OnClickRaidButton);
					SceneLoader.Instance.SetOnClickPowerConfirmButtonAction(OnClickPowerConfirmButton);
					SceneLoader.Instance.SetOnClickRaidWatchButtonAction(OnClickRaidWatchButton);
					SceneLoader.Instance.SetOnClickOtherMenuButtonAction(OnClickOtherMenuButton);
					SceneLoader.Instance.SetOnClickFormationMenuButtonAction(OnClickFormationMenuButton);
					SceneLoader.Instance.SetOnClickEquipmentMenuButtonAction(OnClickEquipmentMenuButton);

					_isChangeSkill = false;
					_isChangeAI = false;

					_skillIconAsset =
						UnityEngine.Object.Instantiate(_skillIconAssetPrefab)
						.GetComponent<Scenes.ExpeditionMenu.Battle.SkillIconAsset>();

					// Sort state and the load counter are reset so a re-entered scene starts with
					// default order and with unit switching enabled.
					_currentSortType = UI.ActiveAbilitySortWindow.SORT_TYPE_DEFAULT;
					SetSortButtonLabel(UI.ActiveAbilitySortWindow.SORT_TYPE_DEFAULT_LABEL);
					_currentLoadEndNum = LOAD_END_NUM;
					SetUnitInfo();
					InstantiateActiveAbilities();
					InitStrategies();
					SetEquipActiveAbilitiesNumAfterCallAPI();
					OnChangeCurrentIndex();
				};

			// Clears the overlay button routing on leaving, so the buttons no longer call back
			// into this controller.
			onBeforeQuit += () =>
				{
					SceneLoader.Instance.SetOnClickMainMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickItemMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickUnitMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickSchoolMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickShopMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickSummonMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickHeroineMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickSoloButtonAction(null);
					SceneLoader.Instance.SetOnClickRaidButtonAction(null);
					SceneLoader.Instance.SetOnClickPowerConfirmButtonAction(null);
					SceneLoader.Instance.SetOnClickRaidWatchButtonAction(null);
					SceneLoader.Instance.SetOnClickOtherMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickFormationMenuButtonAction(null);
					SceneLoader.Instance.SetOnClickEquipmentMenuButtonAction(null);
				};

			onReturnButtonClickDefault = OnClickReturnButton;

			var tabs = _tabGroup.GetComponentsInChildren<SpriteChangeTab>().ToList();
			// Each tab's callback looks up its own position with IndexOf when clicked and moves
			// the carousel to that page, so tab order must match carousel page order.
			tabs.ForEach(tab => tab.onSelectedFunction = () => MoveToOptionalIndex(tabs.IndexOf(tab)));
		}

		void OnClickReturnButton()
		{
			if (_returnScene == "PartyList") {
				LoadPartyList();
			} else if (_returnScene == "UnitDetail") {
				LoadUnitDetail();
			} else {
				LoadMainMenu();
			}
		}

		/// <summary>
		/// Every overlay button below only wraps the overlay's default handler in
		/// ConfirmSaveChange, so unsaved edits are posted before the default navigation runs.
		/// </summary>
		void OnClickHomeButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickMainMenuButtonDefault);
		}

		void OnClickSchoolButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSchoolMenuButtonDefault);
		}

		void OnClickUnitButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickUnitMenuButtonDefault);
		}

		void OnClickItemButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickItemMenuButtonDefault);
		}

		void OnClickSummonButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSummonMenuButtonDefault);
		}

		void OnClickShopButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickShopMenuButtonDefault);
		}

		void OnClickHeroineButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickHeroineMenuButtonDefault);
		}

		void OnClickSoloButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSoloButtonDefault);
		}

		void OnClickRaidButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidButtonDefault);
		}

		void OnClickPowerConfirmButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickPowerConfirmButtonDefault);
		}

		void OnClickRaidWatchButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidWatchButtonDefault);
		}

		void OnClickOtherMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickOtherMenuButtonDefault);
		}

		void OnClickFormationMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickFormationButtonDefault);
		}

		void OnClickEquipmentMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickEquipmentButtonDefault);
		}

		/// <summary>
		/// Passing null to BuildLoadAsseBundleNameListFromParty happens in the pre-load callback of
		/// LoadSceneAsync, before the party list scene is entered.
		/// </summary>
		void LoadPartyList()
		{
			ConfirmSaveChange(() => SceneLoader.Instance.LoadSceneAsync("PartyList", controller => {
				var partyListController = controller as PartyListSceneController;
				partyListController.BuildLoadAsseBundleNameListFromParty(null);
			}, null, true));
		}

		public void LoadMainMenu()
		{
			ConfirmSaveChange(() => MainMenuSceneController.Load(null));
		}

		public void LoadUnitDetail()
		{
			ConfirmSaveChange(() => UnitDetailSceneController.Load(_unitVO, null, null, false));
		}

		/// <summary>
		/// Single gate for leaving the screen or switching units. With no pending edit the callback
		/// runs at once; otherwise it is handed to Save, which calls it after the server requests
		/// finish.
		/// </summary>
		void ConfirmSaveChange(System.Action callback)
		{
			if (_isChangeAI || _isChangeSkill) {
				Save(callback);
			} else {
				callback();
			}
		}

		/// <summary>
		/// The first callback runs before loading and records which asset bundles to fetch; the
		/// second runs afterwards and gives the new controller its unit, list and return scene.
		/// </summary>
		public static void LoadScene(VO.UnitVO unitVO, List<VO.UnitVO> unitVOList, string returnScene)
		{
			SceneLoader.Instance.LoadSceneAsync(
				"ActiveAbilityChange",
			controller => {
				var activeAbilityController = controller as ActiveAbilityChangeSceneController;
				activeAbilityController.BuildLoadAsseBundleNameList(unitVO);
			},
			controller => {
				var activeAbilityController = controller as ActiveAbilityChangeSceneController;
				activeAbilityController.Initialize(unitVO, unitVOList, returnScene);
			}, true);
		}

		/// <summary>
		/// The strategy icon is set from the unit's stored ai_type, which must be a valid index
		/// into _strategyIcons. The left and right arrows are shown only when there are at least
		/// two units to cycle through.
		/// </summary>
		public void Initialize(VO.UnitVO unitVO, List<VO.UnitVO> unitVOList, string returnScene)
		{
			_unitVO = unitVO;
			_unitVOList = unitVOList;
			_currentAiTypeIndex = unitVO.ai_type;
			_returnScene = returnScene;

			aiTypeIcon.texture = _strategyIcons[_currentAiTypeIndex];

			if (unitVOList != null && unitVOList.Count > 1)
			{
				_currentUnitIndex = _unitVOList.IndexOf(_unitVO);
				_unitChangeArrowsGO.SetActive(true);
			}
			else
			{
				_currentUnitIndex = 0;
				_unitChangeArrowsGO.SetActive(false);
			}
		}

		/// <summary>
		/// Polls the carousel each frame instead of subscribing to it, so a swipe that changes the
		/// page also updates the selected tab.
		/// </summary>
		protected override void Update()
		{
			if (_carouselRect == null)
			{
				return;
			}

			if (_currentIndex != _carouselRect.currentItemIndex)
			{
				OnChangeCurrentIndex();
			}
		}

		public void MoveToOptionalIndex(int index)
		{
			if (_carouselRect == null)
			{
				return;
			}

			// During the tutorial, opening the strategy page advances the tutorial step before the
			// carousel moves.
			if (index == AI_INDEX && App.core.playerVO.is_tutorial)
			{
				TutorialManager.Instance.execStep();
			}
			_carouselRect.MoveToOptionalIndex(index);
		}

		/// <summary>
		/// Copies the carousel page into _currentIndex first so Update stops detecting a change,
		/// then selects the matching tab.
		/// </summary>
		void OnChangeCurrentIndex()
		{
			_currentIndex = _carouselRect.currentItemIndex;
			_tabGroup.SetOptionalTabSelected(_currentIndex);
		}

		void SetUnitInfo()
		{
			_unitInfo.SetData(_unitVO, FindAsset<Texture2D>(_unitVO.face_icon_image_path));
		}

		/// <summary>
		/// With no abilities the equip list is not initialized at all. Otherwise each owned
		/// ability, in GetItemList order, becomes a row in the magic or skill list, and abilities
		/// already marked is_set are also placed into the equip slots.
		/// </summary>
		void InstantiateActiveAbilities()
		{
			if (_unitVO.active_abilities == null)
			{
				return;
			}

			// OnSkillIconSetCallBack is registered here, so every slot change made in the equip
			// list marks the skill edit as pending and refreshes the row marks and counts.
			_equipActivesList.Initialize(_unitVO, OnSkillIconSetCallBack);

			foreach (var activeAbilityVO in GetItemList())
			{
				if (activeAbilityVO.magic_flg)
				{
					InstantiateItemInHaveMagicsList(activeAbilityVO);
				}
				else
				{
					InstantiateItemInHaveSkillsList(activeAbilityVO);
				}

				if (activeAbilityVO.is_set)
				{
					_equipActivesList.InstantiateIconInEquipListFirst(
						activeAbilityVO, FindAsset<Texture2D>(activeAbilityVO.icon_image_path), _skillIconAsset
					);
				}
			}

			//スキルのロック状態に応じた枠を表示する
			_equipActivesList.InstantiateSkillLockIcons();
		}

		/// <summary>
		/// Old strategy rows are destroyed first, because ChangeUnit calls this again and would
		/// otherwise stack duplicate rows. One row is created per type listed by the StrategyAsset
		/// on this GameObject.
		/// </summary>
		void InitStrategies()
		{
			foreach (Transform strategy in _strategiesListGO.transform)
			{
				Destroy(strategy.gameObject);
			}

			var listItem = GetComponent<Scenes.UnitMenu.Ability.StrategyAsset>();
			listItem.typeList.ForEach(aiType => {
				var strategyListItemGO = Instantiate(__strategyListItemPrefab);
				var listItemScript = strategyListItemGO.GetComponent<Scenes.UnitMenu.ActiveAbilitiesList.StrategyListItem>();


				listItemScript.transform.SetParent(_strategiesListGO.transform, false);
				listItemScript.SetAIType(aiType, _strategyIcons);
				// Clicking a strategy only records the choice and sets _isChangeAI when it differs
				// from the current pick. The tutorial case for id 4 also posts the change to the
				// server at once and advances the tutorial in its callback.
				listItemScript.onClick = delegate() {
					if (App.core.playerVO.is_tutorial && aiType.id == 4)
					{
						App.proxy.unitProxy.UpdateAIType(
							_unitVO.id,
							aiType.id,
							() => {
								aiTypeIcon.texture = _strategyIcons[aiType.id];
								_currentAiTypeIndex = aiType.id;
								_unitVO.ai_type = aiType.id;
								TutorialManager.Instance.execStep();
							});

					}
					if (_currentAiTypeIndex != aiType.id)
					{
						_isChangeAI = true;
						aiTypeIcon.texture = _strategyIcons[aiType.id];
						_currentAiTypeIndex = aiType.id;
					}
				};
			});
		}

		/// <summary>
		/// Builds one skill row. The click handler is empty, so equipping happens through the
		/// long-tap drag.
		/// </summary>
		void InstantiateItemInHaveSkillsList(ActiveAbilityVO activeAbilityVO)
		{
			var goListItem = Instantiate(_activesListItemPrefab).transform;

			goListItem.transform.SetParent(_haveSkillsListGO.transform, false);

			var listItemScript = goListItem.GetComponent
				<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>();

			_haveSkillsListItemsList.Add(listItemScript);

			listItemScript.SetData(
				activeAbilityVO,
				_unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO),
				FindAsset<Texture2D>(activeAbilityVO.icon_image_path),
				_skillIconAsset);

			listItemScript.onClick = () => { };

			// A long tap starts a drag icon in the equip list at the tap position, but only for an
			// ability not already equipped. The carousel and both list scroll rects are passed
			// along with it.
			listItemScript.GetComponent<LongTap>().onLongTapScreenPos +=
				( float screenPosX, float screenPosY ) => {
					if (!IsExistAbilityInEquipList(listItemScript.activeAbilityVO))
					{
						return;
					}

					_equipActivesList.InstantiateIconFromActivesList(
						screenPosX,
						screenPosY,
						listItemScript.activeAbilityVO,
						(Texture2D)assetBundleNameToAssetMap[listItemScript.activeAbilityVO.icon_image_path],
						_skillIconAsset, GetScrollRects());
				};
		}

		/// <summary>
		/// Same as InstantiateItemInHaveSkillsList but for the magic list and
		/// _haveMagicsListItemsList.
		/// </summary>
		void InstantiateItemInHaveMagicsList(ActiveAbilityVO activeAbilityVO)
		{
			var goListItem = Instantiate(_activesListItemPrefab).transform;

			goListItem.transform.SetParent(_haveMagicsListGO.transform, false);

			var listItemScript = goListItem.GetComponent
				<Scenes.UnitMenu.ActiveAbilitiesList.ActiveAbilitiesListItem>();

			_haveMagicsListItemsList.Add(listItemScript);

			listItemScript.SetData(
				activeAbilityVO,
				_unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO),
				FindAsset<Texture2D>(activeAbilityVO.icon_image_path),
				_skillIconAsset);

			listItemScript.onClick = () => { };

			listItemScript.GetComponent<LongTap>().onLongTapScreenPos +=
				( float screenPosX, float screenPosY ) => {
					if (!IsExistAbilityInEquipList(listItemScript.activeAbilityVO))
					{
						return;
					}

					_equipActivesList.InstantiateIconFromActivesList(
						screenPosX,
						screenPosY,
						listItemScript.activeAbilityVO,
						(Texture2D)assetBundleNameToAssetMap[listItemScript.activeAbilityVO.icon_image_path],
						_skillIconAsset, GetScrollRects());
				};
		}

		/// <summary>
		/// Returns false as soon as an equip slot holds the same ability object, compared by
		/// reference, and true when none does. Callers therefore read true as "not yet equipped".
		/// </summary>
		bool IsExistAbilityInEquipList( ActiveAbilityVO activeAbilityVO )
		{
			foreach ( var pair in _equipActivesList.equipActiveAbilityIconDictionary )
			{
				if ( pair.Value.activeAbilityVO == activeAbilityVO )
				{
					return false;
				}
			}

			return true;
		}

		//やり方としてはInstantiateActiveAbilitiesと同じ
		public void UpdateEquipActivesList()
		{

			_equipActivesList.Dispose();

			if ( _unitVO.active_abilities == null )
			{
				return;
			}

			int abilityIndex = 0;

			 _unitVO.active_abilities
			.Where ( activeAbilityVO => activeAbilityVO.is_set )
			.ForEach (
				activeAbilityVO => {
					_equipActivesList.InstantiateIconInEquipListFirst(
						activeAbilityVO,
						(Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path],
						_skillIconAsset);

					abilityIndex++;
				}
			);

			//スキルのロック状態に応じた枠を表示する
			_equipActivesList.InstantiateSkillLockIcons();
		}

		/// <summary>
		/// Runs after any slot change. Each owned row is first cleared, then marked set if any slot
		/// holds its ability. Example: three magic rows and two filled slots cost up to six
		/// comparisons for the magic list. The counters then come from slot contents, not from the
		/// unit data.
		/// </summary>
		void OnSkillIconSetCallBack()
		{
			_isChangeSkill = true;

			_haveMagicsListItemsList.ForEach(listItem => {
				listItem.SetIsSet(false);

				foreach (var pair in _equipActivesList.equipActiveAbilityIconDictionary)
				{
					if (listItem.activeAbilityVO == pair.Value.activeAbilityVO)
					{
						listItem.SetIsSet(true);
						break;
					}
				}
			});

			_haveSkillsListItemsList.ForEach(listItem => {
				listItem.SetIsSet(false);

				foreach (var pair in _equipActivesList.equipActiveAbilityIconDictionary)
				{
					if (listItem.activeAbilityVO == pair.Value.activeAbilityVO)
					{
						listItem.SetIsSet(true);
						break;
					}
				}
			});

			SetEquipActiveAbilitiesNumAfterSkillIconSet();
		}

		//スキルを別のIndexに移動した際に、来る度にListItemGOをDestroy(Instantiate)すると重くなる為
		//今持っているListItem情報の配列を用意して、上から順に更新する
		void UpdateHaveActivesList()
		{
			int skillIndex = 0;
			int magicIndex = 0;

			int skillsListItemsListLength = _haveSkillsListItemsList.Count;
			int magicsListItemsListLength = _haveMagicsListItemsList.Count;

			var itemList = GetItemList();
			for (var index = 0; index < itemList.Count; index++)
			{
				var activeAbilityVO = itemList[index];
				if (activeAbilityVO.magic_flg)
				{
					if (magicsListItemsListLength <= magicIndex)
					{
						throw new Exception("overflow _haveMagicsListItemsList.Count magicIndex:" + magicIndex);
					}

					_haveMagicsListItemsList[magicIndex].SetData(
						activeAbilityVO,
						_unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO),
						(Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path],
						_skillIconAsset);
					magicIndex++;
				}
				else
				{
					if (skillsListItemsListLength <= skillIndex)
					{
						throw new Exception("overflow _haveSkillsListItemsList.Count skillIndex:" + skillIndex);
					}

					_haveSkillsListItemsList[skillIndex].SetData(
						activeAbilityVO,
						_unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO),
						(Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path],
						_skillIconAsset);
					skillIndex++;
				}
			}
		}

		/// <summary>
		/// Called after the unset-all request succeeds. It refreshes the rows, slots, AI icon and
		/// counters from the unit data, then drops both pending flags because the screen now
		/// matches that data.
		/// </summary>
		void UpdateAllInfo()
		{
			UpdateHaveActivesList();
			UpdateEquipActivesList();
			UpdateAITypeIcon();
			SetEquipActiveAbilitiesNumAfterCallAPI();

			_isChangeSkill = false;
			_isChangeAI = false;
		}

		/// <summary>
		/// Counts equipped abilities from the unit data itself. The limit and esoterica groups are
		/// always shown out of 2.
		/// </summary>
		void SetEquipActiveAbilitiesNumAfterCallAPI()
		{
			_setMagicNumValue.text = ActiveAbilityVO.GetEquipMagicsNum(_unitVO) + "/" + _unitVO.magic_limit_count;
			_setSkillNumValue.text = ActiveAbilityVO.GetEquipSkillsNum(_unitVO) + "/" + _unitVO.skill_limit_count;
			_setLimitAbilityNumValue.text = ActiveAbilityVO.GetEquipLimitAbilitiesNum(_unitVO) + "/" + 2;
			_setEsotericaNumValue.text = ActiveAbilityVO.GetEquipEsotericaNum(_unitVO) + "/" + 2;
		}

		/// <summary>
		/// Counts from the client slot dictionary, where keys 0–7 are normal slots, 8–9 limit slots
		/// and 10–11 esoterica slots. Example: slots 0 = skill, 3 = magic, 8 = non-esoterica
		/// ability gives skill 1, magic 1, limit 1, esoterica 0.
		/// </summary>
		void SetEquipActiveAbilitiesNumAfterSkillIconSet()
		{
			var list = _equipActivesList.equipActiveAbilityIconDictionary;

			int skillNum = list.Count(a => !a.Value.activeAbilityVO.magic_flg && a.Key <= 7);
			int magicNum = list.Count(a => a.Value.activeAbilityVO.magic_flg && a.Key <= 7);
			int limitAbilityNum = list.Count(a => !a.Value.activeAbilityVO.esoterica && 8 <= a.Key && a.Key <= 9);
			int esotericaNum = list.Count(a => a.Value.activeAbilityVO.esoterica && 10 <= a.Key && a.Key <= 11);

			_setMagicNumValue.text = magicNum + "/" + _unitVO.magic_limit_count;
			_setSkillNumValue.text = skillNum + "/" + _unitVO.skill_limit_count;
			_setLimitAbilityNumValue.text = limitAbilityNum + "/" + 2;
			_setEsotericaNumValue.text = esotericaNum + "/" + 2;
		}

		/// <summary>
		/// Choosing a sort only reorders the existing rows through UpdateHaveActivesList; the equip
		/// slots stay as they are.
		/// </summary>
		public void OnClickSortButton()
		{
			WindowManager.OpenWithModal(
				UI.ActiveAbilitySortWindow.Build((selectedSortType, selectedSortLabel) => {
					_currentSortType = selectedSortType;
					SetSortButtonLabel(selectedSortLabel);
					UpdateHaveActivesList();
				}),
			true);
		}

		/// <summary>
		/// After any pending save, the unit is reloaded from the server so the passive ability
		/// scene starts from its current data, and it gets the same unit list and return scene.
		/// </summary>
		public void OnClickToPassiveAbilityButton()
		{
			ConfirmSaveChange(() => {
				App.proxy.unitProxy.LoadUnitSelf(_unitVO.id, () => {
					SceneLoader.Instance.LoadSceneAsync(
						"PassiveAbilityChange",
					controller => {
						var passiveAbilityController = controller as PassiveAbilityChangeSceneController;
						passiveAbilityController.BuildLoadAsseBundleNameList(_unitVO);
					},
					controller => {
						var passiveAbilityController = controller as PassiveAbilityChangeSceneController;
						passiveAbilityController.Initialize(_unitVO, _unitVOList, _returnScene);
					}, true);
				});
			});
		}

		/// <summary>
		/// The confirmation dialog asks whether to remove every set skill and technique. Only "yes"
		/// runs UnSetAllActiveAbility, which posts at once instead of waiting for Save.
		/// </summary>
		public void OnClickUnSetAllActiveAbilityButton()
		{
			WindowManager.OpenWithModal(YesNoWindow.Build("確認", "セットされている技・術を\n全て外しますか？",
				() => {UnSetAllActiveAbility();}, null, "はい", "いいえ", true),
			true);
		}

		/// <summary>
		/// Builds the slot dictionary twice: once only for logging and once for the request. Its
		/// callback just runs onFinish and does not refresh the screen.
		/// </summary>
		void UpdateAllAbility(System.Action onFinish = null)
		{
			var dict = GetPostToServerDictonary();

			foreach (var pair in dict)
			{
				Debug.Log("slotId:" + pair.Key + " activeAbilityId:" + pair.Value);
			}

			App.proxy.unitProxy.UpdateAllActiveAbility(
			GetPostToServerDictonary(),
			_unitVO,
			() => {
				if (onFinish != null)
				{
					onFinish();
				}
			});
		}

		/// <summary>
		/// Sends the pending AI type. Only after the server answers is it copied into the unit
		/// data, and the tutorial step is advanced when in the tutorial.
		/// </summary>
		void UpdateAIType(System.Action onFinish = null)
		{
			App.proxy.unitProxy.UpdateAIType(
				_unitVO.id,
				_currentAiTypeIndex,
				() => {
					_unitVO.ai_type = _currentAiTypeIndex;
					if (App.core.playerVO.is_tutorial) { TutorialManager.Instance.execStep(); }

					if (onFinish != null)
					{
						onFinish();
					}
				});
		}

		/// <summary>
		/// Resets the pending AI choice to the unit's stored value, discarding any unsent pick.
		/// </summary>
		void UpdateAITypeIcon()
		{
			aiTypeIcon.texture = _strategyIcons[_unitVO.ai_type];
			_currentAiTypeIndex = _unitVO.ai_type;
		}

		/// <summary>
		/// An empty slot dictionary means every ability was removed, so the unset-all request is
		/// used instead of a full update. When both edits are pending the AI request runs first and
		/// the ability request starts in its callback, so onFinish runs once, at the end. With one
		/// edit pending only that request runs. The flags are cleared as soon as the requests are
		/// started, not when they finish.
		/// </summary>
		public void Save(System.Action onFinish = null)
		{
			System.Action<System.Action> updateAbility = UpdateAllAbility;

			//送信先サーバーのディクショナリが0の場合は全ての技・術を外す処理をする
			if (GetPostToServerDictonary().Count() == 0)
			{
				updateAbility = UnSetAllActiveAbility;
			}

			//どちらもに変更があった場合
			if (_isChangeAI && _isChangeSkill)
			{
				UpdateAIType(() => {updateAbility(onFinish);});
			}
			else
			{

				if (_isChangeAI)
				{
					UpdateAIType(onFinish);
				}
				if (_isChangeSkill)
				{
					updateAbility(onFinish);
				}
			}

			_isChangeAI = _isChangeSkill = false;
		}

		/// <summary>
		/// Maps each client slot to its server slot number, with the equipped ability's id as
		/// value. Two client slots that map to the same server slot keep only the later one.
		/// </summary>
		Dictionary<int, int> GetPostToServerDictonary()
		{

			var returnDictionary = new Dictionary<int, int>();

			foreach ( var pair in _equipActivesList.equipActiveAbilityIconDictionary )
			{
				// serverDictionary [slot_index] = abilityid
				returnDictionary[_equipActivesList.ConvertClientSlotIndexToServerSlotIndex(pair.Key)] = pair.Value.activeAbilityVO.id;
			}

			return returnDictionary;
		}

		/// <summary>
		/// Public so the confirmation dialog can call it directly; Save also uses it when no slot
		/// is filled.
		/// </summary>
		public void UnSetAllActiveAbility(System.Action onFinish = null)
		{
			App.proxy.unitProxy.UnSetAllActiveAbility(_unitVO, () => {
				UpdateAllInfo();

				if (onFinish != null)
				{
					onFinish();
				}
			});
		}

		/// <summary>
		/// Sorted by the chosen sort type first. The stable descending order on the settable check
		/// then moves abilities the unit can set ahead of those it cannot, keeping the sort order
		/// within each group.
		/// </summary>
		List<VO.ActiveAbilityVO> GetItemList()
		{
			if (_unitVO.active_abilities != null)
			{
				return UI.ActiveAbilitySortWindow.SortBy(_currentSortType, _unitVO.active_abilities)
					.OrderByDescending(activeAbilityVO => _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO))
					.ToList();
			}
			else
			{
				return new List<VO.ActiveAbilityVO>();
			}
		}

		List<ScrollRect> GetScrollRects()
		{
			var scrollRects = new List<ScrollRect>();

			scrollRects.Add(_carouselRect);
			scrollRects.Add(_magicScrollRect);
			scrollRects.Add(_skillScrollRect);

			return scrollRects;
		}

		private void SetSortButtonLabel(string text)
		{
			_sortButtonGO.FindDeep("Text").GetComponent<Text>().text = text;
		}

		/// <summary>
		/// Dispose runs when quitting completes, so the list rows and the icon asset instance do
		/// not outlive the scene.
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public void OnClickLeft()
		{
			if (IsAbleToChangeUnit())
			{
				ConfirmSaveChange(() => ChangeUnit(false));
			}
		}

		public void OnClickRight()
		{
			if (IsAbleToChangeUnit())
			{
				ConfirmSaveChange(() => ChangeUnit(true));
			}
		}

		/// <summary>
		/// Switching is blocked while either icon coroutine from the last switch is still running,
		/// and when there is no other unit or the current unit was not found in the list.
		/// </summary>
		bool IsAbleToChangeUnit()
		{
			if (_currentLoadEndNum < LOAD_END_NUM)       { return false; }
			if (_unitVOList.Count <= 1 || _currentUnitIndex < 0) { return false; }

			return true;
		}

		/// <summary>
		/// Wraps around the list in both directions. Example with 3 units: from index 0, going left
		/// gives (0 + 3 - 1) % 3 = 2, and going right from 2 gives (2 + 1) % 3 = 0.
		/// </summary>
		void ChangeUnit(bool plus)
		{
			if (plus)
			{
				_currentUnitIndex = (_currentUnitIndex + 1) % _unitVOList.Count;
			}
			else
			{
				_currentUnitIndex = (_currentUnitIndex + _unitVOList.Count - 1) % _unitVOList.Count;
			}

			_unitVO = _unitVOList[_currentUnitIndex];

			// Pending edits are dropped here; ConfirmSaveChange has already saved them before this
			// runs.
			_isChangeAI = _isChangeSkill = false;

			_currentLoadEndNum = 0;

			// The lists are cleared right away and again when the skill icons finish, so no rows
			// of the old unit remain and the new rows are built only once their icons are in the
			// map.
			ClearAllSkillList();

			StartCoroutine(LoadFaceIconAsync(_unitVO, SetUnitInfo));

			StartCoroutine(LoadSkillIconAsync(_unitVO,
			() => {
				ClearAllSkillList();
				InstantiateActiveAbilities();
			}));

			// Strategies, AI icon and counters need no new assets, so they are updated now from
			// the new unit's data.
			InitStrategies();

			UpdateAITypeIcon();
			SetEquipActiveAbilitiesNumAfterCallAPI();

			OnChangeCurrentIndex();

			ToolTipManager.CloseAll();

			_equipActivesList.SetVibrationFrameNonActive();
		}

		/// <summary>
		/// Increments the load counter after the callback, so switching is re-enabled only once the
		/// face icon has been applied.
		/// </summary>
		IEnumerator LoadFaceIconAsync(VO.UnitVO unitVO, System.Action callback)
		{
			yield return LoadAssetBundleAsync(unitVO.face_icon_image_path, true);

			if (callback != null)
			{
				callback();
			}

			_currentLoadEndNum++;
		}

		/// <summary>
		/// With no abilities it counts as finished at once. Otherwise icons load one after another,
		/// and the list is rebuilt before the counter goes up.
		/// </summary>
		IEnumerator LoadSkillIconAsync(VO.UnitVO unitVO, System.Action callback)
		{
			if (unitVO.active_abilities == null)
			{
				_currentLoadEndNum++;
				yield break;
			}

			foreach (var activeAbilityVO in unitVO.active_abilities)
			{
				yield return LoadAssetBundleAsync(activeAbilityVO.icon_image_path, true);
			}

			if (callback != null)
			{
				callback();
			}

			_currentLoadEndNum++;
		}

		/// <summary>
		/// Does nothing for a path already in assetBundleNameToAssetMap. The key is checked again
		/// after the wait because another coroutine may have stored the same path meanwhile. The
		/// bundle is unloaded after its asset is taken out. A path with no bundle record is only
		/// logged, so nothing is stored for it.
		/// </summary>
		IEnumerator LoadAssetBundleAsync(string path, bool isTexture2D)
		{
			if (!assetBundleNameToAssetMap.Keys.Contains(path))
			{
				AssetBundleVO assetBundleVO;
				if (AssetBundleManager.FindVO(path, out assetBundleVO))
				{
					var op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
					yield return StartCoroutine(op);
					if (op.IsDone())
					{
						var asset = isTexture2D ? op.GetAsset<Texture2D>() : op.GetAsset();

						if (!assetBundleNameToAssetMap.Keys.Contains(path))
						{
							assetBundleNameToAssetMap[path] = asset;
						}
						AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
					}
				}
				else
				{
					Debug.logger.LogError("Error", "not found asset bundle: " + path);
				}
			}
		}
		/// <summary>
		/// Destroys the slot icons and all owned rows and empties both row lists, so
		/// UpdateHaveActivesList cannot touch destroyed rows.
		/// </summary>
		void ClearAllSkillList()
		{
			_equipActivesList.Dispose();
			foreach (Transform skill in _haveSkillsListGO.transform)
			{
				Destroy(skill.gameObject);
			}
			foreach (Transform magic in _haveMagicsListGO.transform)
			{
				Destroy(magic.gameObject);
			}

			_haveSkillsListItemsList.Clear();
			_haveMagicsListItemsList.Clear();
		}

		/// <summary>
		/// The base cleanup runs first, then the rows are cleared and the icon asset instance made
		/// in onBeforeEnter is destroyed and its reference dropped, so a repeated Dispose skips it.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			ClearAllSkillList();

			if (_skillIconAsset != null)
			{
				Destroy(_skillIconAsset.gameObject);
				_skillIconAsset = null;
			}
		}

		public void BuildLoadAsseBundleNameList(VO.UnitVO unitVO)
		{
			//各ロード前に呼び出す、ロードが必要なAssetBundleのpathをリストアップしておく
			loadAssetBundleNameList.Add(unitVO.face_icon_image_path);

			// The face icon is always listed; ability icons are added only when the unit has an
			// ability list.
			if (unitVO.active_abilities == null)
			{
				return;
			}
			unitVO.active_abilities.ForEach(activeAbilityVO =>
			{
				loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);
			});
		}
	}
}
