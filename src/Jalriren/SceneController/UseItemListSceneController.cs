/*
 * Drives the use-item scene, which shows usable items in three scroll views held in a carousel,
 * one per tab type. The tabs, the page indicator and the carousel are kept in step: selecting a
 * tab moves the carousel, and a page change selects the matching tab. On each entry, and whenever
 * the sort button reports a new sort type, all three lists are rebuilt from the bag and the
 * important items, filtered to usable items and sorted with ItemSortWindow.SortBy. Tapping an
 * entry starts the use flow, and a long press opens a detail window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.ItemMenu.ItemsList;
using Scenes.ItemMenu;

namespace Jalriren.SceneController {
    public class UseItemListSceneController : SceneControllerBase {

        [SerializeField]
        private GameObject _itemDetailWindowBasePrefab;

        [SerializeField]
        private CarouselRect _itemsCarouselRect; // ItemsListScrollViewが入っている

        [SerializeField]
        private UIIndicator _uiIndicator; // ページ

        [SerializeField]
        private ItemsListScrollView _strengtheningsScrollView;

        [SerializeField]
        private ItemsListScrollView _skillsScrollView;

        [SerializeField]
        private ItemsListScrollView _etcsScrollView;

        [SerializeField]
        private GameObject _selectedItemTabGO; // 一覧の中の3つのタブ

        [SerializeField]
        private ItemSortButton _itemSortButton;

        private int _currentItemIndex;

        /// <summary>
        /// Starts at 0, the default sort id, and is reused on every later rebuild, so the chosen
        /// order persists while this controller lives.
        /// </summary>
        private int _currentSortType;

        protected List<ItemsListItemVO> _strengtheningsListItemVOs =
                new List<ItemsListItemVO>();

        protected List<ItemsListItemVO> _skillsListItemVOs =
                new List<ItemsListItemVO>();

        protected List<ItemsListItemVO> _etcsListItemVOs =
                new List<ItemsListItemVO>();

        public override string sceneName {
            get {
                return "UseItemList";
            }
        }

        public override string explainText {
            get {
                return string.Empty;
            }
        }

        protected override void Awake() {
            base.Awake();

            // Only children that carry a SpriteChangeTab are counted, so a non-tab child doesn't
            // take a carousel index: children [tab, divider, tab] map to indices 0 and 1.
            int tmpIndex = 0;

            for(int i = 0; i < _selectedItemTabGO.transform.childCount; ++i) {
                var tmpTab = _selectedItemTabGO.transform.GetChild(i).
                    GetComponent<SpriteChangeTab>();

                if(tmpTab == null) {
                    continue;
                }

                // A per-iteration copy is captured, because a lambda that captured tmpIndex itself
                // would see its final value when invoked.
                int tmpIndex_bak = tmpIndex;
                _selectedItemTabGO.transform.GetChild(i)
                    .GetComponent<SpriteChangeTab>().onSelectedFunction = () =>
                    {
                        MoveToOptionalIndex(tmpIndex_bak);
                    };

                tmpIndex++;
            }

            // Page changes from the indicator select the matching tab, the reverse of the tab
            // handlers above.
            _uiIndicator.onChangeCurrentPage = (page) =>
            {
                _selectedItemTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
            };

            // The sort button reports the chosen sort type back through
            // OnClickSortTypeButtonCallBack.
            _itemSortButton.Initialize(OnClickSortTypeButtonCallBack);

            onBeforeEnter += () =>
            {
                // The lists are rebuilt on every entry, so they reflect the bag as it is at that
                // moment.
                UpdateScrollViews();
            };

            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("ItemMenu");
            };
        }

        private void UpdateScrollViews() {
            var tmpItemVOs = BuildItemVOs(1); // 強化アイテム一覧
            // Clear empties the previous list object before the field is pointed at the newly
            // built one.
            _strengtheningsListItemVOs.Clear();
            _strengtheningsListItemVOs = BuildItemsListItemVOs(tmpItemVOs);
            _strengtheningsScrollView.Init(_strengtheningsListItemVOs);

            tmpItemVOs = BuildItemVOs(2); // スキルアイテム一覧
            _skillsListItemVOs.Clear();
            _skillsListItemVOs = BuildItemsListItemVOs(tmpItemVOs);
            _skillsScrollView.Init(_skillsListItemVOs);

            tmpItemVOs = BuildItemVOs(6); // その他アイテム一覧
            _etcsListItemVOs.Clear();
            _etcsListItemVOs = BuildItemsListItemVOs(tmpItemVOs);
            _etcsScrollView.Init(_etcsListItemVOs);
        }

        protected virtual void OnClickListItemCallback(ItemVO itemVO, int index) {
            // Unit-targeted items go to target selection and all others go straight to the
            // player-use confirmation; both get BackButtonCallback, which reloads this scene.
            if (itemVO.usable_to_unit) {
                ItemMenuCommand.Instance.LoadSelectTarget(itemVO, null, BackButtonCallback, true);
            } else {
                ItemMenuCommand.Instance.LoadConfirmUseItemToPlayer(
                    itemVO, BackButtonCallback);
            }
        }

        private void BackButtonCallback() {
            SceneLoader.Instance.LoadSceneAsync("UseItemList");
        }

        protected virtual void OnLongTapListItemCallback(ItemVO itemVO, int index) {
            var tmpItemDetailWindow = GameObject.Instantiate(_itemDetailWindowBasePrefab)
                    .GetComponent<ItemDetailWindowBase>();
            tmpItemDetailWindow.SetData(itemVO);
            WindowManager.OpenWithModal(tmpItemDetailWindow, true);
        }

        public void MoveToOptionalIndex(int index) {
            // Does nothing when no carousel is assigned.
            if(_itemsCarouselRect == null) {
                return;
            }

            _itemsCarouselRect.MoveToOptionalIndex(index);
        }

        public void SetTabSelected(int index) {
            _selectedItemTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(index);
        }

        protected override void OnQuitCompleteLocal() {
            this.Dispose();
        }

        public override void Dispose() {
            base.Dispose();
            // The lists are emptied after the base disposal; OnQuitCompleteLocal is what calls
            // this.
            _strengtheningsListItemVOs.Clear();
            _skillsListItemVOs.Clear();
            _etcsListItemVOs.Clear();
        }

        public void OnClickSortTypeButtonCallBack(int sortType) {
            // The sort type is stored before the rebuild because BuildItemVOs reads it for all
            // three tabs.
            _currentSortType = sortType;
            UpdateScrollViews();
        }

        private List<ItemVO> BuildItemVOs(int tabType) {
            var tmpItemVOs = new List<ItemVO>();
            // Bag items come first and important items after, each limited to the requested
            // tab_type and to usable items; the combined list is then sorted as a whole.
            tmpItemVOs.AddRange(
                GetDefaultFilter(
                    App.core.bagVO.itemVOs.Where(
                        itemVO => itemVO.tab_type == tabType)));
            tmpItemVOs.AddRange(
                    GetDefaultFilter(
                           App.core.importantItemVOs.Where(
                               itemVO => itemVO.tab_type == tabType)));
            return ItemSortWindow.SortBy(_currentSortType, tmpItemVOs);
        }

        protected IEnumerable<ItemVO> GetDefaultFilter(
            IEnumerable<ItemVO> currentFilter) {
            return currentFilter.Where(itemVO => itemVO.usable);
        }

        private List<ItemsListItemVO> BuildItemsListItemVOs(
            List<ItemVO> itemVOs) {
            var tmpItemsListItemVOs = new List<ItemsListItemVO>();

            int tmpIndex = 0;

            foreach (var itemVO in itemVOs) {
                ItemsListItemVO tmpItemsListItemVO = new ItemsListItemVO();

                tmpItemsListItemVO.itemVO = itemVO;
                // Same closure copy as in Awake: each entry keeps its own position in the sorted
                // list, so the third entry always reports index 2.
                int tmpIndex_bak = tmpIndex;
                tmpItemsListItemVO.callback = (argItemVO) =>
                {
                    OnClickListItemCallback(argItemVO, tmpIndex_bak);
                };


                tmpItemsListItemVO.longTapCallback = (argItemVO) =>
                {
                    OnLongTapListItemCallback(argItemVO, tmpIndex_bak);
                };

                tmpItemsListItemVOs.Add(tmpItemsListItemVO);

                tmpIndex++;
            }

            return tmpItemsListItemVOs;
        }

        public void BuildLoadAsseBundleNameList() {
        }
    }
}
