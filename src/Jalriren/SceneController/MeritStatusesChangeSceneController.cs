/*
 * Drives the screen where a unit spends merit experience on one of 23 statuses. Awake maps each
 * status key to its list item under the base, offense and defense panels, wires clicks, tabs and
 * the carousel indicator, and registers a pre-enter refresh. Initialize must supply the unit and
 * bonus data before the scene enters, because that refresh reads both. Clicking a list item
 * records its key, moves one shared cursor onto it and enables the gain button only if that item
 * can still be raised. The button opens a confirmation window whose callback sends the gain
 * request, redraws everything from the returned unit and clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.UI;
using Scenes.UnitMenu.MeritStatusesList;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.SceneController
{
    public class MeritStatusesChangeSceneController : SceneControllerBase  
    {
        public override string sceneName
        {
            get { return "MeritStatusesChange"; }
        }

        public override string explainText
        {
            get { return string.Empty; }
        }
        
        /// <summary>
        /// Key of the selected status, one of the dictionary keys built in Awake, and the attribute
        /// passed to the gain request; empty when nothing is selected.
        /// </summary>
        private string _selectedMeritStatusAttr;
        private GameObject _selectedMeritStatusGO;
        /// <summary>
        /// One cursor instance, created on the first click and re-parented onto each later
        /// selection; destroyed when the selection is cleared.
        /// </summary>
        private GameObject _selectedCursorGO;
        [SerializeField] private GameObject _selectedCursorPrefab;

        /// <summary>
        /// Maps each status key to its list item; the same key is what GainMerit sends when that
        /// item is selected.
        /// </summary>
        private Dictionary<string, GameObject> _meritStatusesListItemGODic = new Dictionary<string, GameObject>();
        
        /// <summary>
        /// Set by Initialize and replaced by the updated unit returned to GainMerit's callback.
        /// </summary>
        private VO.UnitVO _unitVO;
        private VO.MeritBonusVO _meritBonusVO;

        [SerializeField] private CarouselRect _carouselRect;
        [SerializeField] private UIIndicator _uiIndicator;
        [SerializeField] private GameObject _selectedStatusTabGO;
        [SerializeField] private GameObject _gainMeritStatusWindowPrefab;
        [SerializeField] private GameObject _meritExpGO;
        [SerializeField] private GameObject _unitInfoGO;
        [SerializeField] private GameObject _baseGO;
        [SerializeField] private GameObject _offenseGO;
        [SerializeField] private GameObject _defenseGO;
        
        private ColorOutlinedTextButton _gainMeritButton;

        #region SceneControllerBase Function

        protected override void Awake()
        {
            base.Awake();

            // Long-tapping the face icon opens the unit detail scene; see OnLongTapUnitIcon.
            var face = GameObjectExtensions.FindDeep(_unitInfoGO, "UnitFaceIconSimple", false);
            face.GetComponent<LongTap>().onLongTap += () => { OnLongTapUnitIcon(); };
            
            for (var i = 0; i < _selectedStatusTabGO.transform.childCount; i++ ) 
            {
                // Copy the loop index so each tab's closure captures its own value instead of the
                // shared loop variable.
                var tmpIndex = i;
                // Tab i scrolls the carousel to page i, so tab order must match carousel page
                // order.
                _selectedStatusTabGO.transform.GetChild( tmpIndex ).GetComponent<SpriteChangeTab>().onSelectedFunction = () => { MoveToOptionalIndex( tmpIndex ); };
            }
			
			// Each key must match a child object name under its panel, or the lookup finds no item
			// for it.
			_meritStatusesListItemGODic["hp"] = GameObjectExtensions.FindDeep(_baseGO, "hp", false);
			_meritStatusesListItemGODic["mp"] = GameObjectExtensions.FindDeep(_baseGO, "mp", false);
			_meritStatusesListItemGODic["strength"] = GameObjectExtensions.FindDeep(_baseGO, "strength", false);
			_meritStatusesListItemGODic["intellect"] = GameObjectExtensions.FindDeep(_baseGO, "intellect", false);
			_meritStatusesListItemGODic["agility"] = GameObjectExtensions.FindDeep(_baseGO, "agility", false);
			_meritStatusesListItemGODic["dexterity"] = GameObjectExtensions.FindDeep(_baseGO, "dexterity", false);
			_meritStatusesListItemGODic["mind"] = GameObjectExtensions.FindDeep(_baseGO, "mind", false);
			
			_meritStatusesListItemGODic["offense_attr1"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr1", false);
			_meritStatusesListItemGODic["offense_attr2"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr2", false);
			_meritStatusesListItemGODic["offense_attr3"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr3", false);
			_meritStatusesListItemGODic["offense_attr10"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr10", false);
			_meritStatusesListItemGODic["offense_attr11"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr11", false);
			_meritStatusesListItemGODic["offense_attr12"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr12", false);
			_meritStatusesListItemGODic["offense_attr20"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr20", false);
			_meritStatusesListItemGODic["offense_attr21"] = GameObjectExtensions.FindDeep(_offenseGO, "offense_attr21", false);
			
			_meritStatusesListItemGODic["defense_attr1"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr1", false);
			_meritStatusesListItemGODic["defense_attr2"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr2", false);
			_meritStatusesListItemGODic["defense_attr3"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr3", false);
			_meritStatusesListItemGODic["defense_attr10"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr10", false);
			_meritStatusesListItemGODic["defense_attr11"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr11", false);
			_meritStatusesListItemGODic["defense_attr12"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr12", false);
			_meritStatusesListItemGODic["defense_attr20"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr20", false);
			_meritStatusesListItemGODic["defense_attr21"] = GameObjectExtensions.FindDeep(_defenseGO, "defense_attr21", false);

			foreach (var dic in _meritStatusesListItemGODic)
			{
				Debug.Log("KeyName:" + dic.Key);
				// Copy the pair so each click closure keeps its own key and object.
				var tmpDic = dic;
				dic.Value.GetComponent<MeritStatusesListItem>().onClick = () => { OnClickMeritStatusesListItem(tmpDic.Key, tmpDic.Value); };
			}
            
            _gainMeritButton = transform.FindDeep("GainMeritButton", false).GetComponent<ColorOutlinedTextButton>();
            
            // Each time the scene is about to show, the button is disabled, the carousel jumps to
            // the first page and every panel is redrawn from _unitVO and _meritBonusVO, so
            // Initialize must already have run.
            onBeforeEnter += () =>
            {
                _gainMeritButton.interactable = false;
                _carouselRect.SetForceIndexPosition(0);
                
                SetUnitInfo();
                SetMeritStatusesInfo();
                SetMeritExp();
            };

            // Swiping the carousel updates the highlighted tab, the reverse of the tab-to-carousel
            // link set above.
            _uiIndicator.onChangeCurrentPage = ( int page ) =>
            {
                _selectedStatusTabGO.GetComponent<TabGroup>().SetOptionalTabSelected( page );
            };
            
            // Player units return to the merit type selection scene, which gets the face icon
            // bundle queued and is initialized with the same unit; other units return to their
            // detail scene.
            onReturnButtonClickDefault = () =>
            {
                if (_unitVO.player_unit_flg)
                {
                    SceneLoader.Instance.LoadSceneAsync("MeritTypeSelect", ( SceneControllerBase controller ) =>
                    {
	                    var c = controller as MeritTypeSelectSceneController;
	                    c.BuildLoadAsseBundleNameList(_unitVO);
					}, ( SceneControllerBase controller ) =>
                    {
	                    var c = controller as MeritTypeSelectSceneController;
	                    c.Initialize(_unitVO);
					}, true);
                }
                else
                {
                    UnitDetailSceneController.Load(_unitVO, null, null, false);
                }
            };
        }

        /// <summary>
        /// Clearing the selection on quit also destroys the cursor instance.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Resets the key, item, cursor and button together so the gain button cannot act on a
        /// stale selection.
        /// </summary>
        private void ClearSelectedCursor()
        {
            _selectedMeritStatusAttr = string.Empty;
            _selectedMeritStatusGO = null;
            Destroy(_selectedCursorGO);
            _selectedCursorGO = null;
            _gainMeritButton.interactable = false;
        }
            
        public override void Dispose()
        {
            ClearSelectedCursor();
            base.Dispose();
        }

        #endregion

        #region Original Function

        /// <summary>
        /// Must be called before the scene enters; the pre-enter handler and the gain request read
        /// both values.
        /// </summary>
        public void Initialize(VO.UnitVO unitVO, VO.MeritBonusVO meritBonusVO)
        {
            _unitVO = unitVO;
            _meritBonusVO = meritBonusVO;
        }


        /// <summary>
        /// Queues the face icon bundle so SetUnitInfo can fetch its texture from
        /// assetBundleNameToAssetMap.
        /// </summary>
        public void BuildLoadAsseBundleNameList(VO.UnitVO unitVO)
        {
            loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
        }

        #endregion
        
        
        private void SetUnitInfo()
        {
            // Reads the texture loaded for the path queued in BuildLoadAsseBundleNameList.
            _unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, (Texture2D) assetBundleNameToAssetMap[ _unitVO.face_icon_image_path ]);
            var label = GameObjectExtensions.FindDeep(GameObjectExtensions.FindDeep(_unitInfoGO, "Label", false), "Text", false).GetComponent<UnityEngine.UI.Text>();
            // The label text depends on whether the unit is the player's own.
            if ( _unitVO.player_unit_flg ) {
                label.text = "主人公";
            } else {
                label.text = "式姫";
            }
        }
        
        /// <summary>
        /// Types 0, 1 and 2 pick the base, offense and defense styling in
        /// MeritStatusesListItem.SetData; of all rows, only the five base stats after HP and MP are
        /// hidden for player units.
        /// </summary>
        private void SetMeritStatusesInfo()
        {
            SetMeritStatusInfo(_meritStatusesListItemGODic["hp"], "HP", 0, _unitVO.merit_hp, _unitVO.merit_hp_cap, _meritBonusVO.merit_hp_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["mp"], "MP", 0, _unitVO.merit_mp, _unitVO.merit_mp_cap, _meritBonusVO.merit_mp_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["strength"], "筋力", 0, _unitVO.merit_strength, _unitVO.merit_strength_cap, _meritBonusVO.merit_strength_cost, true);
            SetMeritStatusInfo(_meritStatusesListItemGODic["intellect"], "知力", 0, _unitVO.merit_intellect, _unitVO.merit_intellect_cap, _meritBonusVO.merit_intellect_cost, true);
            SetMeritStatusInfo(_meritStatusesListItemGODic["agility"], "素早さ", 0, _unitVO.merit_agility, _unitVO.merit_agility_cap, _meritBonusVO.merit_agility_cost, true);
            SetMeritStatusInfo(_meritStatusesListItemGODic["dexterity"], "器用さ", 0, _unitVO.merit_dexterity, _unitVO.merit_dexterity_cap, _meritBonusVO.merit_dexterity_cost, true);
            SetMeritStatusInfo(_meritStatusesListItemGODic["mind"], "精神", 0, _unitVO.merit_mind, _unitVO.merit_mind_cap, _meritBonusVO.merit_mind_cost, true);
            

            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr1"], "打撃", 1, _unitVO.merit_offense_attr1, _unitVO.merit_offense_attr1_cap, _meritBonusVO.merit_offense_attr1_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr2"], "斬撃", 1, _unitVO.merit_offense_attr2, _unitVO.merit_offense_attr2_cap, _meritBonusVO.merit_offense_attr2_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr3"], "刺突", 1, _unitVO.merit_offense_attr3, _unitVO.merit_offense_attr3_cap, _meritBonusVO.merit_offense_attr3_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr10"], "火", 1, _unitVO.merit_offense_attr10, _unitVO.merit_offense_attr10_cap, _meritBonusVO.merit_offense_attr10_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr11"], "水", 1, _unitVO.merit_offense_attr11, _unitVO.merit_offense_attr11_cap, _meritBonusVO.merit_offense_attr11_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr12"], "風", 1, _unitVO.merit_offense_attr12, _unitVO.merit_offense_attr12_cap, _meritBonusVO.merit_offense_attr12_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr20"], "聖", 1, _unitVO.merit_offense_attr20, _unitVO.merit_offense_attr20_cap, _meritBonusVO.merit_offense_attr20_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["offense_attr21"], "呪", 1, _unitVO.merit_offense_attr21, _unitVO.merit_offense_attr21_cap, _meritBonusVO.merit_offense_attr21_cost, false);
            
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr1"], "打撃", 2, _unitVO.merit_defense_attr1, _unitVO.merit_defense_attr1_cap, _meritBonusVO.merit_defense_attr1_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr2"], "斬撃", 2, _unitVO.merit_defense_attr2, _unitVO.merit_defense_attr2_cap, _meritBonusVO.merit_defense_attr2_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr3"], "刺突", 2, _unitVO.merit_defense_attr3, _unitVO.merit_defense_attr3_cap, _meritBonusVO.merit_defense_attr3_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr10"], "火", 2, _unitVO.merit_defense_attr10, _unitVO.merit_defense_attr10_cap, _meritBonusVO.merit_defense_attr10_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr11"], "水", 2, _unitVO.merit_defense_attr11, _unitVO.merit_defense_attr11_cap, _meritBonusVO.merit_defense_attr11_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr12"], "風", 2, _unitVO.merit_defense_attr12, _unitVO.merit_defense_attr12_cap, _meritBonusVO.merit_defense_attr12_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr20"], "聖", 2, _unitVO.merit_defense_attr20, _unitVO.merit_defense_attr20_cap, _meritBonusVO.merit_defense_attr20_cost, false);
            SetMeritStatusInfo(_meritStatusesListItemGODic["defense_attr21"], "呪", 2, _unitVO.merit_defense_attr21, _unitVO.merit_defense_attr21_cap, _meritBonusVO.merit_defense_attr21_cost, false);
        }

        /// <summary>
        /// Each item is explicitly shown or hidden, so its visibility follows the current unit even
        /// after an earlier call hid it.
        /// </summary>
        private void SetMeritStatusInfo(GameObject go, string title, int statusTypeTitle, int merit, int meritCap, int requirePoint, bool disableIfPlayer = false)
        {
            go.GetComponent<MeritStatusesListItem>().SetData(title, statusTypeTitle, merit, meritCap, requirePoint, _unitVO);
            
            if (disableIfPlayer && _unitVO.player_unit_flg)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }
        

        /// <summary>
        /// Writes the current and maximum merit experience as two texts, the maximum prefixed with
        /// a slash.
        /// </summary>
        private void SetMeritExp()
        {
            GameObjectExtensions.FindDeep(_meritExpGO, "MeritExpValue", false).GetComponent<UnityEngine.UI.Text>().text = Utils.ConvertIntegerToCommaString(_unitVO.merit_exp);
            GameObjectExtensions.FindDeep(_meritExpGO, "MeritExpMax", false).GetComponent<UnityEngine.UI.Text>().text = "/" + Utils.ConvertIntegerToCommaString(_unitVO.merit_exp_max);
        }
        
        public void OnClickGainMeritButton()
        {
            // Both guards stop the window from opening with no selection, for example right after
            // ClearSelectedCursor.
            if (_selectedMeritStatusAttr == string.Empty) return;
            if (_selectedMeritStatusGO == null) return;
            
            var window = Instantiate(_gainMeritStatusWindowPrefab).GetComponent<GainMeritStatusWindow>();
            // The window receives the selected item and the unit's current merit exp; confirming
            // it calls GainMerit.
            window.Initialize(_selectedMeritStatusGO, _unitVO.merit_exp, () => { GainMerit(); });
            WindowManager.OpenWithModal(window, true);
        }
        
        private void GainMerit()
        {
            // On success the returned unit replaces _unitVO and the whole screen is redrawn before
            // the selection is cleared, so every item recomputes AbleToGain from the new exp and
            // levels; no failure callback is passed here.
            App.proxy.unitProxy.GainMeritBonus(_unitVO, _selectedMeritStatusAttr, _meritBonusVO, (VO.UnitVO updatedUnitVO) =>
            {
                _unitVO = updatedUnitVO;
                SetUnitInfo();
                SetMeritStatusesInfo();
                SetMeritExp();
                ClearSelectedCursor();
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "心技体ポイントを割り振りました", null, "閉じる"), true);
            }, null);
        }
        

        private void OnClickMeritStatusesListItem(string selectedMeritStatusAttr, GameObject clickedListItemGO)
        {
            // A later click only moves the existing cursor, so at most one cursor exists at a
            // time.
            _selectedMeritStatusAttr = selectedMeritStatusAttr;
            var parent = clickedListItemGO.transform;
            if (_selectedCursorGO == null) _selectedCursorGO = Instantiate(_selectedCursorPrefab);
            _selectedCursorGO.SetActive(true);
            // Passing false keeps the cursor's local layout relative to the new item rather than
            // its world position.
            _selectedCursorGO.transform.SetParent(parent, false);
            _selectedMeritStatusGO = clickedListItemGO;

            // The button follows the clicked item's AbleToGain, for example an item at 5/5 or
            // costing more than the unit's merit exp leaves it disabled.
            if (parent.gameObject.GetComponent<MeritStatusesListItem>().AbleToGain())
            {
                _gainMeritButton.interactable = true;
            }
            else
            {
                _gainMeritButton.interactable = false;
            }
        }

        public void MoveToOptionalIndex( int index ) 
        {
            // Tab callbacks call this; with no carousel assigned they do nothing.
            if ( _carouselRect == null ) return;
            _carouselRect.MoveToOptionalIndex( index );
        }
        
        /// <summary>
        /// Selects a tab the same way the indicator's page callback in Awake does.
        /// </summary>
        public void SetTabSelected( int index ) 
        {
            _selectedStatusTabGO.GetComponent<TabGroup>().SetOptionalTabSelected( index );
        }

		private void OnLongTapUnitIcon() {
			if ( _unitVO == null ) return;
			// Opens the detail scene with all units; its return callback reloads this scene with
			// the face icon bundle queued, and the second load callback does nothing.
			UnitDetailSceneController.Load( _unitVO, App.core.unitVOs, () => {
				SceneLoader.Instance.LoadSceneAsync( sceneName, ( SceneControllerBase controller ) => {
                	var c = controller as MeritStatusesChangeSceneController;
                	c.BuildLoadAsseBundleNameList(_unitVO);
				}, ( SceneControllerBase controller ) => {
				}, true);
			}, true);
		}
    }
}
