/*
 * Shows the enemy catalog as a paged grid of list items, 16 per page, with a region filter and a
 * claim-all-rewards action. Load fetches the catalog from the proxy and then opens the scene,
 * which receives the list through Initialize. Each time the scene is entered, and after paging,
 * filtering or claiming rewards, SetData refreshes the badges and paging controls and restarts a
 * coroutine that rebuilds the current page. That coroutine sorts, filters and slices the entries
 * into shared lists, and each item checks those lists again after its icon loads. Icon textures
 * are cached by path in assetBundleNameToAssetMap, so a later rebuild skips loading for paths
 * already stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;
using Jalriren.UI;
using Scenes.School.EnemyCatalog;

namespace Jalriren.SceneController {
    public class EnemyCatalogListSceneController : SceneControllerBase {

        #region Static Methods

        /// <summary>
        /// Requests the catalog first and opens the scene only inside the proxy callback, so both
        /// scene callbacks capture the fetched list; a null onclickBackCallBack leaves the scene's
        /// default back behaviour in place.
        /// </summary>
        public static void Load(Action onclickBackCallBack = null) {
            App.proxy.enemyCatalogProxy.Load(null, (enemyCatalogVOs) => {
                SceneLoader.Instance.LoadSceneAsync(
                    "EnemyCatalogListSceneController",
                    (controller) => { // Manifest更新待ち
                        var ctrl = controller as EnemyCatalogListSceneController;
                        ctrl.BuildLoadAsseBundleNameList(enemyCatalogVOs);
                    },
                    (controller) => { // Manifest更新済みの状態でsceneが復帰
                        var ctrl = controller as EnemyCatalogListSceneController;
                        ctrl.Initialize(enemyCatalogVOs, onclickBackCallBack);
                    },
                    true);
            });
        }
        #endregion

        #region Fields, Properties

        /// <summary>
        /// Items per page, also the divisor for page counts and offsets, e.g. page index 2 starts
        /// at entry 32.
        /// </summary>
        private const int PAGE_SIZE = 16;

        private List<EnemyCatalogVO> _enemyCatalogVOs;

        public List<EnemyCatalogVO> enemyCatalogVOs {
            get {
                return _enemyCatalogVOs;
            }
        }

        /// <summary>
        /// Distinct region names from all entries, offered as the filter choices.
        /// </summary>
        private List<string> _openRegionNames = new List<string>();

        public List<string> openRegionNames {
            get {
                return _openRegionNames;
            }
        }

        /// <summary>
        /// Zero-based index of the shown page; reset to 0 whenever a filter is applied.
        /// </summary>
        private int _page;

        /// <summary>
        /// Selected filter region; its initial value doubles as the show-everything marker compared
        /// in InstantiateEnemyCatalogsListItems, and Awake binds it to _filterText.
        /// </summary>
        private ReactiveProperty<string> _currentDisplayRegionName = new ReactiveProperty<string>("全て表示");

        /// <summary>
        /// Entries passing the current filter, in display order; rebuilt on every list rebuild and
        /// used for the page count and the right-arrow check.
        /// </summary>
        private List<EnemyCatalogVO> _currentFilterEnemyCatalogVOs = new List<EnemyCatalogVO>();

        /// <summary>
        /// Entries of the current page only; an icon load that finishes after this list has changed
        /// drops its item.
        /// </summary>
        private List<EnemyCatalogVO> _currentPagedEnemyCatalogVOs = new List<EnemyCatalogVO>();

        public override string sceneName {
            get {
                return "EnemyCatalogListSceneController";
            }
        }

        public override string explainText {
            get {
                return string.Empty;
            }
        }

        [SerializeField]
        private Text _totalPageNum;

        [SerializeField]
        private Text _filterText;

        [SerializeField]
        private GameObject _enemyCatalogsListGO;
        [SerializeField]
        private GameObject _enemyCatalogsListItemPrefab;
        [SerializeField]
        private GameObject _enemyCatalogFilterWindowPrefab;

        [SerializeField]
        private GameObject _rewardableTextGO;

        [SerializeField]
        private GameObject _exclamationGO;

        [SerializeField]
        private Button _allRewardsButton;

        [SerializeField]
        private Button _rightArrowButton;
        [SerializeField]
        private Button _leftArrowButton;

        [SerializeField]
        private Swipe _swipe;

        /// <summary>
        /// The running page-build coroutine, kept so the next SetData can stop it before starting
        /// another.
        /// </summary>
        private IEnumerator _currentIEnumerator;

        #endregion
        #region Unity methods

        protected override void Awake() {
            base.Awake();

            // Swiping right goes back a page and swiping left goes forward, like turning pages.
            _swipe.onSwipeRight = () => {
                OnClickArrowButton(false);
            };
            _swipe.onSwipeLeft = () => {
                OnClickArrowButton(true);
            };

            _currentDisplayRegionName.SubscribeToText(_filterText);

            // Rebuilds the list on every entry into the scene, so _enemyCatalogVOs must already be
            // set by Initialize.
            onBeforeEnter += () => {
                SetData();
            };
        }
        #endregion

        #region Public methods

        public void Initialize(List<EnemyCatalogVO> enemyCatalogVOs, Action onClickBackCallBack = null) {
            _enemyCatalogVOs = enemyCatalogVOs;

            // フィルター用リージョンリスト
            _openRegionNames.Clear();
            // Keeps first-seen order and skips duplicates, e.g. entries with regions [A, B] and
            // [B, C] give [A, B, C].
            _enemyCatalogVOs.ForEach(vo => {
                vo.region_names.ForEach(name => {
                    if (!_openRegionNames.Contains(name)) {
                        _openRegionNames.Add(name);
                    }
                });
            });

            // もどるボタンのコールバックを設定
            if (onClickBackCallBack != null) {
                // Only replaced when a callback is given, so Load() without arguments keeps the
                // base default.
                onReturnButtonClickDefault = onClickBackCallBack;
            }
        }

        public void UpdateEnemyCatalogVO(EnemyCatalogVO enemyCatalogVO) {
            // filterRegionはサーバーからではなく参照リストを使用するため
            for (int i = 0; i < _enemyCatalogVOs.Count; i++) {
                if (_enemyCatalogVOs[i].id == enemyCatalogVO.id) {
                    var current_regions = _enemyCatalogVOs[i].region_names;
                    _enemyCatalogVOs[i] = enemyCatalogVO;
                    _enemyCatalogVOs[i].region_names = current_regions;
                }
            }
        }
        #endregion

        #region Private methods
        void SetData() {
            int total = _enemyCatalogVOs.Count;
            int rewardable = _enemyCatalogVOs.Count(enemyCatalogVO => enemyCatalogVO.rewardable);
            _rewardableTextGO.SetActive(rewardable > 0);
            _exclamationGO.SetActive(rewardable > 0);

            // StartCoroutine runs the new coroutine synchronously up to its first yield, so the
            // filter and page lists are rebuilt before the page label and arrows below are
            // computed.
            if (_currentIEnumerator != null) StopCoroutine(_currentIEnumerator);
            _currentIEnumerator = InstantiateEnemyCatalogsListItems();
            StartCoroutine(_currentIEnumerator);

            _allRewardsButton.interactable = _enemyCatalogVOs.Count(enemyCatalogVO => enemyCatalogVO.rewardable) > 0;

            // Page count is (n - 1) / 16 + 1 with integer division: 33 entries give 32 / 16 + 1 =
            // 3 pages, and 0 entries give 0 + 1 = 1, so the label reads "1 /1".
            _totalPageNum.text = (_page + 1).ToString() + " /" + ((_currentFilterEnemyCatalogVOs.Count - 1) / PAGE_SIZE + 1);

            // Right is enabled while a later page exists: with 20 entries, page 0 < 19 / 16 = 1 is
            // true, but page 1 < 1 is false.
            _rightArrowButton.interactable = _page < (_currentFilterEnemyCatalogVOs.Count - 1) / PAGE_SIZE;
            _leftArrowButton.interactable = _page > 0;
        }

        IEnumerator InstantiateEnemyCatalogsListItems() {
            CleanListItems();
            // OrderByDescending re-sorts the already ordered sequence, but LINQ sorting is stable,
            // so rewardable entries come first and each group keeps its sort_order.
            var sortedEnemyCatalogVOs = _enemyCatalogVOs.OrderBy(vo => vo.sort_order).OrderByDescending(vo => vo.rewardable);

            _currentFilterEnemyCatalogVOs = sortedEnemyCatalogVOs.Where(vo => {
                return _currentDisplayRegionName.Value == "全て表示" || vo.region_names.Contains(_currentDisplayRegionName.Value);
            }).ToList();

            // Skip and Take slice out the page; a page index past the end yields an empty list
            // rather than failing.
            int offset = PAGE_SIZE * _page;
            _currentPagedEnemyCatalogVOs = _currentFilterEnemyCatalogVOs.Skip(offset).Take(PAGE_SIZE).ToList();

            foreach (var vo in _currentPagedEnemyCatalogVOs) {
                // Items are loaded and added one after another, so they appear in order as each
                // icon becomes ready.
                yield return InstantiateEnemyCatalogsListItem(vo);
            }
        }

        IEnumerator InstantiateEnemyCatalogsListItem(EnemyCatalogVO enemyCatalogVO) {
            yield return LoadAssetBundleAsync(enemyCatalogVO.monster_small_icon_path);
            // The page or filter may have changed while the icon was loading; an entry no longer
            // on the current page gets no item.
            if (!_currentPagedEnemyCatalogVOs.Contains(enemyCatalogVO)) {
                yield break;
            }
            var listItem = Instantiate(_enemyCatalogsListItemPrefab).transform;
            var listItemScript = listItem.GetComponent<EnemyCatalogsListItem>();

            listItemScript.SetData(enemyCatalogVO, (Texture2D)assetBundleNameToAssetMap[enemyCatalogVO.monster_small_icon_path]);
            listItemScript.onButtonClick = OnClickEnemyCatalogsListItem;

            // Passing false keeps the prefab's local layout under the list container instead of
            // its world position.
            listItem.SetParent(_enemyCatalogsListGO.transform, false);
        }

        void OnClickEnemyCatalogsListItem(EnemyCatalogVO enemyCatalogVO) {
            EnemyCatalogDetailSceneController.Load(enemyCatalogVO);
        }

        public void OnClickGainAllRewards() {
            YesNoWindow window = YesNoWindow.Build("確認", "表示されている手配書の報酬をすべて受け取りますか？\n\n\n<size=19><color=red>※上限を超えてしまうアイテムは消えてしまいます。</color></size>", GainAllRewards, null, "はい", "いいえ");
            WindowManager.OpenWithModal(window, true);
        }

        void GainAllRewards() {
            // Takes every rewardable entry in the full catalog, regardless of the current filter
            // or page.
            List<int> ids = _enemyCatalogVOs.Where(vo => vo.rewardable).Select(vo => vo.id).ToList();
            App.proxy.enemyCatalogProxy.GainAllRewards(ids, (enemyCatalogVOs) => {
                var window = ConfirmWindow.Build("確認", "報酬を受け取りました", null, "閉じる");

                // Merges the returned entries, which keep their local region names, before SetData
                // refreshes the badges and the list.
                for (int i = 0; i < enemyCatalogVOs.Count; i++) {
                    UpdateEnemyCatalogVO(enemyCatalogVOs[i]);
                }
                SetData();
                WindowManager.OpenWithModal(window, true);
            });
        }

        public void OnClickFilterButton() {
            var filterWindow = Instantiate(_enemyCatalogFilterWindowPrefab).GetComponent<EnemyCatalogFilterWindow>();
            filterWindow.Initialize(_openRegionNames, _enemyCatalogVOs, ApplyFilter);
            WindowManager.OpenWithModal(filterWindow, true);
        }

        void ApplyFilter(string regionName) {
            _currentDisplayRegionName.Value = regionName;
            // Goes back to the first page, since the old page index may lie beyond the end of the
            // newly filtered list.
            _page = 0;
            SetData();
        }

        protected override void OnQuitCompleteLocal() {
            Dispose();
        }

        void CleanListItems() {
            // Destroy is deferred to the end of the frame, so the children stay in place while
            // they are enumerated; each child needs an EnemyCatalogsListItem component.
            foreach (Transform listItem in _enemyCatalogsListGO.transform) {
                listItem.GetComponent<EnemyCatalogsListItem>().Dispose();
            }
        }

        public void OnClickArrowButton(bool isRight) {
            if (isRight) {
                // Moves right only if entries exist beyond the current page: with 20 entries, page
                // 0 checks 20 > 16 and advances, while page 1 checks 20 > 32 and stays.
                if (_currentFilterEnemyCatalogVOs.Count > (_page + 1) * PAGE_SIZE) {
                    _page++;
                    SetData();
                }
            } else {
                if (_page > 0) {
                    _page--;
                    SetData();
                }
            }
        }

        public override void Dispose() {
            CleanListItems();
            _currentFilterEnemyCatalogVOs.Clear();
            _currentPagedEnemyCatalogVOs.Clear();
            base.Dispose();
        }

        #endregion

        #region AssetBundle

        private IEnumerator LoadAssetBundleAsync(string path) {
            // Paths already in the cache skip loading entirely, so paging back reuses the stored
            // texture.
            if (assetBundleNameToAssetMap.Keys.Contains(path)) {
                yield break;
            }
            AssetBundleVO assetBundleVO;
            var found = AssetBundleManager.FindVO(path, out assetBundleVO);
            if (!found) {
                // A path with no bundle entry is logged and never enters the cache.
                Debug.logger.LogError("Error", "not found asset bundle: " + path);
                yield break;
            }

            AssetBundleLoadAssetOperation op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
            yield return StartCoroutine(op);

            // An operation that hasn't finished leaves nothing in the cache.
            if (!op.IsDone()) {
                yield break;
            }
            var tex = op.GetAsset<Texture2D>();
            // Checked again because another item's load for the same path may have finished during
            // the yield; the first texture stored is the one kept.
            if (!assetBundleNameToAssetMap.Keys.Contains(path)) {
                assetBundleNameToAssetMap[path] = tex;
            }

            AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
        }

        public void BuildLoadAsseBundleNameList(List<EnemyCatalogVO> enemyCatalogVOs) {
        }
        #endregion
    }
}
