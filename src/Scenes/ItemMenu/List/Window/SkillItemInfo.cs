/*
 * Fills a skill item panel from an ItemVO. SetData first writes the name and icon, then looks up
 * the item's ActiveAbilityMasterVO. If found, it writes the attribute icons, effect, target, MP,
 * recast, weapon condition, skill type and description from it. When no master record exists, an
 * error is logged and the skill fields keep whatever they showed before.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.ItemMenu.List.Window {
    public class SkillItemInfo : MonoBehaviour {

        [SerializeField] private Text itemName;                 // アイテム名
        [SerializeField] private ItemIcon itemIcon;             // アイテムアイコン
        [SerializeField] private AttributeIconsComplex attrIcons; // 属性アイコン

        [SerializeField] private Image skillBg; // 技か術か
        [SerializeField] private Text skillTypeName; // 技か術か
        [SerializeField] private Text effectName; // スキル効果
        [SerializeField] private Text targetName; // 対象
        [SerializeField] private Text mp; // MP
        [SerializeField] private Text recast; // リキャスト
        [SerializeField] private Text weaponCondition; // 使用条件武器種
        [SerializeField] private Text description; // 説明

    	public void SetData(ItemVO itemVO) {
            // The item name and icon are written even when the skill lookup that follows fails.
            SetItemInfo(itemVO);
            SetSkillInfo(itemVO);
        }

        private void SetItemInfo(ItemVO itemVO) {
            itemName.text = itemVO.name;
            itemIcon.SetItemIcon(itemVO);
        }

        private void SetSkillInfo(ItemVO itemVO) {
            ActiveAbilityMasterVO masterVO = itemVO.GetActiveAbilityMasterVO();
            if (masterVO != null) {
                SetSkillInfoFromMasterVO(masterVO);
            } else {
                Debug.logger.LogError("Error", "[SkillItemDetailWindow.SetAttr] not found ActiveAbilityMasterVO, active_ability_code:"
                               + itemVO.active_ability_code);
            }
        }

        private void SetSkillInfoFromMasterVO(ActiveAbilityMasterVO masterVO) {
            // The three bonus attribute sets go to the complex icon in a single call.
            attrIcons.SetAttr(masterVO.bonus1_attrs, masterVO.bonus2_attrs, masterVO.bonus3_attrs);
            // Effect and weapon labels come from ActiveAbilityDef lookup methods, while the target
            // label uses target_kind as an index or key into kind_target.
            effectName.text = ActiveAbilityDef.ability_kind_label(masterVO.ability_kind);
            targetName.text = ActiveAbilityDef.kind_target[masterVO.target_kind];
            mp.text = masterVO.mp.ToString();
            // Recast is shown as the number of seconds followed by the seconds suffix, e.g. 30
            // with the suffix appended.
            recast.text = masterVO.recast_sec + "秒";
            weaponCondition.text = ActiveAbilityDef.GetEquipmentType(masterVO.equipment_type);
            // The skill type is set after the other fields and recolors both its label and its
            // background image.
            SetSkillType(masterVO.magic_flg);
            description.text = masterVO.description;
        }

        private void SetSkillType(bool magic_flg) {
            
            // magic_flg selects one of two fixed label texts and color pairs; each branch sets
            // both the text color and skillBg, so switching between items never leaves a mixed
            // state.
            if (magic_flg) {
            	skillTypeName.text = "術";
                skillTypeName.color = new Color32(218, 175, 233, 255);
                skillBg.color = new Color32(151, 59, 182, 255);
            } else {
                skillTypeName.text = "技";
                skillTypeName.color = new Color32(255, 139, 139, 255);
                skillBg.color = new Color32(199, 58, 46, 255);
            }

        }

    }

}
