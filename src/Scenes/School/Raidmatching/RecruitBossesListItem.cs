/*
 * Fills one reusable row of the recruit boss list from a PopBossesListItemVO: boss name and icon,
 * whether others are recruiting, a reward summary, required item counts and player lamps.
 * UpdateContent stores the VO and rewrites each text, color and button field, so a recycled cell
 * does not keep values from a previous boss. A row whose owned required item count is short is
 * greyed and its button disabled. Otherwise tapping the row calls the VO's onClick, and the detail
 * button calls onClickDetailButton.
 */
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Raidmatching
{
	public class RecruitBossesListItem : TableViewCell<PopBossesListItemVO>
	{
		[SerializeField] private RequirePlayerLamps _requirePlayerLamps;
		[SerializeField] private Button _button;
		[SerializeField] private Image _back;
		[SerializeField] private RawImage _iconImage;
		[SerializeField] private Text _bossNameText;
		[SerializeField] private Text _rewardItemText;

		[SerializeField] private GameObject _lackItemTextGO;
		[SerializeField] private Text _requireItemNameText;
		[SerializeField] private Text _haveNumValue;
		[SerializeField] private Text _requireNumValue;
		[SerializeField] private Text _otherRecruitNumText;

		private PopBossesListItemVO _popBossesListItemVO;
		public PopBossesListItemVO popBossesListItemVO { get { return _popBossesListItemVO; } }
		public MatchingVO matchingVO { get { return _popBossesListItemVO.matchingVO; } }

		/// <summary>
		/// Background tints for rows that can and cannot be recruited, converted through
		/// Utils.ConvertHexToColor.
		/// </summary>
		private const uint ENABLE_COLOR = 0xE2AF69FF;
		private const uint DISABLE_COLOR = 0x9C8E7CFF;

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

            // Old listeners are removed first, so a reused cell does not also fire the handlers of
            // rows it showed before.
            _button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(() =>
			{
				_popBossesListItemVO.onClick(_popBossesListItemVO.matchingVO);
			});

			// With no drops the reward text is cleared, so a recycled cell does not keep the
			// previous boss's reward.
			if (matchingVO.enemyPopVO.drop_items.Count > 0)
			{
				// For example, a single drop "A" shows "A", while three drops show "A...他" and
				// name only the first.
				if (matchingVO.enemyPopVO.drop_items.Count == 1)
				{
					_rewardItemText.text = matchingVO.enemyPopVO.drop_items[0].name;
				}
				else
				{
					_rewardItemText.text = matchingVO.enemyPopVO.drop_items[0].name + "...他";
				}
			}
			else
			{
				_rewardItemText.text = string.Empty;
			}

			SetRequireItem();
			_requirePlayerLamps.InstantiatePlayerLamps(matchingVO, 0, _popBossesListItemVO.lampTextures);
		}

		private void SetRequireItem()
		{
			_requireItemNameText.text = matchingVO.enemyPopVO.require_item.name;
			_haveNumValue.text = matchingVO.have_require_item_num.ToString();

			// Only require_item is compared, never the upper item. For example, needing 5 while
			// holding 4 paints the count red, greys the back, disables the button and shows the
			// shortage label. Holding 5 does the reverse.
			if (matchingVO.have_require_item_num < matchingVO.enemyPopVO.require_item.num)
			{
				_haveNumValue.color = Color.red;
				_back.color = Utils.ConvertHexToColor(DISABLE_COLOR);
				_button.enabled = false;
				_lackItemTextGO.SetActive(true);
			}
			else
			{
				_haveNumValue.color = Color.white;
				_back.color = Utils.ConvertHexToColor(ENABLE_COLOR);
				_button.enabled = true;
				_lackItemTextGO.SetActive(false);
			}

			_requireNumValue.text = "/" + matchingVO.enemyPopVO.require_item.num.ToString();
		}

		/// <summary>
		/// Passes the row's cached icon texture along, so the detail window reuses it instead of
		/// looking it up again.
		/// </summary>
		public void OnClickDetailButton()
		{
			_popBossesListItemVO.onClickDetailButton(_popBossesListItemVO.matchingVO, _popBossesListItemVO.iconTexture);
		}

		/// <summary>
		/// Listeners are removed so no click can reach the released VO before the object is
		/// destroyed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			_popBossesListItemVO = null;
            _button.onClick.RemoveAllListeners();
			Destroy(gameObject);
		}
	}
}
