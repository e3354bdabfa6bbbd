/*
 * Fills a modal detail panel for one raid boss from a MatchingVO: icon, boss name, required item
 * with owned count, player lamps and a list of drop item names. Initialize must run first, because
 * it stores the VO, lamp textures and drop type that SetRequireItem and InstantiateDropItemTexts
 * then read. The drop type chooses the layout. Type 1 hides the required-item block. Types 0 and 1
 * list only drops of that type, while any other value lists every drop with recruiter-only or
 * participant-only tags. Dispose releases the state and destroys the window object.
 */
using System.Collections.Generic;
using Jalriren.VO;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;

namespace Jalriren.SceneController
{
	public class RaidBossDetailWindow : WindowBase
	{
		private MatchingVO _matchingVO;
		private MatchingVO matchingVO { get { return _matchingVO; } }

		[SerializeField] private RawImage _iconImage;
		[SerializeField] private Text _bossNameText;

		[SerializeField] private GameObject _textListItemPrefab;
		[SerializeField] private Transform _dropItemListParent;

		[SerializeField] private GameObject _requirePlayerGO;
		[SerializeField] private GameObject _requireItemGO;
		[SerializeField] private Text _requireItemNameText;
		[SerializeField] private Text _haveNumValue;
		[SerializeField] private Text _requireNumValue;
		[SerializeField] private Text _conditionDescription;
		[SerializeField] private GameObject _descriptionGO;

		[SerializeField] private UI.RequirePlayerLamps _requirePlayerLamps;
		private Texture2D[] _lampTextures;		
		private int _dropType;
		/// <summary>
		/// Codes that already have a row, so an item listed several times in drop_items (for
		/// example once per drop type) gets one row only.
		/// </summary>
		private List<int> _createdItemCodes = new List<int>();

		/// <summary>
		/// The caller passes a drop type; the recruit list passes 0, so there the required item
		/// stays visible and only type-0 drops are listed.
		/// </summary>
		public void Initialize(MatchingVO matchingVO, Texture2D iconTexture, Texture2D[] lampTextures, int dropType)
		{
			_matchingVO = matchingVO;
			_lampTextures = lampTextures;
			_dropType = dropType;

			_iconImage.texture = iconTexture;
			_bossNameText.text = matchingVO.enemyUnitVO.name;

			SetRequireItem();
			_requirePlayerLamps.InstantiatePlayerLamps(matchingVO, 0, _lampTextures);

			InstantiateDropItemTexts();
		}

		private void SetRequireItem()
		{
			_conditionDescription.text = string.Empty;

			// With type 1 the item and description blocks are hidden, and the lamp block is moved
			// up to the fixed anchored position to fill the space.
			if (_dropType == 1)
			{
				_requireItemGO.SetActive(false);
				_descriptionGO.SetActive(false);
				(_requirePlayerGO.transform as RectTransform).anchoredPosition = new Vector2(20f, -40f);
			}
			else
			{
				// Whenever an upper item is set, it takes precedence and the owned count comes
				// from have_require_upper_item_num. It is tinted without comparing counts, because
				// it replaces a normal item the player lacks.
				var isUpperItem = matchingVO.enemyPopVO.require_upper_item != null;
				var itemVO = isUpperItem ? matchingVO.enemyPopVO.require_upper_item : matchingVO.enemyPopVO.require_item;
				_requireItemNameText.text = itemVO.name;
				_requireNumValue.text = "/" + itemVO.num.ToString();

				if (isUpperItem)
				{
					_haveNumValue.text = matchingVO.have_require_upper_item_num.ToString();
					_requireItemNameText.color = _haveNumValue.color = Utils.ConvertHexToColor(0xAAFFA6FF);
					_conditionDescription.text = "募集に必要なアイテムが足りないため、\n上位のアイテムが使用されます。";
				}
				else
				{
					_haveNumValue.text = matchingVO.have_require_item_num.ToString();

					// For example, needing 3 while having 2 gives red text and the shortage
					// notice, while having 3 or more gives white text and an empty description.
					if (matchingVO.have_require_item_num < itemVO.num)
					{
						_requireItemNameText.color = _haveNumValue.color = Utils.ConvertHexToColor(0xFF4E4EFF);
						_conditionDescription.text = "募集に必要なアイテムが足りません。";
					}
					else
					{
						_requireItemNameText.color = _haveNumValue.color = Color.white;
					}
				}

				_descriptionGO.SetActive(true);
			}
		}

		private void InstantiateDropItemTexts()
		{
			ClearDropItems();

			var itemVOList = _matchingVO.enemyPopVO.drop_items;

			// Types other than 0 and 1 merge both drop pools into one list of rows, deduplicated
			// by item code.
			if (this._dropType != 0 && this._dropType != 1)
			{
				foreach (var vo in itemVOList)
				{
					if (_createdItemCodes.Contains(vo.code)) continue;
					var transform = Instantiate(_textListItemPrefab).transform;
					transform.SetParent(_dropItemListParent, false);

					var itemTextObj = transform.FindDeep("ItemNameText", true);
					var itemText = itemTextObj.GetComponent<Text>();
					itemText.text = vo.name;

					var weekBonusIcon = transform.FindDeep("WeekBonusIcon", true);
					// The bonus icon shows when any entry with this code has the weekday-bonus
					// flag, whatever its drop type.
					weekBonusIcon.SetActive(itemVOList.Count(itemVO => itemVO.is_wday_bonus && itemVO.code == vo.code) > 0);

					if (vo.item_type == 0)
					{
						// An item_type 0 row gets the green recruiter-only tag only when no entry
						// with the same code has drop_type 1.
						if (itemVOList.Count(itemVO => itemVO.drop_type == 1 && itemVO.code == vo.code) == 0)
						{
							itemText.color = Color.green;
							itemText.text += "(募集者のみ)";
						}
					}
					else
					{
						// Any other item_type gets the participant-only tag only when no entry
						// with the same code has drop_type 0.
						if (itemVOList.Count(itemVO => itemVO.drop_type == 0 && itemVO.code == vo.code) == 0)
						{
							itemText.text += "(参加者のみ)";
						}
					}

					_createdItemCodes.Add(vo.code);
				}
			}
			else
			{
				foreach (var vo in itemVOList)
				{
					// Entries of the other drop type are skipped, so only the requested pool
					// appears.
					if (_createdItemCodes.Contains(vo.code) || vo.drop_type != this._dropType) continue;
					var transform = Instantiate(_textListItemPrefab).transform;
					transform.SetParent(_dropItemListParent, false);

					var itemTextObj = transform.FindDeep("ItemNameText", true);
					var itemText = itemTextObj.GetComponent<Text>();
					itemText.text = vo.name;

					var weekBonusIcon = transform.FindDeep("WeekBonusIcon", true);
					// Unlike the merged branch, the bonus flag counts only when it is on an entry
					// of the same drop type.
					weekBonusIcon.SetActive(itemVOList.Count(itemVO => itemVO.is_wday_bonus && itemVO.code == vo.code && itemVO.drop_type == vo.drop_type) > 0);

					_createdItemCodes.Add(vo.code);
				}
			}
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame, so old rows are gone before the
		/// next frame renders.
		/// </summary>
		private void ClearDropItems()
		{
			foreach (Transform child in _dropItemListParent.transform)
			{
				Destroy(child.gameObject);
			}
		}

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			_matchingVO = null;
			_lampTextures = null;
			_createdItemCodes.Clear();
			_createdItemCodes = null;
			Destroy(gameObject);
		}
	}
}
