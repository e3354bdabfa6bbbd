/*
 * Shows a yes/no confirmation for an event item exchange: what the player gives up and what they
 * receive, scaled by the number of trades. Initialize stores the exchange data, the trade count
 * and the Yes callback, then SetData fills the required-item block and picks a reward layout from
 * the reward type. The button listeners are attached in Awake. They ignore clicks unless the
 * window is fully open, run the stored callback, and then close the window. Dispose clears the Yes
 * callback and destroys the GameObject, so each instance is shown only once.
 */
namespace Jalriren.SceneController
{
    using Jalriren.UI;
    using Jalriren.VO;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// イベント交換用のはい・いいえウインドウ
    /// </summary>
    public class EventExchangeYesNoWindow : WindowBase
    {
        #region Fields and Properties

        /// <summary>
        /// 必要アイテム
        /// </summary>
        [SerializeField]
        private GameObject _requireItemGO;

        /// <summary>
        /// 交換アイテム
        /// </summary>
        [SerializeField]
        private GameObject _rewardItemGO;

        /// <summary>
        /// 魔石のアイコン
        /// </summary>
        [SerializeField]
        private Texture _moneyIcon;

        /// <summary>
        /// パワーのアイコン
        /// </summary>
        [SerializeField]
        private Texture _powerIcon;

        /// <summary>
        /// YESボタン
        /// </summary>
        private Button _yesButton;

        /// <summary>
        /// NOボタン
        /// </summary>
        private Button _noButton;

        /// <summary>
        /// 交換アイテムVO
        /// </summary>
        private ExchangeItemVO _exchangeItemVO;

        /// <summary>
        /// 交換回数
        /// </summary>
        private int _tradeCount;

        /// <summary>
        /// アニメーションするか
        /// </summary>
        private bool _animation = true;

        /// <summary>
        /// Yesボタン押下時のコールバック
        /// </summary>
        protected Action onYesClick = () => { };

        /// <summary>
        /// Noボタン押下時のコールバック
        /// </summary>
        protected Action onNoClick = () => { };

        /// <summary>
        /// ウィンドウタイプ
        /// </summary>
        public override WindowType windowType
        {
            get { return WindowType.YesNo; }
        }

        /// <summary>
        /// YESボタン
        /// </summary>
        protected Button yesButton
        {
            get
            {
                if (_yesButton == null)
                {
                    // The button is found by child name on first access and cached. Awake is the
                    // first caller, so the lookup happens there.
                    _yesButton = transform.FindDeep("YesButton").GetComponent<Button>();
                }
                return _yesButton;
            }
        }

        /// <summary>
        /// NOボタン
        /// </summary>
        protected Button noButton
        {
            get
            {
                if (_noButton == null)
                {
                    _noButton = transform.FindDeep("NoButton").GetComponent<Button>();
                }
                return _noButton;
            }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            yesButton.onClick.AddListener(() =>
            {
                // Clicks made while the window is opening, closing or closed are dropped, so the
                // callback only runs from the fully open state.
                if (mode != Mode.Opened)
                {
                    return;
                }

                if (onYesClick != null)
                {
                    this.onYesClick.Invoke();
                }

                // _animation starts true and nothing in this class assigns it, so the animated
                // close is the path taken here.
                if (_animation)
                {
                    AnimationClose();
                }
                else
                {
                    // Close disposes and deactivates at once, with no tween.
                    Close();
                }
            });

            noButton.onClick.AddListener(() =>
            {
                if (mode != Mode.Opened)
                {
                    return;
                }

                if (onNoClick != null)
                {
                    this.onNoClick.Invoke();
                }

                if (_animation)
                {
                    AnimationClose();
                }
                else
                {
                    Close();
                }
            });
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="exchangeItemVO">交換アイテムVO</param>
        /// <param name="tradeCount">交換回数</param>
        /// <param name="onYesClick">Yesボタン押下時のコールバック</param>
        public void Initialize(ExchangeItemVO exchangeItemVO, int tradeCount, Action onYesClick)
        {
            _exchangeItemVO = exchangeItemVO;
            _tradeCount = tradeCount;
            // The Yes callback is replaced, not appended. onNoClick keeps its no-op default, so No
            // only closes the window.
            this.onYesClick = onYesClick;
            // SetData reads the fields set just above, so it must run after them. It also relies
            // on the inspector-assigned _requireItemGO and _rewardItemGO.
            SetData();
        }

        /// <summary>
        /// ウィンドウにデータをセット
        /// </summary>
        private void SetData()
        {
            // 必要アイテム
            var requireItemIcon = _requireItemGO.FindDeep("RequireItemIcon").GetComponent<ItemIcon>();
            requireItemIcon.SetItemIcon(_exchangeItemVO.exchange_require_item_icon_path, _exchangeItemVO.exchange_require_item_rarity);

            _requireItemGO.FindDeep("RequireName").GetComponent<Text>().text = _exchangeItemVO.exchange_require_item_name;

            // The total required is the per-trade count times the trade count. For example,
            // require_count 3 with tradeCount 4 shows "×12".
            _requireItemGO.FindDeep("RequireNum").GetComponent<Text>().text = "×" + (_exchangeItemVO.exchangeItemMasterVO.require_count * _tradeCount).ToString();

            // 交換アイテム
            var rewardItemIcon = _rewardItemGO.FindDeep("RewardItemIcon").GetComponent<ItemIcon>();
            var rewardName = _rewardItemGO.FindDeep("RewardName").GetComponent<Text>();
            var rewardNum = _rewardItemGO.FindDeep("RewardNum").GetComponent<Text>();

            // A reward type outside the listed cases matches no branch, so the reward name, count
            // and icon keep whatever the prefab already shows.
            switch ((RewardType)_exchangeItemVO.reward_type)
            {
                case RewardType.Equipment:
                case RewardType.Building:
                case RewardType.BuildingCode:
                case RewardType.EquipmentSchoolPoint:
                case RewardType.EquipmentClubPoint:
                case RewardType.EquipmentVolunteerPoint:
                    {
                        // Icon and RarityIcon are reactivated because the CashPayment and Power
                        // branches turn them off.
                        rewardItemIcon.FindDeep("Icon").SetActive(true);
                        rewardItemIcon.FindDeep("RarityIcon").SetActive(true);
                        rewardName.text = _exchangeItemVO.exchange_reward_item_name;
                        // Multiplication binds before string concatenation. For example,
                        // reward_item_count 2 with tradeCount 5 shows "×10".
                        rewardNum.text = "×" + _exchangeItemVO.exchangeItemMasterVO.reward_item_count * _tradeCount;
                        // Equipment-like rewards use the equipment icon setter. The Item and Skill
                        // cases below use SetItemIcon instead.
                        rewardItemIcon.SetEquipmentIcon(_exchangeItemVO.exchange_reward_item_icon_path, _exchangeItemVO.exchange_reward_item_rarity);
                        break;
                    }
                case RewardType.Item:
                case RewardType.Skill:
                    {
                        rewardItemIcon.FindDeep("Icon").SetActive(true);
                        rewardItemIcon.FindDeep("RarityIcon").SetActive(true);
                        rewardName.text = _exchangeItemVO.exchange_reward_item_name;
                        rewardNum.text = "×" + _exchangeItemVO.exchangeItemMasterVO.reward_item_count * _tradeCount;
                        rewardItemIcon.SetItemIcon(_exchangeItemVO.exchange_reward_item_icon_path, _exchangeItemVO.exchange_reward_item_rarity);
                        break;
                    }
                case RewardType.CashPayment:
                    {
                        // For currency rewards, the per-trade amount goes in front of the name,
                        // and the count shows only the trade count. For example, reward_item_count
                        // 100 with tradeCount 3 gives "100" plus the name, and "×3".
                        rewardName.text = _exchangeItemVO.exchangeItemMasterVO.reward_item_count + _exchangeItemVO.exchange_reward_item_name;
                        rewardNum.text = "×" + _tradeCount;
                        // The fixed money texture is drawn on the icon's own RawImage, and the
                        // child icon and rarity frame are hidden so only that texture shows.
                        rewardItemIcon.GetComponent<RawImage>().texture = _moneyIcon;
                        rewardItemIcon.FindDeep("Icon").SetActive(false);
                        rewardItemIcon.FindDeep("RarityIcon").SetActive(false);
                        break;
                    }
                case RewardType.Power:
                    {
                        rewardName.text = _exchangeItemVO.exchangeItemMasterVO.reward_item_count + _exchangeItemVO.exchange_reward_item_name;
                        rewardNum.text = "×" + _tradeCount;
                        // This mirrors the CashPayment branch but uses the power texture.
                        rewardItemIcon.GetComponent<RawImage>().texture = _powerIcon;
                        rewardItemIcon.FindDeep("Icon").SetActive(false);
                        rewardItemIcon.FindDeep("RarityIcon").SetActive(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            // The Yes callback is reset before base.Dispose clears the open/close hooks, and then
            // the GameObject is destroyed.
            onYesClick = () => { };
            base.Dispose();
            Destroy(gameObject);
        }

        #endregion
    }
}
