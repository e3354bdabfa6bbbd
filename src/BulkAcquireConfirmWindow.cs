/*
 * Builds a confirmation list of the abilities a unit is about to gain, puts each into a skill or a
 * magic section, and runs a caller-supplied action when the player confirms. Initialize must come
 * first: it stores the unit, the planned abilities, the preloaded icon assets keyed by image path
 * and the callback, then creates one row per planned ability. Each row is compared with the unit's
 * current ability of the same kind to show whether it is equipped and what it replaces. Dispose
 * destroys every row under both lists and then the window itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class BulkAcquireConfirmWindow : Jalriren.SceneController.WindowBase {
    [SerializeField]
    private GameObject _skillLabelGO;
    [SerializeField]
    private GameObject _magicLabelGO;
    [SerializeField]
    private GameObject _skillListGO;
    [SerializeField]
    private GameObject _magicListGO;
    [SerializeField]
    private GameObject _estimateAbilitiesListItemPrefab;

    private Jalriren.VO.UnitVO _unitVO;
    /// <summary>
    /// Replaced wholesale by Initialize; every planned ability's icon_image_path must be a key here
    /// and its value must cast to Texture2D, or the lookup in SetAbilitiesInfo throws.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> _assetBundleNameToAssetMap = new Dictionary<string, UnityEngine.Object>();
    private Action _executeCallback;
    private List<Jalriren.VO.ActiveAbilityVO> _estimateActiveAbilitiesList;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="unitVO">Unit Data</param>
    /// <param name="estimateActiveAbilitiesList">追加予定の能力</param>
    /// <param name="assetBundleNameToAssetMap">Asset名マップ</param>
    /// <param name="executeCallback">実行ボタン時の処理</param>
    public void Initialize(Jalriren.VO.UnitVO unitVO, List<Jalriren.VO.ActiveAbilityVO> estimateActiveAbilitiesList, Dictionary<string, UnityEngine.Object> assetBundleNameToAssetMap, Action executeCallback) {
        _unitVO = unitVO;
        _estimateActiveAbilitiesList = estimateActiveAbilitiesList;
        _assetBundleNameToAssetMap = assetBundleNameToAssetMap;
        _executeCallback = executeCallback;
        SetAbilitiesInfo();
    }

    /// <summary>
    /// 能力リスト生成
    /// </summary>
    private void SetAbilitiesInfo() {
        foreach (var ability in _estimateActiveAbilitiesList) {
            // Matching is by kind, not code, so the unit's current version of the same ability is
            // found; when there is none, unitAbility stays null and the row shows as not equipped
            // with no previous ability.
            var unitAbility = _unitVO.active_abilities.FirstOrDefault(vo => vo.kind == ability.kind);
            var isSet = false;
            if (unitAbility != null) {
                isSet = unitAbility.is_set;
            }
            var abilityGO = GameObject.Instantiate(_estimateAbilitiesListItemPrefab) as GameObject;
            abilityGO.GetComponent<Scenes.UnitMenu.EstimateAbilitiesList.BulkAcquireEstimateAbilityListItem>().SetActiveData(ability, (Texture2D)_assetBundleNameToAssetMap[ability.icon_image_path], transform.GetComponent<Scenes.ExpeditionMenu.Battle.SkillIconAsset>(), _unitVO.AbleToSetActiveAbilityCheck(ability), isEquipping: isSet, preActiveAbilityVO: unitAbility);
            if (ability.magic_flg) {
                // Section labels are only ever switched on here, when the first ability of that
                // type is placed, so a section that receives no rows keeps its label in its prior
                // state.
                if (!_magicLabelGO.activeSelf) {
                    _magicLabelGO.SetActive(true);
                }
                // Passing false keeps the prefab's local layout values relative to the new list
                // parent instead of preserving its world position.
                abilityGO.transform.SetParent(_magicListGO.transform, false);
            } else {
                if (!_skillLabelGO.activeSelf) {
                    _skillLabelGO.SetActive(true);
                }
                abilityGO.transform.SetParent(_skillListGO.transform, false);
            }
        }
    }

    /// <summary>
    /// 最大本数設定実行ボタンのコールバック
    /// </summary>
    public void OnClickExecuteButton() {
        this.AnimationClose();
        _executeCallback();
    }

    /// <summary>
    /// キャンセルボタンのコールバック
    /// </summary>
    public void OnClickCancelButton() {
        this.AnimationClose();
    }

    protected override void Dispose() {
        base.Dispose();
        // skill list
        foreach (Transform child in _skillListGO.transform) {
            UnityEngine.GameObject.Destroy(child.gameObject);
        }
        // magic list
        foreach (Transform child in _magicListGO.transform) {
            UnityEngine.GameObject.Destroy(child.gameObject);
        }
        UnityEngine.GameObject.Destroy(this.gameObject);
    }

}
