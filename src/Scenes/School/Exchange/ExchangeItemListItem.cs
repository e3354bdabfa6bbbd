/*
 * One row of the exchange list, filled from an ExchangeItemVO each time the table view updates it.
 * UpdateContent picks the row background by NPC and sets the names, counts and icons. It shows
 * either a mark for an achieved offer or the number of items still missing. It also rebinds the
 * click to open the detail scene for that offer and its NPC.
 */
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Exchange
{
	[RequireComponent(typeof(Button))]
	public class ExchangeItemListItem : TableViewCell<ExchangeItemVO>
	{
		private ExchangeItemVO _exchangeItemVO;
		private ExchangeItemMasterVO _exchangeItemMasterVO;
		[SerializeField]
		private Button _button;
		[SerializeField]
		private Text _exchangeTitleNameText;
		[SerializeField]
		private GameObject _exclamationGO;
		[SerializeField]
		private GameObject _requireNumGO;
		[SerializeField]
		private Text _requireNumText;
		[SerializeField]
		private Text _rewardNameText;
		[SerializeField]
		private Text _requireItemNumText;
		[SerializeField]
		private Text _rewardItemNumText;
		[SerializeField]
		private ItemIcon _requireIcon;
		[SerializeField]
		private ItemIcon _rewardIcon;
		[SerializeField]
		private Sprite[] _listBarImage;

		public ExchangeItemVO exchangeItemVO
		{
			get
			{
				return this._exchangeItemVO;
			}
		}

		public ExchangeItemMasterVO exchangeItemMasterVO
		{
			get
			{
				return this._exchangeItemMasterVO;
			}
		}

		public override void UpdateContent(ExchangeItemVO vo)
		{
			this._exchangeItemVO = vo;
			this._exchangeItemMasterVO = vo.exchangeItemMasterVO;
			base.GetComponent<Image>().sprite = this.GetListBarSprite();
			this._exchangeTitleNameText.text = this._exchangeItemMasterVO.title;
			this._rewardNameText.text = this._exchangeItemVO.exchange_reward_item_name;
			this._requireItemNumText.text = this._exchangeItemMasterVO.require_count.ToString();
			this._rewardItemNumText.text = this._exchangeItemMasterVO.reward_item_count.ToString();
			this._requireIcon.SetItemIcon(this._exchangeItemVO.exchange_require_item_icon_path, this._exchangeItemVO.exchange_require_item_rarity);
			this._rewardIcon.SetItemIcon(this._exchangeItemVO.exchange_reward_item_icon_path, this._exchangeItemVO.exchange_reward_item_rarity);
			if (this._exchangeItemVO.achieved)
			{
				this._exclamationGO.SetActive(true);
				this._requireNumGO.SetActive(false);
			}
			else
			{
				this._exclamationGO.SetActive(false);
				this._requireNumGO.SetActive(true);
				// Shows how many required items are still missing; for example, a require_count of
				// 10 with 7 held shows 3.
				this._requireNumText.text = (this._exchangeItemMasterVO.require_count - this._exchangeItemVO.has_require_item_num).ToString();
			}
			// Listeners are cleared first because the same cell is updated with different offers;
			// otherwise one click would run every listener added so far.
			this._button.onClick.RemoveAllListeners();
			this._button.onClick.AddListener(delegate
			{
				// npc_codes must hold a single integer, or int.Parse throws.
				ExchangeItemDetailSceneController.Load(this._exchangeItemVO, int.Parse(this._exchangeItemMasterVO.npc_codes));
			});
		}

		private Sprite GetListBarSprite()
		{
			Sprite result = null;
			// Codes 104 and 107 share slot 0 and 102 uses slot 1; any other code leaves the sprite
			// null.
			int npcCode = int.Parse(this._exchangeItemMasterVO.npc_codes);
			switch (npcCode)
			{
			case 102:
				result = this._listBarImage[1];
				break;
			case 104:
			case 107:
				result = this._listBarImage[0];
				break;
			}
			return result;
		}
	}
}
