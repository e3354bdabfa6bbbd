/*
 * One row in a target list. Init fills the face icon, HP and MP gauges and the name from a target
 * entry, and a click decides whether that entry's skill can be cast. A click with no ability, with
 * recast time left, or on a unit outside the active units only closes the extra selector and
 * clears the mask icons, with a message in the last two cases. Otherwise the click sends the skill
 * command, casts the action and marks the target. Pressing shrinks the button to 90% and releasing
 * restores it.
 */
using Jalriren.Battle.Unit;
using Jalriren.UI.Com;
using Scenes.ExpeditionMenu.Battle;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class TargetSelectButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public Image icon;
        public Image hp;
        public Image mp;
        public Text charaName;

        private PanelManager _panelManager;
        private Jalriren.VO.UnitVO _invokeUnitVO;

        public BattleTargetLow targetLow { get; private set; }

        /// <summary>
        /// Throws when the entry has no ally unit, because every later step reads it. Each gauge is
        /// current over max; e.g. 300 of 1200 HP fills a quarter.
        /// </summary>
        public void Init(PanelManager a_panelManager, FaceIconAsset a_faceIcons, BattleTargetLow a_targetLow, Jalriren.VO.UnitVO a_invokeUnitVO)
        {
            if (a_targetLow.allyUnitVO == null)
            {
                throw new System.Exception("[TargetSelectButton.Init] a_targetLow.allyUnitVO == null");
            }
            this._panelManager = a_panelManager;
            this.targetLow = a_targetLow;
            this._invokeUnitVO = a_invokeUnitVO;

            this.icon.sprite = a_faceIcons.GetShikihimeSprite(a_targetLow.allyUnitVO.face_icon_image_path);
            this.hp.fillAmount = (float)a_targetLow.allyUnitVO.real_hp / (float)a_targetLow.allyUnitVO.max_hp;
            this.mp.fillAmount = (float)a_targetLow.allyUnitVO.real_mp / (float)a_targetLow.allyUnitVO.max_mp;
            this.charaName.text = a_targetLow.targetName;
        }

        /// <summary>
        /// Clears only the name and icon; the gauges and stored references stay until the next
        /// Init.
        /// </summary>
        public void Dispose()
        {
            this.charaName.text = string.Empty;
            this.icon.sprite = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // No ability on the entry: close and clear without any message.
            if (targetLow.activeAbilityVO == null)
            {
                _panelManager.targetSelector.additionalSelector.Hide();
                _panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons());
                return;
            }

            // left_msec above zero means recast time remains.
            if(targetLow.activeAbilityVO.left_msec > 0)
            {
                var smokeText = _panelManager.GetUIMnaager().GetComponent<SmokeText>();
                smokeText.Show("リキャスト中のため使用できません。", null, true);
                _panelManager.targetSelector.additionalSelector.Hide();
                _panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons());
                return;
            }

            // Battle indexes of the units currently active; a target outside this set gets the
            // retreating message instead.
            var currentActiveUnit = Jalriren.Core.App.core.currentBattleVO.p_active_unitVOs.Select((unitVO) => {
                return unitVO.battle_index;
            });

            // Order: send the command, cast, close the selector and clear the masks, then mark the
            // target.
            if(currentActiveUnit.Contains(targetLow.allyUnitVO.battle_index))
            {
                targetLow.SendSkillCommand(_invokeUnitVO);
                _panelManager.CastAction(targetLow);
                _panelManager.targetSelector.additionalSelector.Hide();
                _panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons());

                _panelManager.SetTargetMark(targetLow);
            }
            else
            {
                var smokeText = _panelManager.GetUIMnaager().GetComponent<SmokeText>();
                smokeText.Show("退避中のためスキルを使用できません。", null, true);
                _panelManager.targetSelector.additionalSelector.Hide();
                _panelManager.actionPanelList.ForEach(panel => panel.RemoveMaskIcons());
            }
        }

        /// <summary>
        /// Press feedback only; OnPointerUp restores the full scale.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            this.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
