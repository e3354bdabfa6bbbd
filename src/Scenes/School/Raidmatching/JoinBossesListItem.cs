/*
 * Draws one raid boss row from a PopBossesListItemVO and routes its buttons back through the
 * callbacks that the row model carries. UpdateContent stores the model and SetData fills every
 * widget from its matchingVO. That fill covers name, icon, other recruits, badges, reward text,
 * player lamps, the required item and the watch mark. The mark toggles the boss code in the saved
 * RaidWatchCodes list, capped at five, and both paths finish by calling onUpdateResistNum so the
 * scene's counter follows.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.Shared.RaidWatch;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Raidmatching
{
	public class JoinBossesListItem : TableViewCell<PopBossesListItemVO>
	{
		public const uint UPPER_ITEM_COLOR = 2868881151u;

		[SerializeField]
		private RequirePlayerLamps _requirePlayerLamps;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private RawImage _iconImage;

		[SerializeField]
		private Text _bossNameText;

		[SerializeField]
		private Text _rewardItemText;

		[SerializeField]
		private Text _otherRecruitNumText;

		[SerializeField]
		private Text _requireItemNameText;

		[SerializeField]
		private Text _haveNumValue;

		[SerializeField]
		private Text _requireNumValue;

		[SerializeField]
		private Button markButton;

		[SerializeField]
		private Sprite markOn;

		[SerializeField]
		private Sprite markOff;

		[SerializeField]
		private GameObject _weekBonusIconGO;

		[SerializeField]
		private GameObject _weekBonusLabelGO;

		[SerializeField]
		private ChildBlinker _badgesBlinker;

		[SerializeField]
		private GameObject _isQuestTargetGO;

		[SerializeField]
		private GameObject _isEventGO;

		private PopBossesListItemVO _popBossesListItemVO;

		public PopBossesListItemVO popBossesListItemVO
		{
			get
			{
				return _popBossesListItemVO;
			}
		}

		public MatchingVO matchingVO
		{
			get
			{
				return _popBossesListItemVO.matchingVO;
			}
		}

		public override void UpdateContent(PopBossesListItemVO popBossesListItemVO)
		{
			_popBossesListItemVO = popBossesListItemVO;
			SetData();
		}

		private void SetData()
		{
			_bossNameText.text = matchingVO.enemyUnitVO.name;
			_iconImage.texture = _popBossesListItemVO.iconTexture;
			if (matchingVO.other_recruit_num > 0)
			{
				_otherRecruitNumText.text = "有り";
				_otherRecruitNumText.color = Color.green;
			}
			else
			{
				_otherRecruitNumText.text = "無し";
				_otherRecruitNumText.color = Color.white;
			}
			// Removing old listeners first means a row filled again by another UpdateContent call
			// runs only the current model's click handler.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(delegate
			{
				_popBossesListItemVO.onClick(_popBossesListItemVO.matchingVO);
			});
			// The week-bonus icon and label are shown when at least one drop item carries
			// is_wday_bonus.
			int num = matchingVO.enemyPopVO.drop_items.Count((ItemVO itemVO) => itemVO.is_wday_bonus);
			_weekBonusIconGO.SetActive(num > 0);
			_weekBonusLabelGO.SetActive(num > 0);
			_isQuestTargetGO.SetActive(matchingVO.enemyPopVO.is_quest_target);
			_isEventGO.SetActive(matchingVO.enemyPopVO.is_event);
			_badgesBlinker.CreateBlinkSubscription();
			if (matchingVO.enemyPopVO.drop_items.Count > 0)
			{
				// The reward text names the first drop item whose code appears again with a
				// different drop_type. For example, items [X(type a), X(type b), Y] give "X...他".
				// If no item qualifies, the text stays empty.
				string text = string.Empty;
				foreach (ItemVO item in matchingVO.enemyPopVO.drop_items)
				{
					if (matchingVO.enemyPopVO.drop_items.Count((ItemVO itemVO) => itemVO.code == item.code && itemVO.drop_type != item.drop_type) > 0)
					{
						text = item.name;
						break;
					}
				}
				if (matchingVO.enemyPopVO.drop_items.Count == 1)
				{
					_rewardItemText.text = text;
				}
				else
				{
					_rewardItemText.text = text + "...他";
				}
			}
			else
			{
				_rewardItemText.text = string.Empty;
			}
			_requirePlayerLamps.InstantiatePlayerLamps(matchingVO, 0, _popBossesListItemVO.lampTextures);
			SetRequireItem();
			// The mark sprite follows the saved watch codes, so rows redrawn after a toggle keep
			// their state.
			if (SavableSingleton<RaidWatchCodes>.Instance.codes.Contains(matchingVO.enemyPopVO.code))
			{
				markButton.image.sprite = markOn;
			}
			else
			{
				markButton.image.sprite = markOff;
			}
			if (_popBossesListItemVO.onUpdateResistNum != null)
			{
				_popBossesListItemVO.onUpdateResistNum();
			}
		}

		/// <summary>
		/// Toggles this boss code in the saved watch list. Removal is always allowed. Adding stops
		/// with a notice once five codes are stored, and in that case nothing is saved and no
		/// counter update runs.
		/// </summary>
		public void OnClickResistButton()
		{
			if (SavableSingleton<RaidWatchCodes>.Instance.codes.Contains(matchingVO.enemyPopVO.code))
			{
				markButton.image.sprite = markOff;
				SavableSingleton<RaidWatchCodes>.Instance.codes.Remove(matchingVO.enemyPopVO.code);
			}
			else
			{
				if (SavableSingleton<RaidWatchCodes>.Instance.codes.Count >= 5)
				{
					ConfirmWindow confirmWindow = ConfirmWindow.Build("確認", "登録可能数は最大で5つまでとなります。", null, "閉じる");
					WindowManager.OpenWithModal(confirmWindow);
					return;
				}
				markButton.image.sprite = markOn;
				SavableSingleton<RaidWatchCodes>.Instance.codes.Add(matchingVO.enemyPopVO.code);
			}
			SavableSingleton<RaidWatchCodes>.Instance.Save();
			if (_popBossesListItemVO.onUpdateResistNum != null)
			{
				_popBossesListItemVO.onUpdateResistNum();
			}
		}

		private void SetRequireItem()
		{
			// The upper item takes precedence when present, and the held count is read from the
			// matching field. Colors follow a fixed order: an upper item always uses its own
			// color. Otherwise a second color marks a shortfall, for example 1 held against 3
			// required, and white means enough is held.
			bool flag = matchingVO.enemyPopVO.require_upper_item != null;
			ItemVO itemVO = (!flag) ? matchingVO.enemyPopVO.require_item : matchingVO.enemyPopVO.require_upper_item;
			int num = (!flag) ? matchingVO.have_require_item_num : matchingVO.have_require_upper_item_num;
			Color color;
			if (flag)
			{
				color = Jalriren.Util.Utils.ConvertHexToColor(2868881151u);
				_requireItemNameText.color = color;
				_haveNumValue.color = color;
			}
			else if (itemVO.num > num)
			{
				color = Jalriren.Util.Utils.ConvertHexToColor(4283322111u);
				_requireItemNameText.color = color;
				_haveNumValue.color = color;
			}
			else
			{
				color = Color.white;
				_requireItemNameText.color = color;
				_haveNumValue.color = color;
			}
			_requireItemNameText.text = itemVO.name;
			_haveNumValue.text = num.ToString();
			_requireNumValue.text = "/" + itemVO.num;
		}

		public void OnClickDetailButton()
		{
			_popBossesListItemVO.onClickDetailButton(_popBossesListItemVO.matchingVO, _popBossesListItemVO.iconTexture);
		}

		public override void Dispose()
		{
			// Clears the model and listeners, then destroys the row's game object, so a disposed
			// row cannot be reused.
			base.Dispose();
			_popBossesListItemVO = null;
			_button.onClick.RemoveAllListeners();
			Object.Destroy(base.gameObject);
		}
	}
}
