/*
 * Builds a fullscreen screen for one unit that shows its base info, face icon, active abilities
 * split into skill and magic lists, passive abilities and detail statuses. The loader first calls
 * BuildLoadAsseBundleNameList so that the needed textures are queued, then Initialize to hand over
 * the unit and an optional story. The onBeforeEnter handler then builds every part from
 * assetBundleNameToAssetMap. Closing reloads the unit data, plays the story if there is one, and
 * opens the unit detail scene. Dispose hides the ability lists, empties them and destroys the
 * shared icon asset.
 */
using UnityEngine;
using UniLinq;
using Jalriren.Core;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	public class EvolveResultSceneController : SceneControllerBase
	{
		/// <summary>
		/// One instance of this prefab is made for every ability row, for both active and passive
		/// abilities.
		/// </summary>
		public GameObject _abilitiesListItemPrefab;
		/// <summary>
		/// Set by Initialize, which must run before onBeforeEnter, because every builder and the
		/// close chain read it.
		/// </summary>
		UnitVO _unitVO;
		/// <summary>
		/// Optional; when it is null, OnClickCloseButton goes straight to the unit detail scene.
		/// </summary>
		StoryVO _storyVO;

		[SerializeField]
		Jalriren.UI.DetailStatuses _detailStatuses;
		[SerializeField]
		GameObject _abilitiesListGO;
		[SerializeField]
		GameObject _unitFaceIconSimple;
		[SerializeField]
		GameObject _passiveAbilitiesListGO;
		[SerializeField]
		GameObject _skillsListGO;
		[SerializeField]
		GameObject _magicsListGO;
		[SerializeField]
		GameObject _skillIconAssetPrefab;
		/// <summary>
		/// Created from _skillIconAssetPrefab on enter and handed to every active ability row;
		/// Dispose destroys it and sets it to null.
		/// </summary>
		SkillIconAsset _skillIconAsset;

		public override SceneControllerBase.DisplayType displayType {
			get {
				return SceneControllerBase.DisplayType.Fullscreen;
			}
		}

		public override string sceneName {
			get {
				return "EvolveResult";
			}
		}

		public override string bgmName {
			get {
				return "summon";
			}
		}

		protected override void Awake () {
			base.Awake();

			this.onBeforeEnter += () => {
				// The icon asset is made first because InstantiateAbilities passes it to each row.
				_skillIconAsset = Instantiate(_skillIconAssetPrefab).GetComponent<SkillIconAsset>();
				InitializeBaseInfo();
				// The texture is looked up by face_icon_image_path_origin, which
				// BuildLoadAsseBundleNameList queued.
				_unitFaceIconSimple.GetComponent<UnitFaceIcon>().Initialize(_unitVO, (Texture2D)this.assetBundleNameToAssetMap[_unitVO.face_icon_image_path_origin]);
				InstantiateAbilities();
				InitializeDetailStatuses();
			};

			// Dispose also runs from OnQuitCompleteLocal; its null check on _skillIconAsset lets a
			// second pass skip destroying the asset again.
			this.onBeforeQuit += () => {
				Dispose();
			};
		}

		public void Initialize (UnitVO unitVO, StoryVO storyVO)
		{
			_unitVO = unitVO;
			_storyVO = storyVO;
		}

		// 基本情報を生成
		void InitializeBaseInfo ()
		{
			// A missing BaseInfo object is skipped without error.
			GameObject baseInfoGO = transform.FindDeep("BaseInfo");
			if (baseInfoGO == null)
				return;
			baseInfoGO.GetComponent<Jalriren.UI.UnitInfoGameObject>().SetData(_unitVO);
		}

		void InstantiateAbilities ()
		{
			InstantiateActiveAbilities();
			InstantiatePassiveAbilities();

			// Once all rows are added, the scroll content is moved back to the top (y = 0) while x
			// is kept.
			RectTransform content = _abilitiesListGO.GetComponent<UnityEngine.UI.ScrollRect>().content;
			content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
		}

		void InstantiateActiveAbilities ()
		{
			// With no active abilities, the skill and magic labels stay hidden.
			if (_unitVO.active_abilities != null)
			{
				GameObject skillLabelGO = _abilitiesListGO.FindDeep("SkillLabel");
				GameObject magicLabelGO = _abilitiesListGO.FindDeep("MagicLabel");

				// Ordering descending on a bool places abilities that pass
				// AbleToSetActiveAbilityCheck (true) ahead of those that fail (false).
				_unitVO.active_abilities.OrderByDescending(activeAbilityVO => _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO)).ForEach(activeAbilityVO => {

					GameObject abilitiesListItemGO = GameObject.Instantiate(_abilitiesListItemPrefab) as GameObject;

					// Labels and lists start hidden after ClearAbilitiesList and are shown on the
					// first row of their kind, so an empty category stays hidden.
					if (activeAbilityVO.magic_flg == true)
					{
						if (magicLabelGO.activeSelf == false)
						{
							magicLabelGO.SetActive(true);
						}
						if (_magicsListGO.activeSelf == false)
						{
							_magicsListGO.SetActive(true);
						}

						abilitiesListItemGO.transform.SetParent(_magicsListGO.transform, false);
					}
					else
					{
						if (skillLabelGO.activeSelf == false)
						{
							skillLabelGO.SetActive(true);
						}
						if (_skillsListGO.activeSelf == false)
						{
							_skillsListGO.SetActive(true);
						}

						abilitiesListItemGO.transform.SetParent(_skillsListGO.transform, false);
					}

					bool isRemoveable = false;
					if (_unitVO.active_abilities != null)
					{
						// True when any set active ability has the same kind as this one,
						// including this ability itself if it is set.
						isRemoveable = _unitVO.active_abilities.FirstOrDefault(vo => vo.is_set == true && vo.kind == activeAbilityVO.kind) != null;
					}

					abilitiesListItemGO.GetComponent<Scenes.UnitMenu.EstimateAbilitiesList.EstimateAbilitiesListItem>().SetActiveData(activeAbilityVO, (Texture2D)this.assetBundleNameToAssetMap[activeAbilityVO.icon_image_path], _skillIconAsset, _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO), isRemoveable);
				});
			}
		}

		void InstantiatePassiveAbilities ()
		{
			if (_unitVO.passive_abilities != null)
			{
				GameObject passiveAbilityLabelGO = _abilitiesListGO.FindDeep("PassiveAbilityLabel");

				foreach (PassiveAbilityVO passiveAbilityVO in _unitVO.passive_abilities)
				{
					GameObject abilitiesListItemGO = GameObject.Instantiate(_abilitiesListItemPrefab) as GameObject;

					if (passiveAbilityLabelGO.activeSelf == false)
					{
						passiveAbilityLabelGO.SetActive(true);
					}

					bool isRemoveable = false;
					// Passives are checked against the set active abilities, not against other
					// passives, so a passive counts as removable when an equipped active ability
					// shares its kind.
					if (_unitVO.active_abilities != null)
					{
						isRemoveable = _unitVO.active_abilities.FirstOrDefault(vo => vo.is_set == true && vo.kind == passiveAbilityVO.kind) != null;
					}

					abilitiesListItemGO.transform.SetParent(_passiveAbilitiesListGO.transform, false);
					
					// Passive rows get no texture, which matches BuildLoadAsseBundleNameList
					// queuing icons for active abilities only.
					abilitiesListItemGO.GetComponent<Scenes.UnitMenu.EstimateAbilitiesList.EstimateAbilitiesListItem>().SetPassiveData(passiveAbilityVO, isRemoveable);
				}
			}
		}

		void InitializeDetailStatuses ()
		{
			_detailStatuses.Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_unitVO));
		}

		public void OnClickCloseButton ()
		{
			// Each step starts only inside the previous callback: reload this unit, then every
			// owned unit's details, then the story if any, then the detail scene.
			App.proxy.unitProxy.LoadUnitSelf(_unitVO.id, () => {
				App.proxy.unitProxy.LoadSelfUnitsDetail(() => {
					if (_storyVO != null)
					{
						StoryManager.Instance.storyPlay(_storyVO, () => {
							UnitDetailSceneController.Load(_unitVO, null, null, false);
						});
					}
					else
					{
						UnitDetailSceneController.Load(_unitVO, null, null, false);
					}
				});
			});
		}

		/// <summary>
		/// Returns the lists to their hidden, empty start state. Destroy takes effect at the end of
		/// the frame, so enumerating the children is not disturbed.
		/// </summary>
		void ClearAbilitiesList ()
		{
			_abilitiesListGO.FindDeep("PassiveAbilityLabel").SetActive(false);
			_abilitiesListGO.FindDeep("SkillLabel").SetActive(false);
			_abilitiesListGO.FindDeep("MagicLabel").SetActive(false);
			
			foreach (Transform child in _passiveAbilitiesListGO.transform)
			{
				Destroy(child.gameObject);
			}
			foreach (Transform child in _skillsListGO.transform)
			{
				Destroy(child.gameObject);
			}
			foreach (Transform child in _magicsListGO.transform)
			{
				Destroy(child.gameObject);
			}

			_passiveAbilitiesListGO.SetActive(false);
			_skillsListGO.SetActive(false);
			_magicsListGO.SetActive(false);
		}

		/// <summary>
		/// AssetBundleリストに取得アセットの作成
		/// </summary>
		public void BuildLoadAsseBundleNameList (UnitVO unitVO)
		{
			// Must be called before the scene loads; onBeforeEnter reads these paths from the
			// asset map.
			loadAssetBundleNameList.Add(unitVO.face_icon_image_path_origin);

			if (unitVO.active_abilities != null)
			{
				unitVO.active_abilities.ForEach(activeAbilityVO => {
					loadAssetBundleNameList.Add(activeAbilityVO.icon_image_path);
				});
			}
		}

		protected override void OnQuitCompleteLocal ()
		{
			Dispose();
		}

		public override void Dispose ()
		{
			// ClearAbilitiesList runs on every call, and the icon asset is destroyed only once
			// because of the null check.
			ClearAbilitiesList();
			if (_skillIconAsset != null)
			{
				MonoBehaviour.Destroy(_skillIconAsset.gameObject);
				_skillIconAsset = null;
			}
			base.Dispose();
		}
	}
}
