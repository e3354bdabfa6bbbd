/*
 * Base controller for the tabbed owned-items list. Items from the bag and from the important-item
 * store are grouped by tab_type into five tabs, each with its own scroll view. Each group is
 * filtered by GetDefaultFilter and sorted by the current sort type. Tab buttons, the page
 * indicator and the carousel are wired together in Awake so the selected tab and the visible page
 * stay in step. UpdateScrollViews rebuilds all five lists. It runs before the scene is entered and
 * after every sort change. Subclasses react to row taps through the two virtual callbacks and can
 * widen the filter.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Scenes.ItemMenu.ItemsList;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController {
    /// <summary>
    /// 所持しているアイテム一覧
    /// </summary>
    public class ItemListSceneControllerBase : SceneControllerBase{
        [SerializeField]
        private CarouselRect _itemsCarouselRect;
        [SerializeField]
        private UIIndicator _uiIndicator;
        [SerializeField]
        private ItemsListScrollView _strengtheningsScrollView;
        [SerializeField]
        private ItemsListScrollView _skillsScrollView;
        [SerializeField]
        private ItemsListScrollView _deliveriesScrollView;
        [SerializeField]
        private ItemsListScrollView _materialsScrollView;
        [SerializeField]
        private ItemsListScrollView _etcsScrollView;
        [SerializeField]
        private GameObject _selectedItemTabGO;
        [SerializeField]
        private ItemSortButton _itemSortButton;

        protected List<ItemsListItemVO> _strengtheningsListItemVOs = new List<ItemsListItemVO>();
        protected List<ItemsListItemVO> _skillsListItemVOs = new List<ItemsListItemVO>();
        protected List<ItemsListItemVO> _deliveriesListItemVOs = new List<ItemsListItemVO>();
        protected List<ItemsListItemVO> _materialsListItemVOs = new List<ItemsListItemVO>();
        protected List<ItemsListItemVO> _etcsListItemVOs = new List<ItemsListItemVO>();
        /// <summary>
        /// This field is not read or written in the shown members.
        /// </summary>
        private int _currentItemIndex = 0;

        /// <summary>
        /// Starts at the default sort type. OnClickSortTypeButtonCallBack replaces it, and
        /// BuildItemVOs applies it to every tab.
        /// </summary>
        private int _currentSortType = ItemSortWindow.SORT_TYPE_DEFAULT;

        protected override void Awake()
        {
            base.Awake();
            // Each child of the tab group is mapped by position to the carousel page with the same
            // index.
            for (int index = 0; index < _selectedItemTabGO.transform.childCount; index++)
            {
                // The loop variable is copied so each lambda keeps its own index. Without the
                // copy, every tab would scroll to the final value of index.
                int tmpIndex = index;
                _selectedItemTabGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction =
                () => {
                    MoveToOptionalIndex(tmpIndex);
                };
            }

            // This is the reverse direction: swiping the carousel to a page selects the matching
            // tab.
            _uiIndicator.onChangeCurrentPage = (int page) => {
                _selectedItemTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
            };

            _itemSortButton.Initialize(OnClickSortTypeButtonCallBack);
            // The lists are rebuilt on every scene entry, so they reflect the current bag and
            // important items.
            onBeforeEnter += () => {
                UpdateScrollViews();
            };
        }

        /// <summary>
        /// The five blocks map tab_type values 1, 2, 4, 5 and 6 to tab positions 0 to 4 and to
        /// their scroll views in that order. Each block does four things. It marks its tab with an
        /// exclamation icon when some item has reached its limit. It clears the old list. It
        /// replaces the field with a newly built list. It hands that list to the scroll view.
        /// </summary>
        protected void UpdateScrollViews()
        {
                List<ItemVO> itemVOs;
                // 強化リスト TabType: 1
                itemVOs = BuildItemVOs(1);
                _selectedItemTabGO.GetComponent<TabGroup>().SetExclamationIcon(0, CheckLimitQuantity(itemVOs));
                _strengtheningsListItemVOs.Clear();
                _strengtheningsListItemVOs = BuildItemsListItemVOs(itemVOs);
                _strengtheningsScrollView.Init(_strengtheningsListItemVOs);

                // スキルリスト TabType: 2
                itemVOs = BuildItemVOs(2);
                _selectedItemTabGO.GetComponent<TabGroup>().SetExclamationIcon(1, CheckLimitQuantity(itemVOs));
                _skillsListItemVOs.Clear();
                _skillsListItemVOs = BuildItemsListItemVOs(itemVOs);
                _skillsScrollView.Init(_skillsListItemVOs);

                // 配送物リスト TabType: 4
                itemVOs = BuildItemVOs(4);
                _selectedItemTabGO.GetComponent<TabGroup>().SetExclamationIcon(2, CheckLimitQuantity(itemVOs));
                _deliveriesListItemVOs.Clear();
                _deliveriesListItemVOs = BuildItemsListItemVOs(itemVOs);
                _deliveriesScrollView.Init(_deliveriesListItemVOs);

                // 素材TabType: 5
                itemVOs = BuildItemVOs(5);
                _selectedItemTabGO.GetComponent<TabGroup>().SetExclamationIcon(3, CheckLimitQuantity(itemVOs));
                _materialsListItemVOs.Clear();
                _materialsListItemVOs = BuildItemsListItemVOs(itemVOs);
                _materialsScrollView.Init(_materialsListItemVOs);

                // その他 TabType: 6
                itemVOs = BuildItemVOs(6);
                _selectedItemTabGO.GetComponent<TabGroup>().SetExclamationIcon(4, CheckLimitQuantity(itemVOs));
                _etcsListItemVOs.Clear();
                _etcsListItemVOs = BuildItemsListItemVOs(itemVOs);
                _etcsScrollView.Init(_etcsListItemVOs);
        }

        /// <summary>
        /// 所持アイテム一覧の項目をタップしたときのコールバック
        /// </summary>
        protected virtual void OnClickListItemCallback(ItemVO itemVO, int index) {}

        /// <summary>
        /// 所持アイテム一覧の項目をロングタップしたときのコールバック
        /// </summary>
        protected virtual void OnLongTapListItemCallback(ItemVO itemVO, int index) {}
        
        /// <summary>
        /// 所有アイテム一覧を該当のindexにスクロールする
        /// </summary>
        public void MoveToOptionalIndex(int index)
        {
            if (_itemsCarouselRect == null) return;

            _itemsCarouselRect.MoveToOptionalIndex(index);
        }
        
        /// <summary>
        /// タブを該当のindexにスクロールする
        /// </summary>
        public void SetTabSelected(int index){
            _selectedItemTabGO.GetComponent<TabGroup> ().SetOptionalTabSelected (index);
        }

        protected override void OnQuitCompleteLocal () {
            Dispose ();
        }

        public override void Dispose()
        {
            base.Dispose();
            _strengtheningsListItemVOs.Clear();
            _skillsListItemVOs.Clear();
            _deliveriesListItemVOs.Clear();
            _materialsListItemVOs.Clear();
            _etcsListItemVOs.Clear();
        }

        /// <summary>
        /// Changing the sort rebuilds all five tabs, not only the visible one.
        /// </summary>
        public void OnClickSortTypeButtonCallBack(int sortType)
        {
            _currentSortType = sortType;
            UpdateScrollViews();
        }

        /// <summary>
        /// Bag items come before important items. Both are filtered by tab_type and
        /// GetDefaultFilter before the combined list is sorted, so the sort can mix the two
        /// sources.
        /// </summary>
        private List<ItemVO> BuildItemVOs(int tabType)
        {
            var filtered = new List<ItemVO>();

            filtered.AddRange(
                GetDefaultFilter(
                    App.core.bagVO.itemVOs.Where(itemVO => itemVO.tab_type == tabType)
                        )
                );

            filtered.AddRange(
                GetDefaultFilter(
                    App.core.importantItemVOs.Where(itemVO => itemVO.tab_type == tabType)    
                )
            );
            
            return ItemSortWindow.SortBy(_currentSortType, filtered);
        }

        /// <summary>
        /// 子で行われてるフィルタに対して、デフォルトのフィルタを行う
        /// デフォルトのフィルタ => 所持アイテム一覧で表示しないものを除く
        /// </summary>
        /// <param name="currentFilter"></param>
        /// <returns></returns>
        protected virtual IEnumerable<ItemVO> GetDefaultFilter(IEnumerable<ItemVO> currentFilter)
        {
            // Items flagged is_exclusion_from_list never appear. An override that skips this base
            // call would show them.
            return currentFilter.Where(itemVO => !itemVO.is_exclusion_from_list);
        }

        /// <summary>
        /// Wraps each item in a row object whose tap and long-tap handlers call the virtual
        /// callbacks with the row's position in the sorted list.
        /// </summary>
        private List<ItemsListItemVO> BuildItemsListItemVOs(List<ItemVO> itemVOs)
        {
            var itemsListItemVOs = new List<ItemsListItemVO>();
            var index = 0;
            foreach (var itemVO in itemVOs)
            {
                ItemsListItemVO vo = new ItemsListItemVO {
                    itemVO = itemVO
                };
                // The index is copied so each closure keeps its own row number, as in Awake.
                int tmpIndex = index;
                vo.callback = (argItemVO) => { OnClickListItemCallback(argItemVO, tmpIndex); };
                vo.longTapCallback = (argItemVO) => { OnLongTapListItemCallback(argItemVO, tmpIndex); };
                itemsListItemVOs.Add(vo);
                index++;
            }
            

            return itemsListItemVOs;
        }

        /// <summary>
        /// Returns true as soon as one item has num at or above limit_quantity. For example, num 99
        /// with limit 99 returns true. Items flagged is_not_show_max_icon are skipped, and an empty
        /// list returns false.
        /// </summary>
        private bool CheckLimitQuantity(List<ItemVO> itemVOs)
        {
            foreach (var itemVO in itemVOs)
            {
                if (itemVO.is_not_show_max_icon) {
                    continue;
                }
                
                if (itemVO.num >= itemVO.limit_quantity)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
