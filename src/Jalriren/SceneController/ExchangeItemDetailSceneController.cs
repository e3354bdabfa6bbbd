/*
 * Shows one exchange offer from an NPC and lets the player choose how many times to trade before
 * sending the exchange. The static Load opens the scene and then calls Init. Init fills the
 * labels, icons and NPC speech from the ExchangeItemVO and sets the starting button states. Plus
 * and minus clicks move currentTradeNum between 0 and tradeAvailableNum, and each click rechecks
 * the carry limit to toggle the trade button and the warning. Trading asks for confirmation, calls
 * the exchange proxy, shows the reward count and then reloads the list scene for the same NPC.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class ExchangeItemDetailSceneController : SceneControllerBase
	{
		[SerializeField]
		private Text _balloonSerif;
		[SerializeField]
		private BalloonMove _balloonMove;
		[SerializeField]
		private GameObject _npcChip;
		[SerializeField]
		private Texture[] _npcTexture;
		[SerializeField]
		private Text haveItemNum;
		[SerializeField]
		private Text detailInfo;
		[SerializeField]
		private ItemIcon requireIcon;
		[SerializeField]
		private Text requireItemName;
		[SerializeField]
		private Text requireItemNum;
		[SerializeField]
		private ItemIcon rewardIcon;
		[SerializeField]
		private Text rewardItemName;
		[SerializeField]
		private Text rewardItemNum;
		[SerializeField]
		private Text haveRewardItemNum;
		[SerializeField]
		private Text availableRewardItemNum;
		[SerializeField]
		private Text tradeItemNum;
		[SerializeField]
		private ColorOutlinedTextButton plusButton;
		[SerializeField]
		private ColorOutlinedTextButton minusButton;
		[SerializeField]
		private ColorOutlinedTextButton plus10Button;
		[SerializeField]
		private ColorOutlinedTextButton minus10Button;
		[SerializeField]
		private GameObject overCarryLimitTextGO;
		[SerializeField]
		private ColorOutlinedTextButton tradeButton;
		/// <summary>
		/// Set by Init and read by every click handler and by the carry-limit check; Dispose clears
		/// it.
		/// </summary>
		private ExchangeItemVO _exchangeItemVO;
		/// <summary>
		/// The chosen number of trades. The plus and minus handlers keep it between 0 and
		/// tradeAvailableNum and mirror it into tradeItemNum.text.
		/// </summary>
		private int currentTradeNum;
		/// <summary>
		/// Upper bound for currentTradeNum; a value of 0 makes both step handlers return at once.
		/// </summary>
		private int tradeAvailableNum;
		private int _npcCode;

		public override string sceneName
		{
			get
			{
				return "ExchangeItemDetail";
			}
		}

		public override string explainText
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Once the scene's quit has completed, the held VO is dropped through Dispose.
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			this.Dispose();
		}

		public override void Dispose()
		{
			this._exchangeItemVO = null;
			base.Dispose();
		}

		protected override void Awake()
		{
			base.Awake();
			// Both the default return action and closing the post-trade dialog go through
			// returnCallback, so the list is reloaded for the same NPC either way.
			this.onReturnButtonClickDefault = new Action(this.returnCallback);
			this.plusButton.onClick.AddListener(delegate
			{
				this.OnClickPlusButton(1);
			});
			this.minusButton.onClick.AddListener(delegate
			{
				this.OnClickMinusButton(1);
			});
			this.plus10Button.onClick.AddListener(delegate
			{
				this.OnClickPlusButton(10);
			});
			this.minus10Button.onClick.AddListener(delegate
			{
				this.OnClickMinusButton(10);
			});
			this.tradeButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickTradeButton));
		}

		public static void Load(ExchangeItemVO exchangeItemVO, int npcCode)
		{
			// Init runs only once the loaded scene hands its controller to this callback; the cast
			// expects that controller to be of this type.
			SceneLoader.Instance.LoadSceneAsync("ExchangeItemDetail", delegate(SceneControllerBase c)
			{
				(c as ExchangeItemDetailSceneController).Init(exchangeItemVO, npcCode);
			});
		}

		public void Init(ExchangeItemVO exchangeItemVO, int npcCode)
		{
			this._exchangeItemVO = exchangeItemVO;
			ExchangeItemMasterVO exchangeItemMasterVO = this._exchangeItemVO.exchangeItemMasterVO;
			this._npcCode = npcCode;
			this.haveItemNum.text = this._exchangeItemVO.has_require_item_num.ToString();
			this.detailInfo.text = this._exchangeItemVO.exchangeItemMasterVO.content;
			this.requireIcon.SetItemIcon(this._exchangeItemVO.exchange_require_item_icon_path, this._exchangeItemVO.exchange_require_item_rarity);
			this.rewardIcon.SetItemIcon(this._exchangeItemVO.exchange_reward_item_icon_path, this._exchangeItemVO.exchange_reward_item_rarity);
			this.requireItemName.text = this._exchangeItemVO.exchange_require_item_name + " x ";
			this.requireItemNum.text = exchangeItemMasterVO.require_count.ToString();
			this.rewardItemName.text = this._exchangeItemVO.exchange_reward_item_name + " x ";
			this.rewardItemNum.text = exchangeItemMasterVO.reward_item_count.ToString();
			// Starts at 0 to match currentTradeNum below; OnClickTradeButton later parses this
			// text as the count to send.
			this.tradeItemNum.text = "0";
			this.haveRewardItemNum.text = this._exchangeItemVO.has_reward_item_num + " / " + this._exchangeItemVO.reward_item_limit_quantity;
			this.availableRewardItemNum.text = this._exchangeItemVO.tradeAvailableNum.ToString();
			this._balloonSerif.text = this.GetNpcSerif();
			this._npcChip.GetComponent<RawImage>().texture = this.GetNpcTexture();
			// The balloon animation is deferred until the scene's enter transition has completed.
			base.onEnterComplete += delegate
			{
				this._balloonMove.StartAnimation();
			};
			this.currentTradeNum = 0;
			// A require_count of 0 forces tradeAvailableNum to 0, so the early returns in both
			// step handlers block any change to the count.
			if (exchangeItemMasterVO.require_count == 0)
			{
				this.tradeAvailableNum = 0;
			}
			else
			{
				this.tradeAvailableNum = this._exchangeItemVO.tradeAvailableNum;
			}
			// Nothing is selected yet, so trading and decreasing start disabled; increasing is
			// enabled when the offer is achieved and at least one trade is available.
			this.tradeButton.interactable = false;
			if (this._exchangeItemVO.achieved)
			{
				if (this.tradeAvailableNum > 0)
				{
					this.plusButton.interactable = true;
					this.plus10Button.interactable = true;
				}
			}
			else
			{
				this.plusButton.interactable = false;
				this.plus10Button.interactable = false;
			}
			this.minusButton.interactable = false;
			this.minus10Button.interactable = false;
		}

		private void OnClickTradeButton()
		{
			if (this._exchangeItemVO != null)
			{
				WindowManager.OpenWithModal(YesNoWindow.Build("確認", "交換しますか？", delegate
				{
					// The count is read from the label, which the step handlers keep equal to
					// currentTradeNum.
					this.Exchange(this._exchangeItemVO.exchange_reward_item_name, this._exchangeItemVO.exchangeItemMasterVO.code, int.Parse(this.tradeItemNum.text));
				}, null, "はい", "いいえ", true), true);
			}
		}

		private void Exchange(string itemName, int code, int count)
		{
			// The proxy callback receives the number of reward items granted, which goes into the
			// confirmation message.
			App.proxy.exchangeProxy.Exchange(code, count, delegate(int rewardItemCount)
			{
				this.ShowConfirmDlg(itemName, rewardItemCount);
			});
		}

		private void ShowConfirmDlg(string itemName, int rewardItemCount)
		{
			// Closing this dialog runs returnCallback, which reloads the list scene so its rows
			// reflect the trade.
			ConfirmWindow window = ConfirmWindow.Build("確認", "交換で「" + itemName + "」を" + rewardItemCount + "個入手しました。", new Action(this.returnCallback), "閉じる");
			WindowManager.OpenWithModal(window, true);
		}

		private void OnClickPlusButton(int addValue)
		{
			// Increases stop when nothing can be traded or when the count has already reached the
			// cap.
			if (this.tradeAvailableNum <= 0)
			{
				return;
			}
			if (this.tradeAvailableNum <= this.currentTradeNum)
			{
				return;
			}
			this.currentTradeNum += addValue;
			// Overshoot is clamped. With tradeAvailableNum 25 and a count of 20, a +10 click gives
			// 30, which is cut to 25 and disables both plus buttons.
			if (this.tradeAvailableNum <= this.currentTradeNum)
			{
				this.currentTradeNum = this.tradeAvailableNum;
				this.plusButton.interactable = false;
				this.plus10Button.interactable = false;
			}
			this.tradeItemNum.text = this.currentTradeNum.ToString();
			this.minusButton.interactable = true;
			this.minus10Button.interactable = true;
			this.UpdateTradeButton();
			this.UpdateOverCarryLimitTextGO();
		}

		private void OnClickMinusButton(int subtractValue)
		{
			if (this.tradeAvailableNum <= 0)
			{
				return;
			}
			if (this.currentTradeNum <= 0)
			{
				return;
			}
			// With a count of 5, a -10 click gives -5, which is clamped to 0 below and disables
			// both minus buttons. Plus is re-enabled because the count is now under the cap.
			this.currentTradeNum -= subtractValue;
			this.plusButton.interactable = true;
			this.plus10Button.interactable = true;
			if (this.currentTradeNum <= 0)
			{
				this.currentTradeNum = 0;
				this.minusButton.interactable = false;
				this.minus10Button.interactable = false;
			}
			this.tradeItemNum.text = this.currentTradeNum.ToString();
			this.UpdateTradeButton();
			this.UpdateOverCarryLimitTextGO();
		}

		private void UpdateTradeButton()
		{
			// Trading needs at least one trade chosen and a resulting stock within the carry
			// limit.
			this.tradeButton.interactable = (this.currentTradeNum > 0 && !this.IsOverCarryLimit());
		}

		private void UpdateOverCarryLimitTextGO()
		{
			this.overCarryLimitTextGO.SetActive(this.IsOverCarryLimit());
		}

		private bool IsOverCarryLimit()
		{
			// Adds the owned reward items to the count times the reward per trade and compares the
			// sum with the limit. With 90 owned, 3 trades of 5 and a limit of 100, the sum is 90 +
			// 15 = 105, which is over the limit, so the warning shows and trading is disabled.
			return this._exchangeItemVO.has_reward_item_num + this.currentTradeNum * this._exchangeItemVO.exchangeItemMasterVO.reward_item_count > this._exchangeItemVO.reward_item_limit_quantity;
		}

		private void returnCallback()
		{
			// Going through the list scene's Load fetches the exchange items from the proxy again
			// before that scene opens.
			ExchangeItemListSceneController.Load(this._npcCode);
		}

		private string GetNpcSerif()
		{
			string result = string.Empty;
			// Codes other than 102, 104 and 107 leave the speech empty.
			switch (this._npcCode)
			{
			case 102:
				result = "ほう！ワシにこれをくれるというのじゃな？\n褒美をうまく活用するんじゃぞ。";
				break;
			case 104:
				result = "アイテムを交換するかい？\nお前さんの役に立つといいがなぁ。";
				break;
			case 107:
				result = "この分霊を合わせ、御霊といたします。\nあなたの力となりますように。";
				break;
			}
			return result;
		}

		private Texture GetNpcTexture()
		{
			Texture result = null;
			// The texture slots are assigned per code: 104 uses index 0, 102 uses index 1 and 107
			// uses index 2. Any other code gives a null texture.
			switch (this._npcCode)
			{
			case 102:
				result = this._npcTexture[1];
				break;
			case 104:
				result = this._npcTexture[0];
				break;
			case 107:
				result = this._npcTexture[2];
				break;
			}
			return result;
		}
	}
}
