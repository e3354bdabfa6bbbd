/*
 * Fills a catalogue panel with a unit's ability slot counts and two lists. Active abilities show a
 * name, frame, icon and a long-tap tooltip; passive abilities show only a name. SetData writes the
 * counts, then builds the active list and then the passive list, cloning one prefab per entry into
 * each list's Content child. Items already under Content are left in place, so each call adds to
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.VO;

namespace Jalriren.UI {
    public class ShikihimeCatalogAbilities : MonoBehaviour {
        // ==================================
        // 他オブジェクトからのパラメーター
        // ==================================
        [SerializeField] private GameObject _passiveAbilitiesGO;
        [SerializeField] private GameObject _activeAbilitiesGO;
        [SerializeField] private GameObject _setPassiveAbilitiesListItemPrefab;
        [SerializeField] private GameObject _setActiveAbilitiesListItemPrefab;
        [SerializeField] private Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAsset;
        [SerializeField] private Text _passiveAbilityCountText;
        [SerializeField] private Text _skillCountText;
        [SerializeField] private Text _magicCountText;

        private UnitVO _unitVO;

        public void SetData(UnitVO unitVO, SceneControllerBase controller) {
            _unitVO = unitVO;

            // 個数
            _passiveAbilityCountText.text = _unitVO.passive_space.ToString();
            _skillCountText.text = _unitVO.skill_space.ToString();
            _magicCountText.text = _unitVO.magic_space.ToString();

            // アビリティ
            SetCatalogActiveAbilities(controller);
            SetCatalogPassiveAbilities();
        }

        private void SetCatalogActiveAbilities(SceneControllerBase controller) {
            // A null list leaves this section untouched; an empty list adds nothing.
            if (_unitVO.active_abilities == null) { return; }

            _unitVO.active_abilities.ForEach(activeAbilityVO => {
                Transform setActiveAbilitiesListItem = Instantiate(_setActiveAbilitiesListItemPrefab).transform;
                // Shown as the kind name and the level label joined by one space.
                setActiveAbilitiesListItem.FindDeep("AbilityNameText").GetComponent<Text>().text = activeAbilityVO.kind_name + " " + activeAbilityVO.level_label;
                setActiveAbilitiesListItem.FindDeep("Frame").GetComponent<RawImage>().texture = skillIconAsset.GetFrame(activeAbilityVO);
                // The icon is looked up in the controller's asset map by the ability's image path.
                setActiveAbilitiesListItem.FindDeep("Icon").GetComponent<RawImage>().texture = (Texture2D)controller.assetBundleNameToAssetMap[activeAbilityVO.icon_image_path];
                // The lambda captures this entry's ability, so each item opens a tooltip for its
                // own ability.
                setActiveAbilitiesListItem.GetComponent<LongTap>().onLongTap += () => {
                    Jalriren.SceneController.ToolTipManager.Open( ActiveAbilityToolTip.Build( activeAbilityVO, true ), true );
                };
                // Parented with worldPositionStays false, so the item keeps its prefab layout
                // values inside the list.
                setActiveAbilitiesListItem.SetParent(_activeAbilitiesGO.FindDeep("Content").transform, false);
            });
        }

        private void SetCatalogPassiveAbilities() {
            if(_unitVO.passive_abilities == null) { return; }

            _unitVO.passive_abilities.ForEach(passiveAbilityVO => {
                Transform setPassiveAbilitiesListItem = Instantiate(_setPassiveAbilitiesListItemPrefab).transform;
                setPassiveAbilitiesListItem.FindDeep("AbilityNameText").GetComponent<Text>().text = passiveAbilityVO.name;
                // EquipBack is hidden on every passive item.
                setPassiveAbilitiesListItem.FindDeep("EquipBack").SetActive(false);
                setPassiveAbilitiesListItem.SetParent(_passiveAbilitiesGO.FindDeep("Content").transform, false);
            });
        }
    }
}
