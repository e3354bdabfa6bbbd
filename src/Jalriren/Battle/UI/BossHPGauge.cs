/*
 * Drives the boss health bar: Init binds the boss data and battle unit and looks up the child
 * widgets by name, then UpdateBossHPGauge redraws the fill, the number and the row of buff and
 * debuff icons. MaskSetting grays the gauge or restores its colors from the current target kind.
 * Only Init fills the widget fields, so it must run before any update or masking call.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Battle;
using Jalriren.Battle.Unit;
using Jalriren.VO;
using System.Collections.Generic;

namespace Jalriren.Battle.UI
{
    public class BossHPGauge : MonoBehaviour
    {

        //bufflist
        [SerializeField]
        private Scenes.ExpeditionMenu.Battle.BuffIconAsset buffIconAsset;
        private List<BuffListItem> buffListItemList = new List<BuffListItem>();
        private List<BuffListItem> debuffListItemList = new List<BuffListItem>();

        //----------------------------------
        //            Field
        //----------------------------------

        private EnemyUnitVO bossUnit;
        /// <summary>
        /// Source of the buff and debuff icon lists; UpdateBuff skips its whole refresh while this
        /// is null.
        /// </summary>
        private EnemyBattleUnit bossBattleUnit;

        private GameObject gauge;
        private Image hp;
        private Image gaugeFrame;
        private Text num;
        private Text unitName;

        private GameObject content;                 //buff list 用
        /// <summary>
        /// Inactive template under Content. UpdateBuff clones it for each icon, and because it
        /// stays inactive it survives the clearing pass, which destroys only active children.
        /// </summary>
        private RawImage icon;

        void Start()
        {

        }

        void Update()
        {

        }

        public void Init(EnemyUnitVO vo, EnemyBattleUnit unit)
        {
            this.bossUnit = vo;
            this.bossBattleUnit = unit;

            SetShow();


            // Each lookup expects this exact child hierarchy. FindChild returns null for a missing
            // or renamed child, and the chained call then throws.
            gauge = this.gameObject.transform.FindChild("Gauges").gameObject;
            hp = gauge.transform.FindChild("HpGauge").GetComponent<Image>();
            gaugeFrame = gauge.transform.FindChild("Frame").GetComponent<Image>();
            num = gauge.transform.FindChild("Num").GetComponent<Text>();
            unitName = this.gameObject.transform.FindChild("Name").GetComponent<Text>();

            this.content = this.gameObject.transform.FindChild("Content").gameObject;
            this.icon = content.transform.FindChild("Icon").GetComponent<RawImage>();

            // The name is written only here, so a boss swapped in through SetBoss keeps the
            // previous name text.
            unitName.text = bossUnit.name;
        }

        public void SetBoss(EnemyUnitVO vo, EnemyBattleUnit unit)
        {
            this.bossUnit = vo;
            this.bossBattleUnit = unit;
        }

        public void SetShow()
        {
            this.gameObject.SetActive(true);
        }

        public void SetHide()
        {
            this.gameObject.SetActive(false);
        }

        public bool IsShow()
        {
            return this.gameObject.activeSelf;
        }

        /// <summary>
        /// Ally and own-side target kinds gray the gauge out. RECAST leaves the current colors as
        /// they are. ENEMY_ONE or any other kind restores the normal colors.
        /// </summary>
        public void MaskSetting(BattleTarget battleTarget)
        {
            switch (battleTarget.GetTargetKind())
            {
                case Skill.TargetKind.ALLY_ONE:
                case Skill.TargetKind.ALLY_PARTY:
                case Skill.TargetKind.ALLY_SELF:
                case Skill.TargetKind.OWN_ONE:
                case Skill.TargetKind.OWN_ALL:
                    StartMask_Boss();
                    break;
                case Skill.TargetKind.RECAST:
                    break;
                case Skill.TargetKind.ENEMY_ONE:
                    StopMask_Boss();
                    break;
                default:
                    StopMask_Boss();
                    break;
            }
        }

        public void UpdateBossHPGauge()
        {
            //fillAmount 到和数字始终保持同步
            if (bossUnit != null)
            {
                // The float casts keep the ratio fractional: 750 of 1000 hp fills 0.75 of the bar,
                // where integer division would give 0 for anything below full.
                hp.fillAmount = (float)bossUnit.battle_real_hp / (float)bossUnit.max_hp;
                num.text = string.Empty + bossUnit.battle_real_hp;
            }
            UpdateBuff();
        }

        private void StartMask_Boss()
        {
            //disable player gauge's color
            hp.color = Color.gray;
            gaugeFrame.color = Color.gray;
            unitName.color = Color.gray;
        }

        public void StopMask_Boss()
        {
            //restore gauge's color
            hp.color = Color.white;
            gaugeFrame.color = Color.white;
            // Restores the name to a pink tint: 249/255, 150/255 and 255/255 come to about 0.98,
            // 0.59 and 1.0.
            unitName.color = new Color(249.0f / 255.0f, 150.0f / 255.0f, 255.0f / 255.0f);
        }

        // bufflist buff/debuff 顯示
        private void UpdateBuff()
        {
            if (bossBattleUnit != null)
            {
                // Unity defers Destroy to the end of the frame, so removing children while
                // iterating the transform does not disturb the loop.
                foreach (Transform trans in content.transform)
                {
                    if (trans.gameObject.activeSelf)
                    {
                        Destroy(trans.gameObject);
                    }
                }
                // Buffs are added first and debuffs after them, which sets the sibling order of
                // the icons in the container.
                if (bossBattleUnit._buffFrame != null)
                {
                    var buffIconList = bossBattleUnit._buffFrame.buffIconList;
                    foreach (var buffListInfo in buffIconList)
                    {
                        var src = Instantiate(icon);
                        string msg = string.Empty;
                        Texture2D texture2d = buffIconAsset.GetIcon(buffListInfo.buff, out msg);
                        src.gameObject.SetActive(true);
                        // Passing false keeps the template's local position, rotation and scale
                        // under the new parent.
                        src.transform.SetParent(content.transform, false);
                        src.texture = texture2d;
                    }
                }
                if (bossBattleUnit._buffFrame != null)
                {
                    var debuffIconList = bossBattleUnit._buffFrame.debuffIconList;
                    foreach (var buffListInfo in debuffIconList)
                    {
                        var src = Instantiate(icon);
                        string msg = string.Empty;
                        Texture2D texture2d = buffIconAsset.GetIcon(buffListInfo.buff, out msg);
                        src.gameObject.SetActive(true);
                        src.transform.SetParent(content.transform, false);
                        src.texture = texture2d;
                    }
                }
            }
        }

    }
}
