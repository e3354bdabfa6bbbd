/*
 * Builds the crib notes window from App.core.cribCategoryVOList. Each category becomes a
 * CribNotesCategory placed under the tag content for its category number, with its items after it.
 * Categories and items report back through two callbacks that update the information and
 * description texts; the description callback also keeps a single cursor visible. Closing clears
 * all effects before the close animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using System.Collections.Generic;
using Jalriren.Effect;
using Jalriren.VO;
using Jalriren.Core;

namespace Scenes.School.CribNotes
{
	public class CribNotesWindow : WindowBase
	{
		[SerializeField]
		GameObject CategoryPrefab;

		[SerializeField]
		Text InformationText;
		
		[SerializeField]
		Text DescriptionText;
		
		[SerializeField]
		List<GameObject> TagContents;

		[SerializeField]
		List<GameObject> TagScrollView;
		
		GameObject _currentCursor;
		
		// Use this for initialization
		public void Initialize()
		{
			foreach (var cribCategoryVO in App.core.cribCategoryVOList)
			{
				createCategory(cribCategoryVO);
			}
		}
		
		/// <summary>
		/// 解説カテゴリ生成
		/// </summary>
		private void createCategory(CribCategoryVO ccVO)
		{
			// category is 1-based, so category 1 uses TagContents[0]; a value outside the list
			// makes the indexer throw.
			int index = ccVO.category - 1;

			CribNotesCategory category = Instantiate(CategoryPrefab).GetComponent<CribNotesCategory>();
			category.Initialize(TagContents[index].GetComponent<ToggleGroup>(),ccVO.title, ccVO.content, OnUpdateInformationText, OnUpdateDescriptionText);
			// The category is parented before its items, so its items follow it in sibling order.
			category.gameObject.transform.SetParent(TagContents[index].transform, false);
			List<CribNotesItem> items = category.CreateItems(ccVO.cribVOList,OnUpdateDescriptionText);
			foreach(CribNotesItem item in items)
			{
				item.gameObject.transform.SetParent(TagContents[index].transform, false);
			}
		}
		
		protected override void Dispose()
		{
			base.Dispose();
			DestroyObject(this.gameObject);
		}

		private void OnUpdateInformationText(string text)
		{
			this.InformationText.text = text;
		}
		
		private void OnUpdateDescriptionText(GameObject cursor, string text)
		{
			// Only a different cursor changes anything: the previous cursor is hidden, the new one
			// shown and the text replaced. Choosing the current entry again does nothing.
			if(_currentCursor != cursor)
			{
				if(_currentCursor != null)
				{
					_currentCursor.SetActive(false);
				}
				_currentCursor = cursor;
				_currentCursor.SetActive
					(true);
				this.DescriptionText.text = text;
			}

		}

		public void OnClickCloseButton()
		{
			EffectManager.ClearAllEffects();
			AnimationClose();
		}
	}
}
