/*
 * Lets the player pick how many skill books (important items of type 190) to use on one unit,
 * shows a preview of the resulting active abilities, and then submits the choice.
 * BuildLoadAssetBundleNameList has to run before Initialize, because SetUnitInfo and SetListItems
 * read the face icon and the book icons from the loaded asset map. Initialize snapshots the unit's
 * abilities, fills the unit panel, creates one list item per book and computes a first preview.
 * Each count change comes back through UpdateUnitInfo, which stores the chosen abilities per kind
 * and rebuilds the preview from the untouched snapshot. Confirm collects the per-item counts,
 * shows a confirm window, and ExecuteBulkAcquire sends them and returns to the unit detail scene.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using Jalriren.VO;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class BulkAcquireSceneController : SceneControllerBase
    {
        [SerializeField]
        private GameObject _targetUnitGO;

        [SerializeField]
        private GameObject _skillBookListGO;

        [SerializeField]
        private GameObject _skillBookListItemPrefab;

        [SerializeField]
        private GameObject _bulkAcquireCountWindowPrefab;

        [SerializeField]
        private GameObject _bulkAcquireConfirmWindowPrefab;

        private UnitVO _unitVO;

        private List<SkillBookListItem> _skillBookListItemList = new List<SkillBookListItem>();

        /// <summary>
        /// Abilities copied from the unit in Initialize and not changed afterwards, so every
        /// preview starts from the same base.
        /// </summary>
        private List<ActiveAbilityVO> _originalActiveAbilities = new List<ActiveAbilityVO>();

        /// <summary>
        /// Rebuilt from scratch on every UpdateEstimateAbilities call. It is the list the confirm
        /// window receives.
        /// </summary>
        private List<ActiveAbilityVO> _estimateActiveAbilities = new List<ActiveAbilityVO>();

        /// <summary>
        /// Filled only in OnClickConfirmButton, from list items whose count is above zero.
        /// ExecuteBulkAcquire sends it as it stood at the last confirm.
        /// </summary>
        private Dictionary<int, int> _itemInfo = new Dictionary<int, int>(); // KeyにアイテムID、Valueに使用冊数
            
        /// <summary>
        /// A new selection for a kind replaces the stored list for that kind. Lists are not merged.
        /// </summary>
        private Dictionary<int, List<ActiveAbilityVO>> _selectedActiveAbilitiesKinds = new Dictionary<int, List<ActiveAbilityVO>>(); // Keyにアビリティの種別、Valueにアビリティのリスト

        /// <summary>
        /// These two texts are cached by SetUnitInfo, so UpdateUnitInfo can only run after
        /// Initialize.
        /// </summary>
        private Text _afterSkillLevelSumText;
        private Text _afterSkillNumText;

        public override string sceneName
        {
            get { return "BulkAcquire"; }
        }

        protected override void Awake()
        {
            base.Awake();

            // The return button reloads the unit detail scene for the same unit.
            onReturnButtonClickDefault = () =>
            {
                UnitDetailSceneController.Load(_unitVO, null, null, false);
            };
        }

        /// <summary>
        /// Queues the unit's face icon, each of its ability icons, and the icon of every type-190
        /// book. Book icons use the same skill_icon_path plus icon_name key that FindAsset looks up
        /// later. A null unit skips the unit entries but still queues the book icons.
        /// </summary>
        public void BuildLoadAssetBundleNameList(UnitVO unitVO)
        {
            if (unitVO != null)
            {
                loadAssetBundleNameList.Add(unitVO.face_icon_image_path);

                foreach (var item in unitVO.active_abilities)
                {
                    loadAssetBundleNameList.Add(item.icon_image_path);
                }
            }

            IEnumerable<ItemVO> skillItems = App.core.importantItemVOs.Where(itemVO => itemVO.item_type == 190);

            foreach (var item in skillItems)
            {
                loadAssetBundleNameList.Add(AssetBundlePaths.skill_icon_path + item.GetActiveAbilityMasterVO().icon_name);
            }

            return;
        }

        public void Initialize(UnitVO unitVO)
        {
            this._unitVO = unitVO;

            // Clearing stops abilities from an earlier Initialize call from leaking into the
            // snapshot.
            if (_originalActiveAbilities.Count != 0)
            {
                _originalActiveAbilities.Clear();
            }

            foreach (var item in unitVO.active_abilities)
            {
                // Each snapshot entry is a new instance filled by CopyFrom, not the unit's own
                // object.
                ActiveAbilityVO activeAbility = new ActiveAbilityVO();
                activeAbility.CopyFrom(item);
                
                _originalActiveAbilities.Add(activeAbility);
            }


            this.SetUnitInfo();
            this.SetListItems();
            this.UpdateEstimateAbilities();
        }

        private void SetUnitInfo()
        {
            // This indexes the asset map directly, so it needs the face icon queued by
            // BuildLoadAssetBundleNameList.
            _targetUnitGO.GetComponent<UnitInfoGameObject>().SetData(this._unitVO, assetBundleNameToAssetMap[this._unitVO.face_icon_image_path] as Texture2D);
            _targetUnitGO.FindDeep("BeforeSkillLevel", true).GetComponent<Text>().text = "SLv:" + this._unitVO.GetActiveAbilityLevelSum();
            _targetUnitGO.FindDeep("BeforeSkillNum", true).GetComponent<Text>().text = "習得数:" +  this._unitVO.GetActiveAbilityNum();

            _afterSkillLevelSumText = _targetUnitGO.FindDeep("AfterSkillLevel", true).GetComponent<Text>();
            _afterSkillNumText = _targetUnitGO.FindDeep("AfterSkillNum", true).GetComponent<Text>();

            // Before anything is selected, the "after" figures match the current ones.
            _afterSkillLevelSumText.text = this._unitVO.GetActiveAbilityLevelSum().ToString();
            _afterSkillNumText.text = this._unitVO.GetActiveAbilityNum().ToString();

        }

        private void SetListItems()
        {
            // Only type-190 items are listed, ordered by code so the list order is stable.
            var itemList = App.core.importantItemVOs.Where(itemVO => itemVO.item_type == 190).OrderBy(itemVO => itemVO.code);

            foreach (var item in itemList)
            {
                ActiveAbilityMasterVO activeAbilityMasterVO = item.GetActiveAbilityMasterVO();

                Texture2D texture = FindAsset<Texture2D>(AssetBundlePaths.skill_icon_path + activeAbilityMasterVO.icon_name);

                GameObject skillBookListItemGO = Object.Instantiate(_skillBookListItemPrefab) as GameObject;
                // UpdateUnitInfo is passed for count changes and OnClickListItem for taps on the
                // item.
                skillBookListItemGO.GetComponent<SkillBookListItem>().Initialize(_unitVO, item, texture, UpdateUnitInfo , OnClickListItem);

                skillBookListItemGO.transform.SetParent(this._skillBookListGO.transform, false);

                _skillBookListItemList.Add(skillBookListItemGO.GetComponent<SkillBookListItem>());

            }

        }

        /// <summary>
        /// Copies the snapshot, then applies each kind's selected books on top to produce the
        /// preview.
        /// </summary>
        private void UpdateEstimateAbilities()
        {

            // 予測アビリティ一覧更新
            if (this._estimateActiveAbilities != null)
            {
                this._estimateActiveAbilities.Clear();

                foreach (var item in _originalActiveAbilities)
                {

                    ActiveAbilityVO estimateActiveAbility = new ActiveAbilityVO();
                    estimateActiveAbility.CopyFrom(item);

                    this._estimateActiveAbilities.Add(estimateActiveAbility);
                }


                // Treated as level mapped to the total exp needed to reach that level.
                Dictionary<int, int> activeAbilityExpMasters =  App.core.activeAbilityExpMasters;

                foreach (var pair in _selectedActiveAbilitiesKinds)
                {
                    int exp = 0;
                    int level = 0;

                    // The first preview ability of the same kind, or null if the unit has not
                    // learned that kind.
                    ActiveAbilityVO selectedActiveAbility = _estimateActiveAbilities.Where(original => original.kind == pair.Key).FirstOrDefault();


                    // 「使用する習得書」の経験値計算
                    foreach (var item in pair.Value)
                    {
                        exp = exp + item.exp;
                    }
                        
                    // 予測アビリティリストに対象のアビリティが存在する場合は、経験値とレベルを更新
                    if (selectedActiveAbility != null)
                    {
                        exp = exp + selectedActiveAbility.exp;

                        // レベル計算
                        // 必要経験値の昇順に見て、exp以下で最後に該当したレベルを採用
                        foreach (var dic in activeAbilityExpMasters.OrderBy(dic => dic.Value))
                        {
                            if ( dic.Value <= exp)
                            {
                                level = dic.Key;
                            }                      
                        }

                        selectedActiveAbility.exp = exp;
                        selectedActiveAbility.level = level;

                    }
                    // 予測アビリティリストに対象のアビリティが存在しない && expが0でない場合は予測アビリティリストに新規追加
                    else
                    {
                        // A kind the unit has not learned, whose books add no exp, is left out of
                        // the preview and not counted.
                        if (exp != 0)
                        {

                            foreach (var dic in activeAbilityExpMasters.OrderBy(dic => dic.Value))
                            {
                                if (dic.Value <= exp)
                                {
                                    level = dic.Key;
                                }
                            }


                            ActiveAbilityVO additionalActiveAbility = new ActiveAbilityVO();

                            // Here exp is non-zero, so pair.Value has entries. The new ability
                            // takes its other fields from the first selected entry, and exp and
                            // level are then overwritten.
                            additionalActiveAbility.CopyFrom(pair.Value.FirstOrDefault());
                            additionalActiveAbility.exp = exp;
                            additionalActiveAbility.level = level;

                            _estimateActiveAbilities.Add(additionalActiveAbility);
                        }

                    }
                }

            }

        }

        /// <summary>
        /// Callback for count changes. A null list, or one whose first entry is null, leaves the
        /// stored selections as they were and only refreshes the preview and texts.
        /// </summary>
        private void UpdateUnitInfo(int count, List<ActiveAbilityVO> selectedList)
        {
            if (selectedList != null && selectedList.FirstOrDefault() != null)
            {

                if (this._selectedActiveAbilitiesKinds.Keys.Contains(selectedList.FirstOrDefault().kind))
                {
                    this._selectedActiveAbilitiesKinds[selectedList.FirstOrDefault().kind] = selectedList;
                }
                else
                {
                    this._selectedActiveAbilitiesKinds.Add(selectedList.First().kind, selectedList);
                }

            }

            this.UpdateEstimateAbilities();

            int afterSkillLevelSum = this.GetSkillLevelSum();

            _afterSkillLevelSumText.text = afterSkillLevelSum.ToString();
            // The number of abilities in the preview is shown as the learned count after use.
            _afterSkillNumText.text = _estimateActiveAbilities.Count().ToString();

            return;
        }

        /// <summary>
        /// Adds up the levels of the preview abilities, including any newly added ones.
        /// </summary>
        private int GetSkillLevelSum()
        {
            int result = 0;

            foreach (var item in this._estimateActiveAbilities)
            {
                result = result + item.level;
            }

            return result;
        }


        public void OnClickListItem(ItemVO itemVO, int count, Action<int, List<ActiveAbilityVO>> callback)
        {

            ActiveAbilityMasterVO masterVO = itemVO.GetActiveAbilityMasterVO();

            Texture2D texture = FindAsset<Texture2D>(AssetBundlePaths.skill_icon_path + masterVO.icon_name);

            // When no selection exists for this kind, FirstOrDefault returns a default pair, so
            // selectedList is null.
            List<ActiveAbilityVO> selectedList = _selectedActiveAbilitiesKinds.Where(pair => pair.Key == masterVO.kind).FirstOrDefault().Value;

            var activeAbilityInheritWindow = Instantiate(_bulkAcquireCountWindowPrefab).GetComponent<BulkAcquireCountWindow>();

            // The window gets the current selection for this kind and the list item's callback,
            // which passes its result onward.
            activeAbilityInheritWindow.Initialize(this._unitVO, itemVO, count, selectedList , texture, callback);

            WindowManager.OpenWithModal(activeAbilityInheritWindow);

        }

        /// <summary>
        /// Builds the request from each list item's count, not from the per-kind ability
        /// selections.
        /// </summary>
        public void OnClickConfirmButton()
        {
            this._itemInfo.Clear();
           
            foreach(var item in _skillBookListItemList)
            {
                if (item.count > 0)
                {
                    _itemInfo.Add(item.code, item.count);
                }
            }

            if ( _itemInfo.Count == 0)
            {
                // With nothing selected, only a notice is shown and no confirm window opens.
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "使用する習得書が選択されていません。", () => { }, "閉じる"));
                return;
            }

            var bulkAcquireConfirmWindow = Instantiate(_bulkAcquireConfirmWindowPrefab).GetComponent<BulkAcquireConfirmWindow>();

            // ExecuteBulkAcquire is the action the confirm window runs on approval.
            bulkAcquireConfirmWindow.Initialize(this._unitVO,this._estimateActiveAbilities, this.assetBundleNameToAssetMap, ExecuteBulkAcquire);

            WindowManager.OpenWithModal(bulkAcquireConfirmWindow);

            return;

        }

        public void ExecuteBulkAcquire()
        {
            // After the server call, the inventory is reloaded so the used books are reflected.
            // Only then is the completion notice shown, and closing it reloads unit detail with
            // the unit held here.
            App.proxy.unitProxy.BulkAcquire(_unitVO, _itemInfo, updateUnitVO =>
            {
                App.proxy.inventoryProxy.LoadInventory(() =>
                    {

                      WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "一括習得が完了しました。", () => {
                          UnitDetailSceneController.Load(this._unitVO, null, null, false);

                      }, "閉じる"));

                    }
                );
            });

        }


        protected override void OnQuitCompleteLocal()
        {
            // Leaving the scene clears its list items and selections through Dispose.
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Destroys the list item objects created in SetListItems.
            foreach(Transform child in _skillBookListGO.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            // The stored lists are the same objects passed in through UpdateUnitInfo, so clearing
            // them empties them for any other holder too.
            foreach ( var pair in _selectedActiveAbilitiesKinds)
            {
                if (pair.Value != null)
                {
                    pair.Value.Clear();
                }
            }
            _skillBookListItemList.Clear();
            _selectedActiveAbilitiesKinds.Clear();

        }

    }
}
