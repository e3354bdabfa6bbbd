/*
 * Shows the detail screen for one soul-for-item exchange and lets the player pick how many trades
 * to make before confirming. Load opens the scene and passes the exchange record to Init. Init
 * fills in the held and required soul counts, the reward and its carry numbers, and the starting
 * button states; it writes to components that Awake has already cached. The plus and minus
 * handlers move currentTradeNum between 0 and tradeAvailableNum, copy it into tradeItemNum, and
 * then recheck the trade button and the over-limit notice. Trading asks for confirmation, sends
 * the code and count to the exchange proxy, and on reply shows a result window whose close reloads
 * the list scene.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ExchangeSoulDetailSceneController : SceneControllerBase
    {
		#region private serialize member

        [SerializeField]private Text balloonSerif;
        [SerializeField]private BalloonMove balloonMove;

		[SerializeField]private GameObject haveSoulGO1;
		[SerializeField]private GameObject haveSoulGO2;
		[SerializeField]private GameObject haveSoulGO3;

		[SerializeField]private GameObject requireSoulGO1;
		[SerializeField]private GameObject requireSoulGO2;
		[SerializeField]private GameObject requireSoulGO3;


		[SerializeField]private Text detailInfo;

        [SerializeField]private ItemIcon rewardIcon;
        [SerializeField]private Text rewardItemName;
        [SerializeField]private Text rewardItemNum;

        [SerializeField]private Text haveRewardItemNum;
        [SerializeField]private Text availableRewardItemNum;
        [SerializeField]private Text tradeItemNum;

        [SerializeField]private ColorOutlinedTextButton plusButton;
        [SerializeField]private ColorOutlinedTextButton minusButton;
        [SerializeField]private GameObject overCarryLimitTextGO;
        [SerializeField]private ColorOutlinedTextButton tradeButton;

		#endregion

		#region private field member

		/// <summary>
		/// Exchange record passed to Init and read by every later handler; Dispose clears it, and
		/// after that OnClickTradeButton returns without doing anything.
		/// </summary>
		ExchangeItemVO _exchangeItemVO;

		//交換に必要なアイテムのImageObjectをHelper
		ItemIcon _haveSoulIcon1;
		ItemIcon _haveSoulIcon2;
		ItemIcon _haveSoulIcon3;

		Text _haveSoulNumText1;
		Text _haveSoulNumText2;
		Text _haveSoulNumText3;

		ItemIcon _requireSoulIcon1;
		ItemIcon _requireSoulIcon2;
		ItemIcon _requireSoulIcon3;

		Text _requireSoulNumText1;
		Text _requireSoulNumText2;
		Text _requireSoulNumText3;

		/// <summary>
		/// Number of trades the player has picked; the handlers keep it between 0 and
		/// tradeAvailableNum and copy it into tradeItemNum after each change.
		/// </summary>
		int currentTradeNum;
		/// <summary>
		/// Upper bound for currentTradeNum, taken from the record in Init; it is 0 when
		/// require_count is 0, which makes both plus and minus do nothing.
		/// </summary>
		int tradeAvailableNum;

		#endregion

		public override string sceneName
		{
			get { return "ExchangeSoulDetail"; }
		}

		public override string explainText { get { return string.Empty; } }

		/// <summary>
		/// Releases the held record once the scene has finished quitting.
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
            _exchangeItemVO = null;

			base.Dispose();
		}

		protected override void Awake()
		{
			base.Awake();

			// Each slot container must hold children named ItemIcon and ItemNum; they are looked
			// up once here so Init can write to them directly.
			_haveSoulIcon1 = haveSoulGO1.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_haveSoulIcon2 = haveSoulGO2.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_haveSoulIcon3 = haveSoulGO3.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_haveSoulNumText1 = haveSoulGO1.FindDeep("ItemNum", false).GetComponent<Text>();
			_haveSoulNumText2 = haveSoulGO2.FindDeep("ItemNum", false).GetComponent<Text>();
			_haveSoulNumText3 = haveSoulGO3.FindDeep("ItemNum", false).GetComponent<Text>();

			_requireSoulIcon1 = requireSoulGO1.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_requireSoulIcon2 = requireSoulGO2.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_requireSoulIcon3 = requireSoulGO3.FindDeep("ItemIcon", false).GetComponent<ItemIcon>();
			_requireSoulNumText1 = requireSoulGO1.FindDeep("ItemNum", false).GetComponent<Text>();
			_requireSoulNumText2 = requireSoulGO2.FindDeep("ItemNum", false).GetComponent<Text>();
			_requireSoulNumText3 = requireSoulGO3.FindDeep("ItemNum", false).GetComponent<Text>();


			// The back button returns to the exchange list scene.
			onReturnButtonClickDefault = ExchangeSoulListSceneController.Load;

			// 数量変更
            plusButton.onClick.AddListener(() => OnClickPlusButton(1));
            minusButton.onClick.AddListener(() => OnClickMinusButton(1));
            tradeButton.onClick.AddListener(OnClickTradeButton);
		}

        /// <summary>
        /// Loads the scene asynchronously and, once its controller exists, casts it and passes the
        /// record to Init, so the loaded scene must carry this component.
        /// </summary>
        public static void Load(ExchangeItemVO exchangeItemVO)
        {
            // シーン遷移
            SceneLoader.Instance.LoadSceneAsync("ExchangeSoulDetail", (SceneControllerBase controller) =>
            {
                var self = controller as ExchangeSoulDetailSceneController; 
                self.Init(exchangeItemVO);
            });

        }


        public void Init(ExchangeItemVO exchangeItemVO)
        {
            _exchangeItemVO = exchangeItemVO;

            var itemMaster = _exchangeItemVO.exchangeItemMasterVO;

            // 交換に必要なアイテム１
            if (_exchangeItemVO.exchange_require_item_icon_path != null)
            {
                // Held and required soul slot 1 are shown only when the record has a required item
                // icon path; both icons use rarity 0.
                _haveSoulIcon1.SetItemIcon(_exchangeItemVO.exchange_require_item_icon_path, 0);
                _haveSoulNumText1.text = _exchangeItemVO.has_require_item_num.ToString();

                _requireSoulIcon1.SetItemIcon(_exchangeItemVO.exchange_require_item_icon_path, 0);
                _requireSoulNumText1.text = " x " + itemMaster.require_count.ToString();

                _haveSoulNumText1.color = Color.white;
                // The held count switches to the highlight colour when the player owns fewer souls
                // than one trade needs, e.g. 3 held against a require_count of 5.
                if (itemMaster.require_count > _exchangeItemVO.has_require_item_num)
                {
                    _haveSoulNumText1.color = Utils.ConvertHexToColor(0xFF4E4EFF);
                }

                haveSoulGO1.SetActive(true);
                requireSoulGO1.SetActive(true);
            }
            else
            {
                haveSoulGO1.SetActive(false);
                requireSoulGO1.SetActive(false);
            }

            detailInfo.text = _exchangeItemVO.exchangeItemMasterVO.content;

            rewardIcon.SetItemIcon(_exchangeItemVO.exchange_reward_item_icon_path, _exchangeItemVO.exchange_reward_item_rarity);
            // The reward name ends in " x " so it reads as one line with the per-trade reward
            // count shown in rewardItemNum.
            rewardItemName.text = _exchangeItemVO.exchange_reward_item_name + " x ";
            rewardItemNum.text =  itemMaster.reward_item_count.ToString();

            tradeItemNum.text = "0";

            // 報酬アイテム保有数・交換可能数更新
            haveRewardItemNum.text = _exchangeItemVO.has_reward_item_num
                + " / " + _exchangeItemVO.reward_item_limit_quantity;
            availableRewardItemNum.text = _exchangeItemVO.tradeAvailableNum.ToString(); // 所持制限まで残りの交換可能数

            // 吹き出しを設定
            balloonSerif.text = "霊珠をくださるのですね？\n" +
                "このアイテムがあなたの役に立ちますように。";

            // The balloon animation starts only after the enter transition has completed.
            onEnterComplete += () =>
            {
                balloonMove.StartAnimation();
            };

            // 交換数は0で初期化
            currentTradeNum = 0;

            // A require_count of 0 forces the available count to 0, so the trade count cannot be
            // raised for such an item.
            if (itemMaster.require_count == 0)
            {
                tradeAvailableNum = 0;
            }
            else
            {
                tradeAvailableNum = _exchangeItemVO.tradeAvailableNum;            
            }


            // Trading starts disabled because the count starts at 0; UpdateTradeButton enables it
            // once a nonzero count fits under the carry limit.
            tradeButton.interactable = false;


            // Plus is enabled only when the exchange condition is met and at least one trade is
            // available; if the condition is met but none are available, its state is left as it
            // was.
            if (_exchangeItemVO.achieved)
            {
                if (tradeAvailableNum > 0)
                {
                    plusButton.interactable = true;
                }
            }
            else //交換条件を満たしていない場合
            {
                plusButton.interactable = false;
            }


            minusButton.interactable = false;

        }


		#region onClick events

		/// <summary>
		/// The Yes callback reads the count back from tradeItemNum, which the plus and minus
		/// handlers keep equal to currentTradeNum.
		/// </summary>
		void OnClickTradeButton()
        {
            if (_exchangeItemVO == null)
            {
                return;
            }

            string confirmText = "交換しますか？";
            var confirmWindow = Jalriren.SceneController.YesNoWindow.Build(
                "確認",
                confirmText,
                () =>
                {
                    Exchange(_exchangeItemVO.exchange_reward_item_name, _exchangeItemVO.exchangeItemMasterVO.code, int.Parse(tradeItemNum.text));
                },
                null,
                "はい",
                "いいえ"
            );
            WindowManager.OpenWithModal(confirmWindow);

        }

        /// <summary>
        /// The proxy callback supplies the number of reward items actually received, and that
        /// number is shown in the result window.
        /// </summary>
        void Exchange(string itemName, int code , int count)
        {
            App.proxy.exchangeProxy.Exchange(code, count, (int rewardItemCount) =>
            {
                ShowConfirmDlg(itemName, rewardItemCount);
            });
        }

		/// <summary>
		/// Closing the result window reloads the exchange list, which fetches the records again, so
		/// the counts reflect the trade.
		/// </summary>
		void ShowConfirmDlg(string itemName, int rewardItemCount)
		{
            var window = ConfirmWindow.Build(
                "確認",
                "交換で「" + itemName + "」を" + rewardItemCount + "個入手しました。",
                ExchangeSoulListSceneController.Load,
                "閉じる"
            );
            WindowManager.OpenWithModal(window);


		}

		/// <summary>
		/// Raises the count by addValue (1 from the button) and clamps it to tradeAvailableNum;
		/// e.g. with 3 available and a count of 2, the count becomes 3 and plus is disabled. Any
		/// increase makes minus usable.
		/// </summary>
		void OnClickPlusButton(int addValue)
        {
            if (tradeAvailableNum <= 0)
            {
                return; // 交換可能数が0は、処理終了
            }

            if (tradeAvailableNum <= currentTradeNum)
            {
                return; // 交換数が最大交換許容数と同じ場合は、処理終了
            }
            currentTradeNum += addValue;

            // 枚数制御
            if (tradeAvailableNum <= currentTradeNum)
            {
                currentTradeNum = tradeAvailableNum;
                plusButton.interactable = false;
            }

            tradeItemNum.text = currentTradeNum.ToString();

            minusButton.interactable = true;

            UpdateTradeButton();
            UpdateOverCarryLimitTextGO();
        }



        /// <summary>
        /// Lowers the count, re-enables plus because the count is now below the maximum, and clamps
        /// at 0, where minus is disabled; e.g. a count of 1 becomes 0 and trading is disabled
        /// again.
        /// </summary>
        void OnClickMinusButton(int subtractValue)
        {
            if (tradeAvailableNum <= 0)
            {
                return; // 交換可能数が0は、処理終了
            }

            if (currentTradeNum <= 0)
            {
                return; // 交換数が0の場合は、処理終了
            }

            currentTradeNum -= subtractValue;

            plusButton.interactable = true;

            // 枚数制御
            if (currentTradeNum <= 0)
            {
                currentTradeNum = 0;
                minusButton.interactable = false;
            }

            tradeItemNum.text = currentTradeNum.ToString();

            UpdateTradeButton();
            UpdateOverCarryLimitTextGO();
        }

        /// <summary>
        /// Trading needs at least one trade picked and a resulting reward total that stays within
        /// the carry limit.
        /// </summary>
        void UpdateTradeButton()
        {
            tradeButton.interactable =
                currentTradeNum > 0 && !IsOverCarryLimit();
        }

        void UpdateOverCarryLimitTextGO()
        {
            overCarryLimitTextGO.SetActive(IsOverCarryLimit());
        }

        /// <summary>
        /// True when held rewards plus the rewards from the picked trades exceed the limit; e.g. 8
        /// held plus 2 trades of 3 items against a limit of 10 gives 8 + 6 = 14 &gt; 10, so trading
        /// is disabled and the notice shows. Reaching the limit exactly is allowed.
        /// </summary>
        bool IsOverCarryLimit()
        {
            return _exchangeItemVO.has_reward_item_num 
                + currentTradeNum * (_exchangeItemVO.exchangeItemMasterVO.reward_item_count)
                > _exchangeItemVO.reward_item_limit_quantity;
        }


		#endregion

	}
}
