/*
 * Fills one row of the event exchange list from an EventExchangeListItemVO and forwards taps to
 * the row's callback. UpdateContent sets the title, the exchange limit, the reward display, the
 * achieved marker and the required count, then rewires the button. The reward display is a set of
 * independent type checks, each showing or hiding its own icon. The reward name is set by
 * whichever check matches.
 */
using Jalriren;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Quest
{
    [RequireComponent(typeof(Button))]
    public class EventExchangeListItem : TableViewCell<EventExchangeListItemVO>
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Text _requireNum;
        [SerializeField]
        private Text _exchangeName;
        [SerializeField]
        private GameObject _exclamationGO;
        [SerializeField]
        private Image _rewardPowerIcon;
        [SerializeField]
        private Image _rewardMoneyIcon;
        [SerializeField]
        private ItemIcon _rewardItemIcon;
        [SerializeField]
        private RawImage _rewardSoulIcon;
        [SerializeField]
        private Text _rewardName;
        [SerializeField]
        private Text _limitText;
        [SerializeField]
        private Text _limitNoneText;
        [SerializeField]
        private Image _defaultBackGround;

        public override void Dispose()
        {
            // Guarded because the serialized button may be unassigned.
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
        }

        public override void UpdateContent(EventExchangeListItemVO itemData)
        {
            ExchangeItemVO exchangeItemVO = itemData.exchangeItemVO;


            UpdateRequirement(itemData);
            UpdateReward(itemData);
            UpdateStatus(exchangeItemVO);

            // Clearing first means filling the cell again with new data leaves only one handler.
            // The closure reads itemData.callback at tap time and does nothing when it is null.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                if (null != itemData.callback)
                {
                    itemData.callback(exchangeItemVO);
                }
            });
        }

        private void UpdateStatus(ExchangeItemVO exchangeItemVO)
        {
            // The achieved marker is hidden by setting its x-scale to zero rather than
            // deactivating it, so its object stays active.
            if (exchangeItemVO.achieved == true)
            {
                this._exclamationGO.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            }
            else
            {
                this._exclamationGO.GetComponent<RectTransform>().localScale = new Vector3(0,1,1);
            }

            UpdateRequirement(exchangeItemVO);
        }

        /// <summary>
        /// Shows "x" plus require_count, for example "x5", in white when achieved and in the
        /// converted hex color otherwise. The overload that takes itemData sets only the title.
        /// </summary>
        private void UpdateRequirement(ExchangeItemVO exchangeItemVO)
        {
            _requireNum.text = "x" + exchangeItemVO.exchangeItemMasterVO.require_count;
            if (exchangeItemVO.achieved == true)
            {
                _requireNum.color = Color.white;
            }
            else
            {
                _requireNum.color = Utils.ConvertHexToColor(0xff4e4eff);
            }
        }

        private void UpdateRequirement(EventExchangeListItemVO itemData)
        {
            ExchangeItemVO exchangeItemVO = itemData.exchangeItemVO;

            _exchangeName.text = exchangeItemVO.exchangeItemMasterVO.title;
        }

        private void UpdateReward(EventExchangeListItemVO itemData)
        {
            ExchangeItemVO exchangeItemVO = itemData.exchangeItemVO;


            // 交換上限
            if(0 < exchangeItemVO.exchange_limit_num)
            {
                // A positive limit is shown as a number; zero or less shows the "none" text
                // instead.
                _limitText.text = exchangeItemVO.exchange_limit_num.ToString();
                _limitText.gameObject.SetActive(true);
                _limitNoneText.gameObject.SetActive(false);
            }
            else
            {
                _limitText.gameObject.SetActive(false);
                _limitNoneText.gameObject.SetActive(true);
            }

            // 報酬アイテム

            // 報酬神力
            if (exchangeItemVO.reward_type == 9)
            {
                _rewardPowerIcon.gameObject.SetActive(true);
                _rewardName.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count + "神力";
            }
            else
            {
                _rewardPowerIcon.gameObject.SetActive(false);
            }
            // 報酬文
            if (exchangeItemVO.reward_type == 10)
            {
                _rewardMoneyIcon.gameObject.SetActive(true);
                _rewardName.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count + "文";
            }
            else
            {
                _rewardMoneyIcon.gameObject.SetActive(false);
            }
            // 報酬魂
            if (exchangeItemVO.reward_type == 8)
            {
                // Soul rewards look up their name and texture by reward_item_code instead of using
                // the VO's name and icon path.
                _rewardSoulIcon.gameObject.SetActive(true);
                _rewardName.text = App.proxy.inventoryProxy.GetSoulName(exchangeItemVO.exchangeItemMasterVO.reward_item_code) + " x " + exchangeItemVO.exchangeItemMasterVO.reward_item_count;
                _rewardSoulIcon.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode(exchangeItemVO.exchangeItemMasterVO.reward_item_code);
            }
            else
            {
                _rewardSoulIcon.gameObject.SetActive(false);
            }
            // 報酬そのた
            if (exchangeItemVO.reward_type == 7)
            {
                _rewardItemIcon.gameObject.SetActive(true);
                _rewardItemIcon.SetItemIcon(exchangeItemVO.exchange_reward_item_icon_path, exchangeItemVO.exchange_reward_item_rarity);
                _rewardName.text = exchangeItemVO.exchange_reward_item_name + " x " + exchangeItemVO.exchangeItemMasterVO.reward_item_count;
            }
            else if (exchangeItemVO.reward_type <= 6)
            {
                _rewardItemIcon.gameObject.SetActive(true);
                _rewardItemIcon.SetEquipmentIcon(exchangeItemVO.exchange_reward_item_icon_path, exchangeItemVO.exchange_reward_item_rarity);
                _rewardName.text = exchangeItemVO.exchange_reward_item_name + " x " + exchangeItemVO.exchangeItemMasterVO.reward_item_count;
            }
            else
            {
                _rewardItemIcon.gameObject.SetActive(false);
            }
        }
    }
}
