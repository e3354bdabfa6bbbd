/*
 * Shows the items won in a summon as a scrolling list and opens a detail window for a tapped item.
 * Initialize stores the GachaResultVO and immediately builds one row per result item, wiring each
 * row's click to OnClickListItem. The scroll view is reset to the top after the list is built and
 * again in onBeforeEnter. Dispose destroys every row under the list container, and the close
 * button loads the summon introduction scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;
using Jalriren.UI;
using Scenes.SummonMenu.Gold;

namespace Jalriren.SceneController {
	public class ItemSummonResultSceneController : SceneControllerBase {
		private GachaResultVO _gachaResultVO;
	    [SerializeField]
        private GameObject _resultListScrollViewGO;
		[SerializeField]
		private GameObject _itemSummonResultListItemPrefabGO;
		[SerializeField]
		private GameObject _itemSummonResultListGO;
		[SerializeField]
		private GameObject _itemDetailWindowBasePrefab;

		[SerializeField]
		private GameObject _closeButtonGO;

		public override string sceneName
		{
			get { return "ItemSummonResult";}
		}
		public override string bgmName {
			get { return "summon"; }
		}
		public override SceneControllerBase.DisplayType displayType
		{
			get { return SceneControllerBase.DisplayType.Fullscreen; }
		}

		protected override void Awake()
		{
            base.Awake();
            onBeforeEnter += () => {
                _resultListScrollViewGO.GetComponent<ScrollRect>().verticalNormalizedPosition = 1; //スクロールバーを上に持ってくる
            };

            onEnterComplete += () => {
			};
		}

		public void Initialize(GachaResultVO gachaResultVO) {
			_gachaResultVO = gachaResultVO;
			SetListItems();
		}

		public void OnClickCloseButton() {
			SummonIntroductionSceneController.Load();
		}

		public void SetListItems() {
            // Each result item gets a prefab row. Its ItemSummonResultListItem receives the name
            // and click handler, and the nested "ItemInfo" child found by FindDeep receives the
            // item's ItemVO.
            foreach (var resultItemVO in _gachaResultVO.gachaResultItemVOList) {
                Transform itemTransform = Instantiate(_itemSummonResultListItemPrefabGO).transform;
                itemTransform.GetComponent<ItemSummonResultListItem>().SetData(resultItemVO, OnClickListItem);
                itemTransform.FindDeep("ItemInfo").GetComponent<ItemInfoGameObject>().SetData(resultItemVO.itemVO);
                // Passing false keeps the row's own local layout under the list container.
                itemTransform.SetParent(_itemSummonResultListGO.transform, false);
            }
            // verticalNormalizedPosition 1 is the top of a ScrollRect; setting it after the rows
            // are added makes the list start at its first entry.
            _resultListScrollViewGO.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
		}

		public void OnClickListItem(ItemVO itemVO) {
			// A new window instance is created on each click and shown modally through
			// WindowManager.
			var itemDetailWindow = Instantiate(_itemDetailWindowBasePrefab).GetComponent<ItemDetailWindowBase>();
			itemDetailWindow.SetData(itemVO);
			WindowManager.OpenWithModal(itemDetailWindow, true);
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public override void Dispose()
		{
			base.Dispose();
			// Destroying children while iterating the transform works because Unity's Destroy
			// defers removal until the end of the frame.
			foreach (Transform child in _itemSummonResultListGO.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}
	}
}
