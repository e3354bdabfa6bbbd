/*
 * Drives the screen shown before two units are combined: one base unit, several material units and
 * a predicted result. Initialize fills the base unit's side and locks both compose buttons, and
 * AfterSelectMaterialUnitVO later adds the materials and the estimate and unlocks them. Either
 * compose button leads through a confirmation window to OpenCheckOverBonusDialog. That method
 * checks the summed stats against the job's caps and then calls Compose, which sends the request
 * and opens the result scene. The secret book count is set through its property before the scene
 * enters, and SetSecretBookNum reads it when the scene enters.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using Scenes.UnitMenu.EstimateAbilitiesList;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
  /// <summary>
  /// Relies on Initialize running before any other public entry point, because the click handlers
  /// read _materialUnitVOs.Count and the display methods read _baseUnitVO.
  /// </summary>
  public class BeforeComposeSceneController : SceneControllerBase
  {
    override public string sceneName
    {
      get
      {
        return "BeforeCompose";
      }
    }

    override public string explainText
    {
      get
      {
        return string.Empty;
      }
    }


    private UnitVO _baseUnitVO;

    /// <summary>
    /// Set to an empty list by Initialize and replaced by AfterSelectMaterialUnitVO, so the compose
    /// buttons see Count == 0 until materials are chosen.
    /// </summary>
    private List<UnitVO> _materialUnitVOs;

    /// <summary>
    /// Stays null until AfterSelectMaterialUnitVO runs, and ClearEstimateUnitInfo sets it back to
    /// null; SetEstimateStatuses checks for this.
    /// </summary>
    private UnitVO _estimateUnitVO;

    /// <summary>
    /// Filled while the estimate ability list is built, with abilities flagged compose_add that the
    /// base unit cannot set, and emptied by ClearEstimateUnitInfo. When it holds any names,
    /// OnClickComposeButton shows ComposeConfirmWindow instead of the plain yes/no window.
    /// </summary>
    private List<string> _cannnotUseNewSkillNames = new List<string>();

    [SerializeField]
    private DetailStatuses _detailStatuses;

    [SerializeField]
    private GameObject _baseUnitGO;

    [SerializeField]
    private GameObject _materialUnitsGO;

    [SerializeField]
    private GameObject _estimateUnitGO;

    [SerializeField]
    private GameObject _estimateAbilitiesListGO;

    [SerializeField]
    private GameObject _estimateSkillsGO;

    [SerializeField]
    private GameObject _estimateMagicsGO;

    [SerializeField]
    private GameObject _secretBookNumGO;

    [SerializeField]
    private GameObject _unitFaceIconSimple;

    [SerializeField]
    private CherryButton _composeButton;

    [SerializeField]
    private CherryButton _superComposeButton;

    [SerializeField]
    private Text _superComposePointText;

    [SerializeField]
    private Toggle _useSecretBookToggle;

    [SerializeField]
    private GameObject _uiIndicatorGO;

    [SerializeField]
    private GameObject _composeConfirmWindowPrefab;

    [SerializeField]
    private GameObject _abilitiesListItemPrefab;

    [SerializeField]
    private GameObject _skillIconAssetsPrefab;

    [SerializeField]
    GameObject _confirmSuperComposeWindowPrefab;

    [SerializeField]
    GameObject _overBonusWindowPrefab;
    
    /// <summary>
    /// Made from _skillIconAssetsPrefab each time Initialize or AfterSelectMaterialUnitVO runs, and
    /// destroyed in Dispose.
    /// </summary>
    private SkillIconAsset _skillIconAsset;

    private int _secretBookNum;

    /// <summary>
    /// Write-only; SetSecretBookNum runs on onBeforeEnter, so the value must be assigned before the
    /// scene enters or the toggle reflects the old count.
    /// </summary>
    public int secretBookNum
    {
      set
      {
        _secretBookNum = value;
      }
    }

    /// <summary>
    /// Labels for the over-cap message, indexed in step with ConvertStatusToList and
    /// ConvertStatusCapToList: 7 basic stats, then 8 attack and 8 defense entries, 23 in all.
    /// </summary>
    string[] statusNameList = new string[]
    {
      "HP",
      "MP",
      "筋力",
      "知力",
      "素早さ",
      "器用さ",
      "精神",
      "攻撃：打撃",
      "攻撃：斬撃",
      "攻撃：刺突",
      "攻撃：火",
      "攻撃：水",
      "攻撃：風",
      "攻撃：聖",
      "攻撃：呪",
      "防御：打撃",
      "防御：斬撃",
      "防御：刺突",
      "防御：火",
      "防御：水",
      "防御：風",
      "防御：聖",
      "防御：呪",
    };

    protected override void Awake()
    {
      base.Awake();

      // The base icon passes no list, so OnLongTapUnitIcon falls back to every unit in
      // App.core.unitVOs.
      _baseUnitGO.GetComponent<LongTap>().onLongTap += () => OnLongTapUnitIcon(_baseUnitVO);

      // Reapplies the secret book count and toggle state each time the scene is about to be
      // entered.
      onBeforeEnter += SetSecretBookNum;

      onReturnButtonClickDefault = () =>
      {
        UnitDetailSceneController.Load(_baseUnitVO, null, null, false);
      };
    }

    public void Initialize(UnitVO baseUnitVO)
    {
      // Holds shared skill icon data that each estimate list item receives in SetActiveData.
      _skillIconAsset = Instantiate(_skillIconAssetsPrefab).GetComponent<SkillIconAsset>();

      // Both clears run before the new base unit is stored, so leftover estimate text, ability
      // rows and material icons from a previous use are gone.
      ClearEstimateUnitInfo();

      ClearMaterialUnits();

      _baseUnitVO = baseUnitVO;
      _materialUnitVOs = new List<UnitVO>();

      UnitInfoGameObject unitInfoGameObject = _baseUnitGO.GetComponent<UnitInfoGameObject>();
      unitInfoGameObject.SetData(_baseUnitVO);

      unitInfoGameObject.SetCharNameVertical();

      _baseUnitGO.FindDeep<RawImage>("UnitPaper").texture = FindAsset<Texture2D>(_baseUnitVO.face_paper_image_path);

      // Composing needs materials, so both buttons stay locked until AfterSelectMaterialUnitVO
      // unlocks them.
      _composeButton.SetInterActive(false);
      _superComposeButton.SetInterActive(false);
      _superComposePointText.text = App.core.gameInfoVO.super_compose_power.ToString();

      // Shows the super compose cost in white when the player's points cover it, otherwise in the
      // converted hex color, the same test that decides the super compose button in
      // AfterSelectMaterialUnitVO.
      if (App.core.playerVO.point >= App.core.gameInfoVO.super_compose_power)
        _superComposePointText.color = Color.white;
      else _superComposePointText.color = Jalriren.Util.Utils.ConvertHexToColor(0xFF4E4EFF);

      _uiIndicatorGO.SetActive(false);

      SetBaseUnitInfo();
      // The ability list and status board are hidden because there is nothing to compare until an
      // estimate exists.
      _estimateUnitGO.FindDeep("AbilitiesList").SetActive(false);
      _estimateUnitGO.FindDeep("DetailStatusesBoard").SetActive(false);
    }

    public void AfterSelectMaterialUnitVO(List<UnitVO> materialUnitVOs, UnitVO estimateUnitVO)
    {
      _skillIconAsset = Instantiate(_skillIconAssetsPrefab).GetComponent<SkillIconAsset>();

      ClearEstimateUnitInfo();

      ClearMaterialUnits();

      // Shows the indicator, which Initialize hides, once materials have been picked.
      _uiIndicatorGO.SetActive(true);

      _materialUnitVOs = materialUnitVOs;
      _estimateUnitVO = estimateUnitVO;

      // SetMaterialUnitsInfo reads _materialUnitVOs and SetEstimateUnitInfo reads _estimateUnitVO,
      // so both fields must be assigned before these calls.
      SetMaterialUnitsInfo();
      SetEstimateUnitInfo();

      _composeButton.SetInterActive(true);
      // The super compose button opens only when the player's points reach the configured cost,
      // e.g. 500 points against a cost of 500 unlocks it and 499 does not.
      if (App.core.playerVO.point >= App.core.gameInfoVO.super_compose_power)
      {
        _superComposeButton.SetInterActive(true);
      }
      else
      {
        _superComposeButton.SetInterActive(false);
      }

      _estimateUnitGO.FindDeep("AbilitiesList").SetActive(true);
      _estimateUnitGO.FindDeep("DetailStatusesBoard").SetActive(true);
    }

    private void SetBaseUnitInfo()
    {
      // Fills only the before columns; the after columns stay empty, as ClearEstimateUnitInfo left
      // them, until an estimate arrives.
      _estimateUnitGO.FindDeep("MeritExpValue").GetComponent<Text>().text = _baseUnitVO.merit_exp.ConvertIntegerToCommaString();
      _estimateUnitGO.FindDeep("BeforeLevelValue").GetComponent<Text>().text = "Lv." + _baseUnitVO.job_level;
      _estimateUnitGO.FindDeep("BeforeNumValue").GetComponent<Text>().text = "[技][術]習得数:" + _baseUnitVO.GetActiveAbilityNum().ToString();
      _estimateUnitGO.FindDeep("BeforeSumValue").GetComponent<Text>().text = "SLv:" + _baseUnitVO.GetActiveAbilityLevelSum();
      // Fill is current exp over exp needed, e.g. exp 30 with next_exp 120 gives a gauge a quarter
      // full.
      _estimateUnitGO.FindDeep("Exp").FindDeep("ExpGauge").GetComponent<Image>().fillAmount = (float)_baseUnitVO.exp / (float)_baseUnitVO.next_exp;

      _estimateUnitGO.FindDeep("BeforeBonusIcon").GetComponent<BonusIcon>().SetBonusIcon(_baseUnitVO);
    }

    private void SetMaterialUnitsInfo()
    {
      foreach (UnitVO unitVO in _materialUnitVOs)
      {
        // Each icon is instantiated and set active; ClearMaterialUnits removes only active
        // children, so these copies are removed on the next clear.
        Transform unitFaceIconTransform = GameObject.Instantiate(_unitFaceIconSimple).transform;
        unitFaceIconTransform.gameObject.SetActive(true);

        UnitFaceIcon unitFaceIcon = unitFaceIconTransform.GetComponent<UnitFaceIcon>();
        // Uses the preloaded asset keyed by face_icon_image_path, which
        // BuildLoadAsseBundleNameList adds for each material unit.
        unitFaceIcon.Initialize(unitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path]);

        // Tapping any material icon goes back to material selection instead of acting on that
        // single unit.
        unitFaceIcon.onClick += () =>
        {
          SelectMaterialUnit();
          Jalriren.Core.SoundManager.Instance.PlaySE("select");
        };

        // Passes the material list so the detail scene pages through the chosen materials rather
        // than all units.
        unitFaceIconTransform.GetComponent<LongTap>().onLongTap += () => OnLongTapUnitIcon(unitVO, _materialUnitVOs);

        unitFaceIconTransform.SetParent(_materialUnitsGO.transform);
        unitFaceIconTransform.localScale = new Vector3(1f, 1f, 1f);
      }
    }

    private void SetEstimateUnitInfo()
    {
      // Merit exp, the after values and the exp gauge come from the estimate, while the before
      // values still come from the base unit.
      _estimateUnitGO.FindDeep("MeritExpValue").GetComponent<Text>().text = _estimateUnitVO.merit_exp.ConvertIntegerToCommaString();
      _estimateUnitGO.FindDeep("BeforeLevelValue").GetComponent<Text>().text = "Lv." + _baseUnitVO.job_level;
      _estimateUnitGO.FindDeep("AfterLevelValue").GetComponent<Text>().text = "Lv." + _estimateUnitVO.job_level;
      _estimateUnitGO.FindDeep("BeforeNumValue").GetComponent<Text>().text = "[技][術]習得数:" + _baseUnitVO.GetActiveAbilityNum().ToString();
      _estimateUnitGO.FindDeep("AfterNumValue").GetComponent<Text>().text = _estimateUnitVO.GetActiveAbilityComposeEstimateNum().ToString();
      _estimateUnitGO.FindDeep("BeforeSumValue").GetComponent<Text>().text = "SLv:" + _baseUnitVO.GetActiveAbilityLevelSum();
      _estimateUnitGO.FindDeep("AfterSumValue").GetComponent<Text>().text = _estimateUnitVO.GetActiveAbilityComposeEstimateLevelSum().ToString();
      _estimateUnitGO.FindDeep("Exp").FindDeep("ExpGauge").GetComponent<Image>().fillAmount = (float)_estimateUnitVO.exp / (float)_estimateUnitVO.next_exp;

      _estimateUnitGO.FindDeep("BeforeBonusIcon").GetComponent<BonusIcon>().SetBonusIcon(_baseUnitVO);
      _estimateUnitGO.FindDeep("AfterBonusIcon").GetComponent<BonusIcon>().SetBonusIcon(_estimateUnitVO);

      SetEstimateStatuses();
      InstantiateEstimateSkills();

      // Moves the unit info carousel back to its first page for each new estimate.
      _estimateUnitGO.FindDeep<CarouselRect>("UnitInfo").SetForceIndexPosition(0);
    }

    private void SetEstimateStatuses()
    {
      if (_estimateUnitVO == null)
        return;

      // The estimate's statuses go first and the base unit's second, so the board can compare the
      // two.
      _detailStatuses.Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_estimateUnitVO), DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(_baseUnitVO));
    }

    private void InstantiateEstimateSkills()
    {
      // Destroys rows from an earlier estimate first, so rows do not pile up when this runs again.
      ClearEstimateStatuses();

      InstantiateActiveAbilitiySkills();

      var contentRec = _estimateAbilitiesListGO.GetComponent<ScrollRect>().content;
      // Scrolls the list content back to the top by setting its y position to 0.
      contentRec.anchoredPosition = new Vector2(contentRec.anchoredPosition.x, 0);
    }

    private void InstantiateActiveAbilitiySkills()
    {
      if (_estimateUnitVO.active_ability_compose_estimate != null)
      {
        var skillLabelGO = _estimateAbilitiesListGO.FindDeep("SkillLabel");
        var magicLabelGO = _estimateAbilitiesListGO.FindDeep("MagicLabel");

        // Sorting by the bool puts abilities the base unit can set ahead of those it cannot,
        // because descending order places true before false.
        _estimateUnitVO.active_ability_compose_estimate.OrderByDescending(activeAbilityVO => _baseUnitVO.AbleToSetActiveAbilityCheck(activeAbilityVO)).ForEach(activeAbilityVO =>
          {
            var go = Instantiate(_abilitiesListItemPrefab);

            // Magic entries go under the magic group and all others under the skill group; each
            // label and group is shown only when its first row arrives, so an empty group stays
            // hidden.
            if (activeAbilityVO.magic_flg)
            {
              if (!magicLabelGO.activeSelf)
                magicLabelGO.SetActive(true);

              if (!_estimateMagicsGO.activeSelf)
                _estimateMagicsGO.SetActive(true);

              go.transform.SetParent(_estimateMagicsGO.transform, false);
            }
            else
            {
              if (!skillLabelGO.activeSelf)
                skillLabelGO.SetActive(true);

              if (!_estimateSkillsGO.activeSelf)
                _estimateSkillsGO.SetActive(true);

              go.transform.SetParent(_estimateSkillsGO.transform, false);
            }
            ActiveAbilityVO UpForwardSkillVO = null;
            // For an upgrade, the base unit's ability of the same kind is looked up so the row can
            // show what it improves; FirstOrDefault gives null when no such kind exists.
            if (activeAbilityVO.compose_upgrade)
              UpForwardSkillVO = _baseUnitVO.active_abilities.FirstOrDefault(a => a.kind == activeAbilityVO.kind);

            if (!_baseUnitVO.AbleToSetActiveAbilityCheck(activeAbilityVO) && activeAbilityVO.compose_add)
              _cannnotUseNewSkillNames.Add(activeAbilityVO.name);

            // True when the base unit already has a set ability of this kind; a null ability list
            // counts as false.
            var alreadySetFlg = _baseUnitVO.active_abilities != null && _baseUnitVO.active_abilities.FirstOrDefault(vo => vo.is_set && vo.kind == activeAbilityVO.kind) != null;

            go.GetComponent<EstimateAbilitiesListItem>()
            .SetActiveData(activeAbilityVO, (Texture2D)assetBundleNameToAssetMap[activeAbilityVO.icon_image_path], _skillIconAsset, _baseUnitVO.AbleToSetActiveAbilityCheck(activeAbilityVO), alreadySetFlg, UpForwardSkillVO);
          });
      }
    }

    public void SelectMaterialUnit()
    {
      // Fetches the player's party data first, then loads the material select scene with it.
      App.proxy.unitProxy.LoadSelfPartyUnitsInfo((partyVOList) =>
      {
        SceneLoader.Instance.LoadSceneAsync("ComposeMaterialUnitSelect", (controller) =>
          {
            var composeMaterialUnitSelectSceneController = controller as ComposeMaterialUnitSelectSceneController;

            // Runs before the scene loads so the selection scene can list its asset bundles.
            composeMaterialUnitSelectSceneController.BuildLoadAsseBundleNameList();
          }, (controller) =>
        {
          var composeMaterialUnitSelectSceneController = controller as ComposeMaterialUnitSelectSceneController;

          // Passes the current materials so the selection scene starts with them already chosen.
          composeMaterialUnitSelectSceneController.Initialize(_baseUnitVO, _materialUnitVOs, partyVOList);
        }, true);
      });
    }

    private void SetSecretBookNum()
    {
      var toggleBG = _useSecretBookToggle.transform.FindDeep("Background").GetComponent<Image>();
      var toggleLabel = _useSecretBookToggle.transform.FindDeep("Label").GetComponent<Text>();

      var secretBookNumText = _secretBookNumGO.GetComponent<Text>();
      secretBookNumText.text = _secretBookNum.ToString();

      // With zero or fewer books the count turns red, the toggle is grayed, switched off and then
      // disabled, so it stays off and cannot be turned on.
      if (_secretBookNum <= 0)
      {
        toggleBG.color = toggleLabel.color = Color.gray;
        secretBookNumText.color = Color.red;

        _useSecretBookToggle.enabled = true;

        _useSecretBookToggle.isOn = false;

        _useSecretBookToggle.enabled = false;
      }
      else
      {
        // With books available, all three colors go back to white and the toggle is usable,
        // keeping whatever isOn state it had.
        toggleBG.color = toggleLabel.color = secretBookNumText.color = Color.white;

        _useSecretBookToggle.enabled = true;
      }
    }

    /// <summary>
    /// Resets every estimate field and bonus icon to empty, so the screen shows blanks instead of
    /// values from an earlier selection.
    /// </summary>
    private void ClearEstimateUnitInfo()
    {
      _estimateUnitVO = null;
      _cannnotUseNewSkillNames.Clear();

      _detailStatuses.ClearAllInfo();

      _estimateUnitGO.FindDeep("MeritExpValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("BeforeLevelValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("AfterLevelValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("BeforeNumValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("AfterNumValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("BeforeSumValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("AfterSumValue").GetComponent<Text>().text = String.Empty;
      _estimateUnitGO.FindDeep("Exp").FindDeep("ExpGauge").GetComponent<Image>().fillAmount = 0f;

      _estimateUnitGO.FindDeep("BeforeBonusIcon").GetComponent<BonusIcon>().SetBonusIcon(null);
      _estimateUnitGO.FindDeep("AfterBonusIcon").GetComponent<BonusIcon>().SetBonusIcon(null);

      ClearEstimateStatuses();
    }

    /// <summary>
    /// Removes the estimate ability rows, not the status board, and hides both labels and groups so
    /// that InstantiateActiveAbilitiySkills can show them again.
    /// </summary>
    private void ClearEstimateStatuses()
    {
      _estimateAbilitiesListGO.FindDeep("SkillLabel").SetActive(false);
      _estimateAbilitiesListGO.FindDeep("MagicLabel").SetActive(false);
      // Destroy takes effect at the end of the frame, so the children can be iterated safely while
      // they are marked.
      foreach (Transform skillTransform in _estimateSkillsGO.transform)
      {
        Destroy(skillTransform.gameObject);
      }
      foreach (Transform magicTransform in _estimateMagicsGO.transform)
      {
        Destroy(magicTransform.gameObject);
      }
      _estimateSkillsGO.SetActive(false);
      _estimateMagicsGO.SetActive(false);
    }

    private void ClearMaterialUnits()
    {
      foreach (Transform child in _materialUnitsGO.transform)
      {
        // Inactive children are left in place; only the active icon copies are removed.
        if (child.gameObject.activeSelf)
          Destroy(child.gameObject);
      }
    }

    public void OnLongTapUnitIcon(UnitVO unitVO, List<UnitVO> unitVOs = null)
    {
      if (unitVO == null)
        return;

      // With no list given, the detail scene browses all of the player's units.
      if (unitVOs == null)
        unitVOs = App.core.unitVOs;

      // The return callback reloads this scene with the base unit and material bundles so the
      // player comes back to the compose screen.
      UnitDetailSceneController.Load(unitVO, unitVOs, () =>
        {
          Jalriren.Core.SceneLoader.Instance.LoadSceneAsync(sceneName, (controller) =>
          {
            var beforeComposeSceneController = controller as BeforeComposeSceneController;

            beforeComposeSceneController.BuildLoadAsseBundleNameList(_baseUnitVO, _materialUnitVOs);
          }, (composeBaseUnitSelectSceneController) =>
          {
            SetEstimateStatuses();
          }, true);
        }, true);
    }

    public void OnClickComposeButton()
    {
      // Does nothing until a base unit and at least one material are set.
      if (_baseUnitVO == null || _materialUnitVOs.Count == 0)
        return;

      var composeConfirmWindowGO = _composeConfirmWindowPrefab;
      var massage = "選択した式姫を合体しますか？";

      // With no blocked abilities a simple yes/no window is enough, and it adds a line about using
      // a secret book when the toggle is on.
      if (_cannnotUseNewSkillNames.Count == 0)
      {
        if (_useSecretBookToggle.isOn)
        {
          massage += "\n\n※式姫合体の秘伝書を1個使用します\n\n所持数: " + _secretBookNum;
        }
        WindowManager.OpenWithModal(YesNoWindow.Build("確認", massage, () => { OpenCheckOverBonusDialog(false); }), true);
      }
      else
      {
        // When some new abilities cannot be used, this window receives their names along with the
        // book choice and count.
        var composeConfirmWindow = Instantiate(composeConfirmWindowGO).GetComponent<ComposeConfirmWindow>();

        composeConfirmWindow.Initialize(_cannnotUseNewSkillNames,
                                        _useSecretBookToggle.isOn,
                                        _secretBookNum,
                                        () => OpenCheckOverBonusDialog(false));

        WindowManager.OpenWithModal(composeConfirmWindow, true);
      }
    }

    public void OnClickSuperComposeButton()
    {
      if (_baseUnitVO == null || _materialUnitVOs.Count == 0)
        return;

      // Super compose has its own confirmation, and accepting it leads to the over-cap check with
      // isSuperCompose true.
      var confirmSuperComposeWindow = Instantiate(_confirmSuperComposeWindowPrefab).GetComponent<ConfirmSuperComposeWindow>();

      confirmSuperComposeWindow.Initialize(() => OpenCheckOverBonusDialog(true));

      WindowManager.OpenWithModal(confirmSuperComposeWindow, true);
    }

    private void Compose(bool isSuperCompose)
    {
      // The copy is made before the compose request is sent, so it keeps the ability kinds, levels
      // and exp as they were before composing, and it is handed to the result scene with the
      // returned unit.
      var baseUnitVO = BuildPreAbilitiesUnitVO(this._baseUnitVO);
      App.proxy.composeProxy.Compose(_baseUnitVO, _materialUnitVOs, isSuperCompose, (unitVO) =>
      {
        SceneLoader.Instance.LoadSceneAsync("Compose", (controller) =>
        {
          var composeSceneController = controller as ComposeSceneController;
          composeSceneController.BuildLoadAsseBundleNameList();
        }, (controller) =>
        {
          var composeSceneController = controller as ComposeSceneController;
          composeSceneController.Initialize(unitVO, baseUnitVO);
        }, true);
      });
    }

    /// <summary>
    /// Builds a new unit holding only copied ability kind, level and exp values; a null ability
    /// list in the source stays null in the result, and all other fields keep their defaults.
    /// </summary>
    public UnitVO BuildPreAbilitiesUnitVO(UnitVO vo)
    {
      var ret = new UnitVO();

      if (vo.passive_abilities != null)
      {
        var paList = new List<PassiveAbilityVO>();
        foreach (var pa in vo.passive_abilities)
        {
          var newPa = new PassiveAbilityVO();
          newPa.kind = pa.kind;
          newPa.level = pa.level;
          newPa.exp = pa.exp;
          paList.Add(newPa);
        }
        ret.passive_abilities = paList;
      }
      if (vo.active_abilities != null)
      {
        var aaList = new List<ActiveAbilityVO>();
        foreach (var aa in vo.active_abilities)
        {
          var newAa = new ActiveAbilityVO();
          newAa.kind = aa.kind;
          newAa.level = aa.level;
          newAa.exp = aa.exp;
          aaList.Add(newAa);
        }
        ret.active_abilities = aaList;
      }

      return ret;
    }


    public void OpenCheckOverBonusDialog(bool isSuperCompose)
    {
      // Adds each material's 23 stat values onto the base unit's values and compares each sum with
      // the job cap at the same index. Example: base HP 100 plus materials at 30 and 20 against an
      // HP cap of 140 gives the line "HP 10".
      int[] baseStatus = ConvertStatusToList(_baseUnitVO);

      // Picks the cap row whose code matches the base unit's job code.
      var jobVO = App.core.jobCapMasters.Find((a) =>
      {
        return a.code == _baseUnitVO.job_code;
      });

      int[] statusCap = ConvertStatusCapToList(jobVO);

      // 素材の式姫
      foreach (UnitVO unitVO in _materialUnitVOs)
      {
        int[] materialStatus = ConvertStatusToList(unitVO);
        for (int i = 0; i < 23; ++i)
        {
          baseStatus[i] += materialStatus[i];
        }
      }

      String overBonus = null;

      for (int i = 0; i < 23; ++i)
      {
        if (baseStatus[i] > statusCap[i])
        {
          // overBonus starts as null, so the first entry gets no leading newline, and adding to a
          // null string in C# gives just the added text.
          if (overBonus != null)
          {
            overBonus += "\n";
          }
          overBonus += statusNameList[i] + " " + (baseStatus[i] - statusCap[i]);
        }
      }

      // Total overflow compares the sum of all 23 summed stats with the job's total cap; a
      // positive value alone is enough to show the dialog.
      int sum = baseStatus.Sum() - jobVO.total_cap;

      if (overBonus != null || sum > 0)
      {
        // ウィンドウを作成し告知
        var overBonusDialog = Instantiate(_overBonusWindowPrefab).GetComponent<OverBonusDialog>();

        // Composing waits for the player to accept the warning; with no overflow at all, Compose
        // runs at once.
        overBonusDialog.Initialize(overBonus, sum,
                                        () => Compose(isSuperCompose));

        WindowManager.OpenWithModal(overBonusDialog, true);
      }
      else
      {
        Compose(isSuperCompose);
      }
    }

    /// <summary>
    /// The order must match statusNameList and ConvertStatusCapToList index by index.
    /// </summary>
    int[] ConvertStatusToList(UnitVO unitVO)
    {
      return new int[] {
          unitVO.hp,
          unitVO.mp,
          unitVO.strength,
          unitVO.intellect,
          unitVO.agility,
          unitVO.dexterity,
          unitVO.mind,
          unitVO.offense_attr1,
          unitVO.offense_attr2,
          unitVO.offense_attr3,
          unitVO.offense_attr10,
          unitVO.offense_attr11,
          unitVO.offense_attr12,
          unitVO.offense_attr20,
          unitVO.offense_attr21,
          unitVO.defense_attr1,
          unitVO.defense_attr2,
          unitVO.defense_attr3,
          unitVO.defense_attr10,
          unitVO.defense_attr11,
          unitVO.defense_attr12,
          unitVO.defense_attr20,
          unitVO.defense_attr21
        };
    }

    int[] ConvertStatusCapToList(JobVO jobVO)
    {
      return new int[] {
          jobVO.hp_cap,
          jobVO.mp_cap,
          jobVO.strength_cap,
          jobVO.intellect_cap,
          jobVO.agility_cap,
          jobVO.dexterity_cap,
          jobVO.mind_cap,
          jobVO.offense_attr1_cap,
          jobVO.offense_attr2_cap,
          jobVO.offense_attr3_cap,
          jobVO.offense_attr10_cap,
          jobVO.offense_attr11_cap,
          jobVO.offense_attr12_cap,
          jobVO.offense_attr20_cap,
          jobVO.offense_attr21_cap,
          jobVO.defense_attr1_cap,
          jobVO.defense_attr2_cap,
          jobVO.defense_attr3_cap,
          jobVO.defense_attr10_cap,
          jobVO.defense_attr11_cap,
          jobVO.defense_attr12_cap,
          jobVO.defense_attr20_cap,
          jobVO.defense_attr21_cap
        };
    }


    /// <summary>
    /// Adds the paths that assetBundleNameToAssetMap is later read by: the base unit's face paper,
    /// each material's face icon and, for an estimate, its face paper and each estimated ability
    /// icon. Null arguments are skipped and duplicates are added as they come.
    /// </summary>
    public void BuildLoadAsseBundleNameList(UnitVO baseUnitVO,
                                            List<UnitVO> materialUnitVOs = null, UnitVO estimateUnitVO = null)
    {
      if (baseUnitVO != null)
      {
        loadAssetBundleNameList.Add(baseUnitVO.face_paper_image_path);
      }
      if (materialUnitVOs != null)
      {
        foreach (UnitVO unitVO in materialUnitVOs)
        {
          loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
        }
      }
      if (estimateUnitVO != null)
      {
        loadAssetBundleNameList.Add(estimateUnitVO.face_paper_image_path);
        if (estimateUnitVO.active_ability_compose_estimate != null)
        {
          estimateUnitVO.active_ability_compose_estimate.ForEach(avtiveAbilityVO => loadAssetBundleNameList.Add(avtiveAbilityVO.icon_image_path));
        }
      }
    }

    public override void Dispose()
    {
      // Destroys the skill icon object made in Initialize or AfterSelectMaterialUnitVO and clears
      // the reference so a second Dispose skips it.
      if (_skillIconAsset != null)
      {
        Destroy(_skillIconAsset.gameObject);
        _skillIconAsset = null;
      }

      base.Dispose();
    }

    protected override void OnQuitCompleteLocal()
    {
      Dispose();
    }
  }
}
