/*
 * Fills a skill icon widget from an active ability and can recolour all of its parts at once.
 * Awake looks up the child objects once, and any of them may be missing; both public methods skip
 * the missing ones. SetData sets the icon texture and level text, and fills the frame, rarity and
 * target-kind images only when a SkillIconAsset is given. SetMaterial applies one material to
 * every image and gives the level text a matching colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.UI {
public class SkillIcon : MonoBehaviour {
        private GameObject _iconGO;
        private GameObject _frameGO;
        private GameObject _levelValueGO;
        private GameObject _rarityIconGO;
        private GameObject _targetKindGO;

        void Awake()
        {
            // These lookups run in Awake, so SetData or SetMaterial called on an object that has
            // not woken yet sees only nulls and changes nothing.
            _iconGO = this.transform.FindDeep("Icon", true);
            _frameGO = this.transform.FindDeep("Frame", true);
            _levelValueGO = this.transform.FindDeep("LevelValue", true);
            _rarityIconGO = this.transform.FindDeep("RarityIcon", true);
            _targetKindGO = this.transform.FindDeep("TargetKindIcon", true);
        }

        public void SetData(ActiveAbilityVO abilityVO, Texture2D skillIcon, Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAssets = null)
        {
            if(_iconGO != null)
            {
                _iconGO.GetComponent<RawImage>().texture = skillIcon;
            }
            // Without skillIconAssets, the frame, rarity and target-kind images keep whatever
            // textures they already had.
            if(_frameGO != null && skillIconAssets != null)
            {
                _frameGO.GetComponent<RawImage>().texture = skillIconAssets.GetFrame(abilityVO);
            }
            if(_levelValueGO != null)
            {
                // Shows the bare number, for example level 7 shows "7".
                _levelValueGO.GetComponent<Text>().text = abilityVO.level.ToString();
            }
            if (_rarityIconGO != null && skillIconAssets != null)
            {
                _rarityIconGO.GetComponent<RawImage>().texture = skillIconAssets.GetRarityIcon(abilityVO);
            }
            if(_targetKindGO != null && skillIconAssets != null)
            {
                _targetKindGO.GetComponent<RawImage>().texture = skillIconAssets.GetTargetKind(abilityVO);
            }
        }

        public void SetMaterial(Material material)
        {
            if(_iconGO != null)
            {
                _iconGO.GetComponent<RawImage>().material = material;
            }
            if(_frameGO != null)
            {
                _frameGO.GetComponent<RawImage>().material = material;
            }
            if(_levelValueGO != null)
            {
                // The Text only copies the material's colour. Passing null clears the images'
                // materials and resets the text to white.
                if(material != null)
                {
                    _levelValueGO.GetComponent<Text>().color = material.color;
                }
                else
                {
                    _levelValueGO.GetComponent<Text>().color = Color.white;
                }
            }
            if (_rarityIconGO != null)
            {
                _rarityIconGO.GetComponent<RawImage>().material = material;
            }
            if (_targetKindGO != null)
            {
                _targetKindGO.GetComponent<RawImage>().material = material;
            }
        }
    } // SkillIcon
} // UI
