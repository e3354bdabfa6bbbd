/*
 * Shows the detail of one event exchange entry and lets the player choose how many times to trade
 * before confirming. Load opens the scene asynchronously and hands the ExchangeItemVO to Init,
 * which fills the requirement, reward and status texts and sets the starting button states. The
 * plus and minus handlers keep _currentTradeNum between 0 and _tradeAvailableNum, and after each
 * change they recompute the carry-limit warning and the trade button. The trade button opens a
 * yes/no window whose confirm callback calls Exchange, and the proxy's reply goes to
 * ShowConfirmDlg, which reports the result and reloads the event quest scene.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class EventQuestInfoSceneController : SceneControllerBase
    {
        [SerializeField]
        private BalloonMove _balloonMove;
        [SerializeField]
        private Text _balloonSerif;
        [SerializeField]
        private ItemIcon _requireItemIcon;
        [SerializeField]
        private GameObject _requireNumGO;
        [SerializeField]
        private Text _exchangeName;
        [SerializeField]
        private Text _detail;
        [SerializeField]
        private GameObject _rewardItemGO;
        [SerializeField]
        private ItemIcon _rewardItemIcon;
        [SerializeField]
        private Text _rewardItemName;
        [SerializeField]
        private Text _rewardItemNum;
        [SerializeField]
        private GameObject _exchangeLimitGO;
        [SerializeField]
        private GameObject _exchangeLimitNoneGO;
        /// <summary>
        /// _moneyIcon and _powerIcon replace the reward icon's RawImage texture for reward types 10
        /// and 9, after which the icon's Icon and RarityIcon children are hidden.
        /// </summary>
        [SerializeField]
        private Texture _moneyIcon;
        [SerializeField]
        private Texture _powerIcon;

        [SerializeField]
        private Button _plusButton;
        [SerializeField]
        private Button _plus10Button;
        [SerializeField]
        private Button _minusButton;
        [SerializeField]
        private Button _minus10Button;
        [SerializeField]
        private Text _tradeNumText;
        [SerializeField]
        private Text _availableTradeNumText;
        [SerializeField]
        private GameObject _overCarryLimitTextGO;
        [SerializeField]
        private ColorOutlinedTextButton _tradeButton;
        [SerializeField]
        private GameObject _eventExchangeYesNoWindowPrefab;
        /// <summary>
        /// Set by Init and read by every later handler; Dispose sets it back to null.
        /// </summary>
        private ExchangeItemVO _exchangeItemVO;
        /// <summary>
        /// Copied from the VO once in Init and used as the upper bound for _currentTradeNum.
        /// </summary>
        private int _tradeAvailableNum;
        /// <summary>
        /// Count the player has chosen. It starts at 0 in Init, and the plus and minus handlers
        /// keep it in the range 0.._tradeAvailableNum.
        /// </summary>
        private int _currentTradeNum;

        // ------------------------------------------------------------
        // SceneControllerBaseのオーバーライド
        // ------------------------------------------------------------
        public override string sceneName { get { return "EventQuestInfo"; } }
        public override string explainText { get { return string.Empty; } }

        /// <summary>
        /// The trade button is disabled before the state is released, so no new trade can start
        /// while the scene is leaving.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            _tradeButton.interactable = false;

            Dispose();
        }
        public override void Dispose()
        {
            this._exchangeItemVO = null;
            base.Dispose();
        }

        protected override void Awake()
        {
            base.Awake();
            // The return button loads the event quest scene with false; after a completed
            // exchange, ShowConfirmDlg loads it with true instead.
            this.onReturnButtonClickDefault = () =>
            {
                EventQuestSceneController.Load(false);
            };
            // Clearing first leaves exactly one trade handler. The four step buttons share two
            // handlers with steps of 1 and 10.
            this._tradeButton.onClick.RemoveAllListeners();
            this._tradeButton.onClick.AddListener(this.OnClickTradeButton);
            this._plusButton.onClick.AddListener(() => OnClickPlusButton(1));
            this._minusButton.onClick.AddListener(() => OnClickMinusButton(1));
            this._plus10Button.onClick.AddListener(() => OnClickPlusButton(10));
            this._minus10Button.onClick.AddListener(() => OnClickMinusButton(10));
        }

        /// <summary>
        /// The loader passes the new scene's controller to the callback. The cast with 'as' yields
        /// null if that controller is not this class, and the Init call would then throw.
        /// </summary>
        public static void Load(ExchangeItemVO exchangeItemVO)
        {
            SceneLoader.Instance.LoadSceneAsync("EventQuestInfo", (c) =>
            {
                var sceneControllerBase = c as EventQuestInfoSceneController;
                sceneControllerBase.Init(exchangeItemVO);
            });
        }

        /// <summary>
        /// The counter is reset to 0 on each call, so every opening starts fresh. The plus buttons
        /// are enabled only when the requirement is achieved and at least one trade is available.
        /// The minus buttons always start disabled because the count is 0. The onEnterComplete
        /// handlers are cleared before adding, so repeated Init calls start the balloon animation
        /// only once.
        /// </summary>
        public void Init(ExchangeItemVO exchangeItemVO)
        {
            this._exchangeItemVO = exchangeItemVO;
            this._currentTradeNum = 0;
            this._tradeAvailableNum = _exchangeItemVO.tradeAvailableNum;
            this._tradeNumText.text = _currentTradeNum.ToString();

            this.UpdateRequirement(_exchangeItemVO);
            this.UpdateReward(_exchangeItemVO);
            this.UpdateStatus(_exchangeItemVO);

            this._balloonSerif.text = App.core.eventQuestVO.npc_serif;

            this._detail.text = this._exchangeItemVO.exchangeItemMasterVO.content;
            if (_exchangeItemVO.achieved)
            {
                if (0 < _tradeAvailableNum)
                {
                    _plusButton.interactable = true;
                    _plus10Button.interactable = true;
                }
            }
            else
            {
                _plusButton.interactable = false;
                _plus10Button.interactable = false;
            }
            _minusButton.interactable = false;
            _minus10Button.interactable = false;
            this.UpdateOverCarryLimitTextGO();
            this.UpdateTradeButton();

            this.ClearEventOnEnterComplete();
            this.onEnterComplete += () =>
            {
                _balloonMove.StartAnimation();
            };
        }

        private void UpdateRequirement(ExchangeItemVO exchangeItemVO)
        {
            this._requireItemIcon.gameObject.SetActive(true);
            this._requireItemIcon.SetItemIcon(exchangeItemVO.exchange_require_item_icon_path, exchangeItemVO.exchange_require_item_rarity);

            this._exchangeName.gameObject.SetActive(true);
            this._exchangeName.text = exchangeItemVO.exchange_require_item_name;
        }

        /// <summary>
        /// A positive exchange limit is shown as a number; zero or below shows the "none" object
        /// instead. If reward_item_count is 0 or less, the whole reward block is hidden.
        /// </summary>
        private void UpdateReward(ExchangeItemVO exchangeItemVO)
        {
            // 交換上限
            if (0 < exchangeItemVO.exchange_limit_num)
            {
                _exchangeLimitGO.GetComponent<Text>().text = exchangeItemVO.exchange_limit_num.ToString();
                _exchangeLimitGO.SetActive(true);
                _exchangeLimitNoneGO.SetActive(false);
            }
            else
            {
                _exchangeLimitGO.SetActive(false);
                _exchangeLimitNoneGO.SetActive(true);
            }

            // 報酬アイテム
            if (0 < exchangeItemVO.exchangeItemMasterVO.reward_item_count)
            {
                this._rewardItemGO.SetActive(true);

                // Types 1–6 use the equipment icon and types 7 and 8 the item icon, each writing
                // "name x " and the count into separate texts. Types 9 and 10 put the count before
                // the name (count 500 gives "500" + name) and swap in a fixed texture. Any other
                // type leaves the reward texts and icon as they were.
                switch (exchangeItemVO.reward_type)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:   //装備

                        // Types 9 and 10 hide these children on the same icon object, so the icon
                        // branches turn them back on.
                        _rewardItemIcon.FindDeep("Icon").SetActive(true);
                        _rewardItemIcon.FindDeep("RarityIcon").SetActive(true);

                        this._rewardItemName.text = exchangeItemVO.exchange_reward_item_name + " x ";
                        this._rewardItemNum.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count + " ";

                        this._rewardItemIcon.SetEquipmentIcon(exchangeItemVO.exchange_reward_item_icon_path, exchangeItemVO.exchange_reward_item_rarity);
                        break;

                    case 7:
                    case 8:

                        _rewardItemIcon.FindDeep("Icon").SetActive(true);
                        _rewardItemIcon.FindDeep("RarityIcon").SetActive(true);

                        this._rewardItemName.text = exchangeItemVO.exchange_reward_item_name + " x ";
                        this._rewardItemNum.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count + " ";

                        this._rewardItemIcon.SetItemIcon(exchangeItemVO.exchange_reward_item_icon_path, exchangeItemVO.exchange_reward_item_rarity);
                        break;

                    case 10:

                        this._rewardItemName.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count.ToString() + exchangeItemVO.exchange_reward_item_name;
                        // The count text is just a space because the count is already part of the
                        // name text.
                        this._rewardItemNum.text = " ";

                        this._rewardItemIcon.gameObject.GetComponent<RawImage>().texture = this._moneyIcon;
                        _rewardItemIcon.FindDeep("Icon").SetActive(false);
                        _rewardItemIcon.FindDeep("RarityIcon").SetActive(false);
                        break;

                    case 9:

                        this._rewardItemName.text = exchangeItemVO.exchangeItemMasterVO.reward_item_count.ToString() + exchangeItemVO.exchange_reward_item_name;
                        this._rewardItemNum.text = " ";

                        this._rewardItemIcon.gameObject.GetComponent<RawImage>().texture = this._powerIcon;
                        _rewardItemIcon.FindDeep("Icon").SetActive(false);
                        _rewardItemIcon.FindDeep("RarityIcon").SetActive(false);
                        break;
                }
            }
            else
            {
                this._rewardItemGO.SetActive(false);
            }
        }

        private void UpdateStatus(ExchangeItemVO exchangeItemVO)
        {
            // Required count comes from the master data, possession from the VO, and the available
            // count from the VO's tradeAvailableNum.
            this._requireNumGO.FindDeep("RequireCount").GetComponent<Text>().text = exchangeItemVO.exchangeItemMasterVO.require_count.ToString();
            this._requireNumGO.FindDeep("PossesionCount").GetComponent<Text>().text = exchangeItemVO.has_require_item_num.ToString();
            this._availableTradeNumText.text = exchangeItemVO.tradeAvailableNum.ToString();
        }

        /// <summary>
        /// Returns without change when nothing is available. Example: with 7 available and 0
        /// chosen, +10 gives 10, which is clamped to 7 and disables both plus buttons. Any step
        /// that gets past the guard enables the minus buttons.
        /// </summary>
        public void OnClickPlusButton(int addValue)
        {
            if (_tradeAvailableNum <= 0)
            {
                return;
            }
            _currentTradeNum += addValue;
            if (_tradeAvailableNum <= _currentTradeNum)
            {
                _currentTradeNum = _tradeAvailableNum;
                _plusButton.interactable = false;
                _plus10Button.interactable = false;
            }
            _tradeNumText.text = _currentTradeNum.ToString();
            _minusButton.interactable = true;
            _minus10Button.interactable = true;
            this.UpdateOverCarryLimitTextGO();
            this.UpdateTradeButton();
        }

        /// <summary>
        /// Returns early when the count is already 0 or nothing is available. Example: with 7
        /// chosen, -10 gives -3, which is clamped to 0 and disables both minus buttons; -1 from 7
        /// gives 6. After any step the plus buttons are re-enabled.
        /// </summary>
        public void OnClickMinusButton(int subtractValue)
        {
            if (_currentTradeNum <= 0 || _tradeAvailableNum <= 0)
            {
                return;
            }
            _currentTradeNum -= subtractValue;
            if (_currentTradeNum <= 0)
            {
                _currentTradeNum = 0;
                _minusButton.interactable = false;
                _minus10Button.interactable = false;
            }
            _tradeNumText.text = _currentTradeNum.ToString();
            _plusButton.interactable = true;
            _plus10Button.interactable = true;
            this.UpdateOverCarryLimitTextGO();
            this.UpdateTradeButton();
        }

        private void UpdateTradeButton()
        {
            // A trade needs at least one chosen and the resulting holdings within the carry limit.
            _tradeButton.interactable = (0 < _currentTradeNum && !this.IsOverCarryLimit());
        }

        private void UpdateOverCarryLimitTextGO()
        {
            _overCarryLimitTextGO.SetActive(IsOverCarryLimit());
        }

        /// <summary>
        /// A reward_item_limit_quantity of 0 means there is no cap. Otherwise, current holdings
        /// plus trades × reward count per trade must not exceed the limit. Holding 95 with 3 trades
        /// of 2 each against a limit of 100 gives 101 &gt; 100, so the result is over.
        /// </summary>
        private bool IsOverCarryLimit()
        {
            if (this._exchangeItemVO.reward_item_limit_quantity == 0)
            {
                return false;
            }

            return (this._exchangeItemVO.has_reward_item_num + this._currentTradeNum * this._exchangeItemVO.exchangeItemMasterVO.reward_item_count) > this._exchangeItemVO.reward_item_limit_quantity;
        }

        private void OnClickTradeButton()
        {
            // The window receives the VO, the chosen count and Exchange as the callback to run on
            // confirmation, and it opens modally over this scene.
            var go = (GameObject)Instantiate(_eventExchangeYesNoWindowPrefab);
            var win = go.GetComponent<EventExchangeYesNoWindow>();
            win.Initialize(this._exchangeItemVO, this._currentTradeNum, this.Exchange);
            WindowManager.OpenWithModal(win);


        }

        private void Exchange()
        {
            // Sends the master code and the chosen count; the proxy's reply passes the reward
            // count to ShowConfirmDlg.
            App.proxy.exchangeProxy.Exchange(_exchangeItemVO.exchangeItemMasterVO.code, _currentTradeNum, this.ShowConfirmDlg);
        }

        private void ShowConfirmDlg(int rewardItemCount)
        {
            // The required amount shown is require_count × _currentTradeNum (5 per trade × 3
            // trades = 15). The reward amount is the count the proxy returned, not a local
            // calculation.
            var descText =
                "「" + _exchangeItemVO.exchange_require_item_name + "」" + (_exchangeItemVO.exchangeItemMasterVO.require_count * _currentTradeNum).ToString() +
                "個と\n「" + _exchangeItemVO.exchange_reward_item_name + "」" + rewardItemCount.ToString() + "個を交換しました。";
            // Closing the completion window reloads the event quest scene with true.
            var confirmWindow = ConfirmWindow.Build("交換完了", descText,
                                                   () =>
                                                   {
                                                       EventQuestSceneController.Load(true);
                                                   },
                                                   "閉じる");
            WindowManager.OpenWithModal(confirmWindow);
        }
    }
}
