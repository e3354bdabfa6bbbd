/*
 * Draws one row of the exchange quest list from a QuestsListItemVO. UpdateContent sets the title
 * and the schedule icons. It shows either an exclamation marker, for a quest whose progress has
 * reached its completion count, or the number still needed. It also rewires the button to pass the
 * quest to the row's callback. UpdateReward then shows or hides each reward value and icon by the
 * same rules as the detail scene. Here the item's name, count and icon are hidden one by one,
 * since the row has no item group object.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Exchange
{
    [RequireComponent(typeof(Button))]
    public class ExchangeQuestsListItem : TableViewCell<QuestsListItemVO>
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private Text _questNameText;

        [SerializeField]
        private GameObject _exclamationGO;

        [SerializeField]
        private GameObject _requireNumGO;

        [SerializeField]
        private Text _requireNumText;

        [SerializeField]
        private ItemIcon itemIcon;

        [SerializeField]
        private GameObject dailyIcon;

        [SerializeField]
        private GameObject weeklyIcon;

        [SerializeField]
        private GameObject repeatIcon;

        [SerializeField]
        private RawImage _rewardPowerIcon;

        [SerializeField]
        private Text _rewardPower;

        [SerializeField]
        private RawImage _rewardMoneyIcon;

        [SerializeField]
        private Text _rewardMoney;

        [SerializeField]
        private RawImage _rewardExpIcon;

        [SerializeField]
        private Text _rewardExp;

        [SerializeField]
        private RawImage _rewardSoulIcon;

        [SerializeField]
        private Text _rewardSoul;

        [SerializeField]
        private ItemIcon _rewardItemIcon;

        [SerializeField]
        private Text _rewardItemName;

        [SerializeField]
        private Text _rewardItemNum;

        /// <summary>
        /// Every branch sets both the shown and hidden state, so nothing from content this cell
        /// displayed earlier is left visible.
        /// </summary>
        public override void UpdateContent(QuestsListItemVO questsListItemVO)
        {
            var questVO = questsListItemVO.questVO;

            this._questNameText.text = questVO.title;

            // Progress at or above the goal shows the exclamation marker, and progress below it
            // shows the gap. For example, completion_count 4 with progress_count 1 shows 3.
            if (questVO.progress_count >= questVO.completion_count)
            {
                this._exclamationGO.SetActive(true);
                this._requireNumGO.SetActive(false);
            }
            else
            {
                this._exclamationGO.SetActive(false);
                this._requireNumGO.SetActive(true);
                this._requireNumText.text = (questVO.completion_count - questVO.progress_count).ToString();
            }

            if (questVO.daily_flg)
            {
                dailyIcon.SetActive(true);
            }
            else
            {
                dailyIcon.SetActive(false);
            }

            if (questVO.wday_type != -1)
            {
                weeklyIcon.SetActive(true);
            }
            else
            {
                weeklyIcon.SetActive(false);
            }

            if (questVO.consecutive_flg)
            {
                repeatIcon.SetActive(true);
            }
            else
            {
                repeatIcon.SetActive(false);
            }

            // Listeners are removed first so that a cell filled again does not keep the earlier
            // quest's handler and fire twice.
            this._button.onClick.RemoveAllListeners();
            this._button.onClick.AddListener(delegate ()
            {
                // A null callback leaves the button doing nothing when tapped.
                if(questsListItemVO.callback != null)
                {
                    questsListItemVO.callback(questVO);
                }
            });

            UpdateReward(questsListItemVO);
        }

        /// <summary>
        /// Only amounts above zero are shown. The soul text depends on whether an item reward
        /// shares the row: with reward_item_count above zero it shows only the number, otherwise
        /// the soul name, "x " and the number.
        /// </summary>
        private void UpdateReward(QuestsListItemVO itemData)
        {
            var questVO = itemData.questVO;

            if (questVO.reward_power > 0)
            {
                _rewardPower.gameObject.SetActive(true);
                _rewardPower.text = questVO.reward_power + " ";
                _rewardPowerIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardPower.gameObject.SetActive(false);
                _rewardPowerIcon.gameObject.SetActive(false);
            }
            if (questVO.reward_money > 0)
            {
                _rewardMoney.gameObject.SetActive(true);
                _rewardMoney.text = questVO.reward_money + " ";
                _rewardMoneyIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardMoney.gameObject.SetActive(false);
                _rewardMoneyIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_exp > 0)
            {
                _rewardExp.gameObject.SetActive(true);
                _rewardExp.text = questVO.reward_exp + " ";
                _rewardExpIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardExp.gameObject.SetActive(false);
                _rewardExpIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_soul_num > 0)
            {
                _rewardSoul.gameObject.SetActive(true);
                if (questVO.reward_item_count > 0)
                {
                    _rewardSoul.text = questVO.reward_soul_num + " ";
                }
                else
                {
                    _rewardSoul.text = App.proxy.inventoryProxy.GetSoulName(questVO.reward_soul_code) + "x " + questVO.reward_soul_num;
                }
                _rewardSoulIcon.gameObject.SetActive(true);
                _rewardSoulIcon.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode(questVO.reward_soul_code);
            }
            else
            {
                _rewardSoul.gameObject.SetActive(false);
                _rewardSoulIcon.gameObject.SetActive(false);
            }

            // The name gets a trailing " x " and the count sits in its own text, so together they
            // read as the name, x, and the count.
            if (questVO.reward_item_count > 0)
            {
                _rewardItemName.gameObject.SetActive(true);
                _rewardItemName.text = questVO.reward_item_name + " x ";
                _rewardItemNum.gameObject.SetActive(true);
                _rewardItemNum.text = questVO.reward_item_count + " ";
                _rewardItemIcon.gameObject.SetActive(true);
                if (questVO.is_reward_equipment)
                {
                    _rewardItemIcon.SetEquipmentIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                }
                else
                {
                    _rewardItemIcon.SetItemIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                }
            }
            else
            {
                _rewardItemName.gameObject.SetActive(false);
                _rewardItemNum.gameObject.SetActive(false);
                _rewardItemIcon.gameObject.SetActive(false);
            }
        }
    }
}
