/*
 * Drives the summon introduction screen: a carousel of introduction images, three tabbed summon
 * pages (gold, skill book, item), a reward-progress panel, and buttons that open confirmation
 * windows or load other scenes. Load chains three server calls (player data, the daily-free check,
 * introduction info) and then loads the scene. During that load it first collects asset bundle
 * names through BuildLoadAssetBundleNameList and then calls Initialize with the fetched data.
 * Awake caches child objects, resets the tabs to the gold page and registers an onBeforeEnter
 * handler that builds the carousel images and may open a present window. Dispose destroys the
 * objects that setIntroductionImage and SetListItems created and unhooks the indicator callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.SummonMenu.Gold;
using System.Linq;

namespace Jalriren.SceneController
{
    public class SummonIntroductionSceneController : SceneControllerBase
    {
        /// <summary>
        /// イントロダクションのScrollView.
        /// </summary>
        [SerializeField]
        protected GameObject _introductionScrollViewGO;
        /// <summary>
        /// ScrollRect.
        /// </summary>
        [SerializeField]
        private ScrollRect _scrollRect;
        /// <summary>
        /// カルーセルRect.
        /// </summary>
        [SerializeField]
        private CarouselRect _crouselRect;
        /// <summary>
        /// Indicator.
        /// </summary>
        [SerializeField]
        public UIIndicator _uiIndicator;
        /// <summary>
        /// 実行ボタン.
        /// </summary>
        [SerializeField]
        protected GameObject _execButtonGO;
        /// <summary>
        /// 選択抽選ボタン.
        /// </summary>
        [SerializeField]
        protected GameObject _selectSummonButtonGO;
        /// <summary>
        /// 召喚確認表示用ウィンドウPrefab.
        /// </summary>
        [SerializeField]
        private GameObject _itemSummonWindowPrefab;
        /// <summary>
        /// 召喚確認表示用ウィンドウPrefab.
        /// </summary>
        [SerializeField]
        private GameObject _confirmSummonWindowPrefab;

        /// <summary>
        /// Prefab for the skill book confirmation window; the single and chain skill book buttons
        /// both instantiate it, passing different summon counts.
        /// </summary>
        [SerializeField]
        private GameObject _confirmSkillBookSummonWindowPrefab;

        /// <summary>
        /// Page2のゴールドPrefab.
        /// </summary>
        [SerializeField]
        private GameObject _goldPage2GO;
        /// <summary>
        /// Page2のスキルブックPrefab.
        /// </summary>
        [SerializeField]
        private GameObject _skillBookPage2GO;
        /// <summary>
        /// Parent under which SetRewardListItem places one row per reward; its children are
        /// destroyed before each refill.
        /// </summary>
        [SerializeField]
        private GameObject _rewardListContent;
        /// <summary>
        /// Prefab for the window opened on entry when the gold present data reports a nonzero
        /// receive_item_num.
        /// </summary>
        [SerializeField]
        private GameObject _gachaPresentWindowPrefab;
        /// <summary>
        /// Reward row prefab; it must contain children named ItemIcon, UnitFaceIconSimple,
        /// RequireCount/Value, RewardName and Modal, because SetRewardListItem looks them up by
        /// name.
        /// </summary>
        [SerializeField]
        private GameObject _rewardListItemPrefab;
        /// <summary>
        /// Detail window opened by OnClickSummonListItem when a skill book or item row is tapped.
        /// </summary>
        [SerializeField]
        private GameObject _itemDetailWindowBasePrefab;

        /// <summary>
        /// 抽選タブのRootGO.
        /// </summary>
        [SerializeField]
        private GameObject _gachaTypesTabGO;
        /// <summary>
        /// ゴールドType関連のRootGO.
        /// </summary>
        [SerializeField]
        private GameObject _goldSummonGO;
        /// <summary>
        /// スキルブックType関連のRootGO.
        /// </summary>
        [SerializeField]
        private GameObject _skillBookSummonGO;
        /// <summary>
        /// アイテムType関連のRootGO.
        /// </summary>
        [SerializeField]
        private GameObject _itemSummonGO;

        /// <summary>
        /// ゴールドタブテクスチャ.
        /// </summary>
        [SerializeField]
        private Texture2D[] _goldTabs;
        /// <summary>
        /// スキルブックタブテクスチャ.
        /// </summary>
        [SerializeField]
        private Texture2D[] _skillBookTabs;
        /// <summary>
        /// アイテムタブテクスチャ.
        /// </summary>
        [SerializeField]
        private Texture2D[] _itemTabs;

        /// <summary>
        /// Parent of the skill book rows built by SetListItems; Dispose destroys its children.
        /// </summary>
        [SerializeField]
        private GameObject _skillBookSummonListGO;
        /// <summary>
        /// Skill book row prefab; it needs a SkillBookSummonListItem component and a direct child
        /// named SkillBookInfo.
        /// </summary>
        [SerializeField]
        private GameObject _skillBookSummonListItemPrefabGO;

        /// <summary>
        /// Parent of the item rows built by SetListItems; Dispose destroys its children.
        /// </summary>
        [SerializeField]
        private GameObject _itemSummonListGO;
        /// <summary>
        /// Item row prefab; it needs an ItemSummonListItem component and a direct child named
        /// ItemInfo.
        /// </summary>
        [SerializeField]
        private GameObject _itemSummonListItemPrefabGO;

        /// <summary>
        /// Shows the friend gacha point balance with a trailing P; Initialize wraps it in a color
        /// tag when the balance is under 200.
        /// </summary>
        [SerializeField]
        private Text _friendPointValue;

        /// <summary>
        /// Viewport of the introduction carousel; Initialize multiplies its width by the page count
        /// to size the content.
        /// </summary>
        private GameObject _carouselScrollViewGO;
        private GameObject _carouselContentGO;
        private RectTransform _carouselContentRectTransform;
        /// <summary>
        /// イントロダクションのVO.
        /// </summary>
        private List<IntroduceImageVO> _introductionImageVOs;
        /// <summary>
        /// イントロダクションのGOのList.
        /// </summary>
        private List<GameObject> _introductionImageGOs = new List<GameObject>();
        /// <summary>
        /// 召喚イントロダクションVO.
        /// </summary>
        private SummonIntroductionVO _summonIntroductionVO;
        /// <summary>
        /// Cached in Awake from children of _execButtonGO and _itemSummonGO; Initialize activates
        /// exactly one of the single and ticket buttons.
        /// </summary>
        private GameObject _singleSummonButtonGO;
        private GameObject _singleTicketSummonButtonGO;
        private GameObject _chainSummonButtonGO;
        private GameObject _itemButtonGO;

        /// <summary>
        /// Title, Period and CurrentSummonCount children of the gold page 2 panel, cached in Awake
        /// and filled by UpdatePage2.
        /// </summary>
        private GameObject _goldTitleGO;
        private GameObject _goldPeriodGO;
        private GameObject _goldCurrentSummonCountGO;

        /// <summary>
        /// Same three children for the skill book page 2 panel.
        /// </summary>
        private GameObject _skillBookTitleGO;
        private GameObject _skillBookPeriodGO;
        private GameObject _skillBookCurrentSummonCountGO;

        /// <summary>
        /// Gold present progress taken from the introduction VO; when null, UpdatePage2 hides the
        /// gold page 2 panel.
        /// </summary>
        private GachaPresentVO _goldGachaPresentVO;
        /// <summary>
        /// Initialize sets this to null, so UpdatePage2(Type.SkillBook) hides the skill book page 2
        /// panel.
        /// </summary>
        private GachaPresentVO _skillBookGachaPresentVO;

        private GameObject _freeMarkGO;

        /// <summary>
        /// VO内のアイテム数.
        /// </summary>
        private int _pageItemNum;
        /// <summary>
        /// 最初に表示している画像の番号(Index)
        /// </summary>
        private int _firstIndex;
        /// <summary>
        /// イントロ召喚の回数無料フラグ.
        /// </summary>
        private bool _isDailyFree;

        /// <summary>
        /// Inspector-selectable value; none (-1) sits outside the 0 to 4 range of the other
        /// members.
        /// </summary>
        [SerializeField]
        public DebugSummonRarityInEditorOnly debugSummonRarity = DebugSummonRarityInEditorOnly.none;

        public enum DebugSummonRarityInEditorOnly
        {
            none = -1,
            common = 0,
            uncommon = 1,
            rare = 2,
            super_rare = 3,
            ultra_rare = 4,

        }

        /// <summary>
        /// Selects the summon kind for UpdatePage2 and SetListItems; Gold, SkillBook and Item have
        /// the values 0, 1 and 2, the same indices ChangePage uses for the tabs.
        /// </summary>
        public enum Type
        {
            Gold,
            SkillBook,
            Item,

        }

        #region Override
        /// <summary>
        /// シーン名.
        /// </summary>
        public override string sceneName
        {
            // Matches the scene name that Load passes to SceneLoader.LoadSceneAsync.
            get { return "SummonIntroduction"; }
        }
        /// <summary>
        /// ガイドテキスト.
        /// </summary>
        public override string explainText
        {
            get { return string.Empty; }
        }
        #endregion

        #region Initialize

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="summonIntroductionVO">VO.</param>
        /// <param name="isDailyFree">Free回.</param>
        public void Initialize(SummonIntroductionVO summonIntroductionVO, bool isDailyFree)
        {
            // パラメーター取得
            _isDailyFree = isDailyFree;
            // The image count drives both the indicator's page total and the carousel content
            // width.
            _introductionImageVOs = summonIntroductionVO.introductionImageVOs;
            _pageItemNum = summonIntroductionVO.introductionImageVOs.Count;
            _summonIntroductionVO = summonIntroductionVO;
            // This is the same object that onBeforeEnter later reads through
            // _summonIntroductionVO.gachaPresentVO.
            _goldGachaPresentVO = summonIntroductionVO.gachaPresentVO;
            _skillBookGachaPresentVO = null;
            _uiIndicator.setTotalPage(_pageItemNum);

            // A balance of 200 or more is shown plain; anything lower is wrapped in a rich-text
            // color tag, e.g. 150 becomes a colored "150P".
            if(App.core.playerVO.friend_gacha_point >= 200)
            _friendPointValue.text = App.core.playerVO.friend_gacha_point.ToString() + "P";
            else
            _friendPointValue.text = "<color=#FF6363FF>" + App.core.playerVO.friend_gacha_point.ToString() + "P</color>";

            // The content holds every page side by side: with 3 images and a 640-wide viewport the
            // content becomes 1920 wide, keeping its current height.
            _carouselContentRectTransform.sizeDelta = new Vector2(_carouselScrollViewGO.GetComponent<RectTransform>().rect.width * _pageItemNum, _carouselContentRectTransform.rect.height);

            var giftCount = _summonIntroductionVO.gold_ticket_num;

            // With gift tickets the ticket button replaces the plain single button; e.g. 3 tickets
            // shows "3 / 1 枚". With 0 tickets the single button shows the gold charge cost.
            if (giftCount > 0)
            {
                _singleTicketSummonButtonGO.FindDeep("Text").GetComponent<Text>().text = giftCount + " / 1 枚";
                _singleTicketSummonButtonGO.SetActive(true);
                _singleSummonButtonGO.SetActive(false);
            }
            else
            {
                _singleSummonButtonGO.FindDeep("Text").GetComponent<Text>().text = App.core.gameInfoVO.require_gold_gacha_charge_point.ToString();
                _singleTicketSummonButtonGO.SetActive(false);
                _singleSummonButtonGO.SetActive(true);
            }
            
            // The chain button always shows the chain gold cost from gameInfoVO, whatever the
            // ticket count.
            _chainSummonButtonGO.FindDeep("Text").GetComponent<Text>().text = App.core.gameInfoVO.require_chain_gold_gacha_charge_point.ToString();

            // The Mark child is visible exactly when is_select_summon is true.
            _selectSummonButtonGO.FindDeep("Mark").SetActive(summonIntroductionVO.is_select_summon);

            // On a daily free run the free markers appear on both the item button and the tab bar,
            // and the cost label reads 0. Otherwise the markers are hidden and the cost reads 200.
            if (_isDailyFree)
            {
                _itemButtonGO.FindDeep("FreePop").SetActive(true);
                _gachaTypesTabGO.FindDeep("FreeMark").SetActive(true);
                _itemButtonGO.FindDeep("Text").GetComponent<Text>().text = 0.ToString();
            }
            else
            {
                _itemButtonGO.FindDeep("FreePop").SetActive(false);
                _gachaTypesTabGO.FindDeep("FreeMark").SetActive(false);
                _itemButtonGO.FindDeep("Text").GetComponent<Text>().text = 200.ToString();
            }

            // Fills the gold panel first and then the skill book panel; both calls refill the
            // shared _rewardListContent, so the last panel that is not hidden decides what the
            // list shows.
            UpdatePage2(Type.Gold);
            UpdatePage2(Type.SkillBook);

            // Rows are appended under the list parents, so calling this again without Dispose
            // would add duplicate rows.
            SetListItems(Type.SkillBook);
            SetListItems(Type.Item);

            //イントロ画像のスクロールビューと忘却窓のスクロールビュー競合の回避
            var goScrollView = this.FindDeep("ScrollView", false).GetComponent<ScrollRect>();
            // Keeps the horizontal position but snaps the vertical content to 0 and stops inertia,
            // so the outer scroll view does not carry motion over from the carousel.
            goScrollView.content.anchoredPosition = new Vector2(goScrollView.content.anchoredPosition.x, 0);
            goScrollView.StopMovement();
        }

        /// <summary>
        /// ロード.
        /// </summary>
        public static void Load()
        {
            // Built as a closure so it runs only after LoadSelf has refreshed the player data,
            // which Initialize reads for the friend point balance.
            Action action = () =>
            {
                // Asks whether summon 101 is free today; the answer is passed through to
                // Initialize as isDailyFree.
                App.proxy.summonProxy.IsDailyGacha(
                    101,
                    ( isDailyFree ) =>
                    {
                        App.proxy.summonProxy.IntroductionInfo(
                            ( summonIntroductionVO ) =>
                            {
                                // The first callback registers bundle names before assets load;
                                // the second runs Initialize afterwards, so
                                // assetBundleNameToAssetMap lookups in Initialize and
                                // onBeforeEnter can find those assets.
                                SceneLoader.Instance.LoadSceneAsync("SummonIntroduction", (controller) =>
                                {
                                    var c = controller as SummonIntroductionSceneController;
                                    c.BuildLoadAssetBundleNameList(summonIntroductionVO);
                                }, (controller) =>
                                {
                                    var c = controller as SummonIntroductionSceneController;
                                    c.Initialize(summonIntroductionVO, isDailyFree);
                                }, true);
                            });
                    });
            };
            App.proxy.playerProxy.LoadSelf(action);
        }

        protected override void Awake()
        {
            base.Awake();

            // Lookups by name, which must match the scene hierarchy; they run in Awake so the
            // cached references exist before Initialize and onBeforeEnter use them.
            _carouselScrollViewGO = rootGO.FindDeep("CarouselScrollView");
            _carouselContentGO = _carouselScrollViewGO.FindDeep("IntroduxtionContent");

            _singleSummonButtonGO = _execButtonGO.FindDeep("Single");
            _singleTicketSummonButtonGO = _execButtonGO.FindDeep("SingleTicket");
            _chainSummonButtonGO = _execButtonGO.FindDeep("Chain");
            _itemButtonGO = _itemSummonGO.FindDeep("ItemButton");

            _goldTitleGO = _goldPage2GO.FindDeep("Title");
            _goldPeriodGO = _goldPage2GO.FindDeep("Period");
            _goldCurrentSummonCountGO = _goldPage2GO.FindDeep("CurrentSummonCount");

            _skillBookTitleGO = _skillBookPage2GO.FindDeep("Title");
            _skillBookPeriodGO = _skillBookPage2GO.FindDeep("Period");
            _skillBookCurrentSummonCountGO = _skillBookPage2GO.FindDeep("CurrentSummonCount");

            _carouselContentRectTransform = _carouselContentGO.GetComponent<RectTransform>();

            // Attaches the tab listeners and forces the gold page on, so the screen always opens
            // on the gold tab.
            SetPageTabs();

            // Runs on each scene entry after Initialize has stored the VOs, so the image list and
            // present data are available here.
            onBeforeEnter += () =>
            {
                setIntroductionImage();

                // Hooks the indicator only if Dispose has cleared it or it was never set, which
                // avoids replacing a callback that is already assigned.
                if (_uiIndicator.onChangeCurrentPage == null)
                {
                    _uiIndicator.onChangeCurrentPage = OnSelectChangedCallBack;
                }
                if (_introductionImageGOs != null)
                {
                    // Jumps the carousel to _firstIndex without animation; the field keeps its
                    // default of 0 unless it is set, so the carousel starts at the first image.
                    _crouselRect.SetForceIndexPosition(_firstIndex);
                    PlayPopUpImage(_firstIndex);
                }

                // Opens the present window only when there is gold present data and
                // receive_item_num is nonzero.
                if (_goldGachaPresentVO != null
                    && _goldGachaPresentVO.receive_item_num != 0)
                {
                    var rewardVO = _summonIntroductionVO.gachaPresentVO.receive_presentVO;
                    // The face icon is read from the loaded asset map, so the unit's
                    // face_icon_image_path must be among the loaded bundles; a reward without a
                    // unitVO passes a null icon.
                    var face_icon = ( rewardVO.unitVO == null ) ? null : (Texture2D)assetBundleNameToAssetMap[rewardVO.unitVO.face_icon_image_path];
                    var window = Instantiate(_gachaPresentWindowPrefab).GetComponent<GachaPresentWindow>();
                    window.Initialize(rewardVO, _goldGachaPresentVO.mail_flg, face_icon);
                    WindowManager.OpenWithModal(window);
                }
            };
        }

        /// <summary>
        /// 退場完了時.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            // Cleanup runs when the scene has finished quitting.
            Dispose();
        }

        /// <summary>
        /// 廃棄.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Destroys the carousel pages and empties the list, so the next setIntroductionImage
            // starts from zero pages.
            foreach (GameObject go in _introductionImageGOs)
            {
                Destroy(go);
            }
            _introductionImageGOs.Clear();
            foreach (Transform item in _skillBookSummonListGO.transform)
            {
                Destroy(item.gameObject);
            }

            foreach (Transform item in _itemSummonListGO.transform)
            {
                Destroy(item.gameObject);
            }

            // Cleared so that the next onBeforeEnter reattaches OnSelectChangedCallBack.
            _uiIndicator.onChangeCurrentPage = null;
        }

        #endregion


        #region KeyEvent

        /// <summary>
        /// イントロダクション画像を設定.
        /// </summary>
        public void setIntroductionImage()
        {

            // Builds one carousel page per introduction VO, in list order, and appends each one to
            // _introductionImageGOs.
            foreach (IntroduceImageVO introduceImageVO in _introductionImageVOs)
            {
                {
                    GameObject go = (GameObject)Instantiate(_introductionScrollViewGO);

                    go.SetActive(true);

                    // Passing false keeps the template's local layout values instead of preserving
                    // its world position under the new parent.
                    go.transform.SetParent(_scrollRect.content.transform, false);

                    go.FindDeep("IntroductionImage").GetComponent<WWWTexture>().setTexture(introduceImageVO.path);
                    // Activates the child whose name is "PopImage" followed by the VO's type, so
                    // the hierarchy must contain a child for each type value that occurs.
                    go.FindDeep("PopImage" + introduceImageVO.type).SetActive(true);

                    Button button = go.GetComponent<Button>();
                    // Clears any listeners that were copied from the template before adding this
                    // page's handler.
                    button.onClick.RemoveAllListeners();
                    // Copied into a local so that each page's lambda captures its own URL.
                    string siteURL = introduceImageVO.site_url;
                    button.onClick.AddListener(() =>
                    {
                        // The page URL is siteHost, then "/", then site_url.
                        App.webView.Show(ServerConfig.Instance.siteHost + "/" + siteURL, "金召喚");
                    });

                    _introductionImageGOs.Add(go);
                }
            }
        }

        /// <summary>
        /// ゴールド召喚ボタンクリック.
        /// </summary>
        public void OnClickGoldSummonButton()
        {
            // Opens the confirmation for a single gold summon and also passes the current gold
            // ticket count.
            var window = Instantiate<GameObject>(_confirmSummonWindowPrefab).GetComponent<ConfirmSummonWindow>();
            window.Initialize(1, _summonIntroductionVO.gold_ticket_num);
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// ゴールド10連召喚ボタンクリック.
        /// </summary>
        public void OnClickChainGoldSummonButton()
        {
            var window = Instantiate<GameObject>(_confirmSummonWindowPrefab).GetComponent<ConfirmSummonWindow>();
            // Same window as the single summon, but the count comes from
            // chain_gold_gacha_exec_count.
            window.Initialize(App.core.gameInfoVO.chain_gold_gacha_exec_count, _summonIntroductionVO.gold_ticket_num);
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// 選択抽選ボタンクリック.
        /// </summary>
        public void OnClickSelectSummonButton()
        {
            // Fetches the summon list first, then loads SelectList, registering its bundles before
            // assets load and calling Initialize afterwards.
            App.proxy.summonProxy.SummonList((summonVOs) =>
                {
                    SceneLoader.Instance.LoadSceneAsync("SelectList", (controller) =>
                    {
                        var c = controller as SelectListSceneController;
                        c.BuildLoadAsseBundleNameList(summonVOs);
                    }, (controller) =>
                    {
                        var c = controller as SelectListSceneController;
                        c.Initialize(summonVOs);
                    }, true);
                });
        }

        /// <summary>
        /// スキル召喚ボタンクリック.
        /// </summary>
        public void OnClickSkillBookSummonButton()
        {
            // Single skill book summon: the confirmation window receives a count of 1.
            var window = Instantiate<GameObject>(_confirmSkillBookSummonWindowPrefab).GetComponent<ConfirmSkillBookSummonWindow>();
            window.Initialize(1);
            WindowManager.OpenWithModal(window);
        }

        public void OnClickChainSkillBookSummonButton()
        {
            // Chain skill book summon: the count comes from chain_skill_book_gacha_exec_count.
            var window = Instantiate<GameObject>(_confirmSkillBookSummonWindowPrefab).GetComponent<ConfirmSkillBookSummonWindow>();
            window.Initialize(App.core.gameInfoVO.chain_skill_book_gacha_exec_count);
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// アイテム召喚ボタンクリック.
        /// </summary>
        public void OnClickItemSummonButton()
        {
            // 召喚確認画面
            var itemSummonGO = (GameObject)Instantiate(_itemSummonWindowPrefab);
            // The window receives the daily free flag from Initialize, so its display reflects
            // today's free state.
            var window = itemSummonGO.GetComponent<ItemSummonWindow>();
            window.Initialize(_isDailyFree);
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// 確認画面で実行ボタンクリック時.
        /// </summary>
        private void StartItemSummon()
        {
            // Draws summon 101 once, then loads the ItemSummon scene and initializes it with the
            // result and the same id.
            App.proxy.summonProxy.Lot(101, 1, (gachaResultVO) =>
            {
                SceneLoader.Instance.LoadSceneAsync("ItemSummon", (controller) =>
                {
                    var c = controller as ItemSummonSceneController;
                    c.Initialize(gachaResultVO, 101);
                });
            }
            );
        }

        /// <summary>
        /// ボタンイベント.
        /// </summary>
        public void OnClickLawButton()
        {
            // Opens the site's /trade page in the web view.
            App.webView.Show(ServerConfig.Instance.siteHost + "/trade", "特定商取引法");
        }

        /// <summary>
        /// ボタンイベント.
        /// </summary>
        public void OnClickRuleButton()
        {
            // Opens the site's /terms page in the web view.
            App.webView.Show(ServerConfig.Instance.siteHost + "/terms", "利用規約");
        }

        public void OnClickSummonListButton()
        {
            // Loads SummonList and passes it the gold ticket count from the introduction VO.
            SceneLoader.Instance.LoadSceneAsync( "SummonList", (controller) =>
            {
                var c = controller as SummonListSceneController;
                c.Initialize(_summonIntroductionVO.gold_ticket_num);
            } );
        }

        #endregion


        #region Public

        /// <summary>
        /// ポップアップ画像を再生.
        /// </summary>
        /// <param name="index">Index.</param>
        private void PlayPopUpImage(int index)
        {
        }

        #endregion


        #region Private

        /// <summary>
        /// PopUpImageを再生。
        /// </summary>
        /// <param name="afterChangedIndex">Index.</param>
        private void OnSelectChangedCallBack(int afterChangedIndex)
        {
            // Called by the indicator whenever its current page changes.
            PlayPopUpImage(afterChangedIndex);
        }

        #endregion

        public void BuildLoadAssetBundleNameList(SummonIntroductionVO vo)
        {
            // Adds bundle names before the scene loads; SetListItems and SetRewardListItem later
            // read the same paths from the loaded assets.
            var gachaVOs = App.core.skillBookGachaVOs;

            foreach (var gacha in gachaVOs)
            {
                // Only type-190 items get a skill icon path; SetListItems uses the same test and
                // the same path when it looks the icon up.
                if (gacha.itemVO.item_type == 190)
                {
                    loadAssetBundleNameList.Add(AssetBundlePaths.skill_icon_path + gacha.itemVO.GetActiveAbilityMasterVO().icon_name);
                }
            }

            // Without present data there are no reward icons to load, but the skill icon names
            // added above stay in the list.
            if (vo.gachaPresentVO == null)
            {
                return;
            }

            var rewardItemVOs = vo.gachaPresentVO.rewardItemVOs;

            foreach (var item in rewardItemVOs)
            {
                // Mirrors the condition in SetRewardListItem, so every unit face icon that list
                // shows has been loaded.
                if (item.katagami_flg && item.unitVO != null)
                {
                    loadAssetBundleNameList.Add(item.unitVO.face_icon_image_path);
                }
            }
        }

        public void UpdatePage2(Type type)
        {
            switch (type)
            {
                // A null present VO hides the panel and skips the reward list altogether.
                case Type.Gold:
                    var goldPresentVO = _goldGachaPresentVO;
                    if (goldPresentVO == null)
                    {
                        _goldPage2GO.SetActive(false);
                        return;
                    }

                    _goldPage2GO.SetActive(true);

                    _goldPeriodGO.FindDeep("Time").GetComponent<Text>().text = goldPresentVO.period_time;

                    // Once the target is reached (remaining 0 or below), stamps replace the
                    // counters and the numbers are blanked. E.g. remaining 5 with current 15 shows
                    // "15" and "5" with no stamps.
                    if (goldPresentVO.remainingTargetCount <= 0)
                    {
                        _goldTitleGO.FindDeep("Stamp").SetActive(true);
                        _goldCurrentSummonCountGO.FindDeep("Stamp").SetActive(true);
                        _goldCurrentSummonCountGO.FindDeep("Value").GetComponent<Text>().text = string.Empty;
                        _goldTitleGO.FindDeep("TargetValue").GetComponent<Text>().text = string.Empty;
                    }
                    else
                    {
                        _goldTitleGO.FindDeep("Stamp").SetActive(false);
                        _goldCurrentSummonCountGO.FindDeep("Stamp").SetActive(false);
                        _goldCurrentSummonCountGO.FindDeep("Value").GetComponent<Text>().text = goldPresentVO.current_summon_count.ToString();
                        _goldTitleGO.FindDeep("TargetValue").GetComponent<Text>().text = goldPresentVO.remainingTargetCount.ToString();
                    }

                    // Refills the shared reward list from the gold present data.
                    SetRewardListItem(goldPresentVO);
                    break;

                case Type.SkillBook:
                    var skillBookPresentVO = _skillBookGachaPresentVO;
                    if (skillBookPresentVO == null)
                    {
                        _skillBookPage2GO.SetActive(false);
                        return;
                    }

                    _skillBookPage2GO.SetActive(true);
                    _skillBookPeriodGO.FindDeep("Time").GetComponent<Text>().text = _goldGachaPresentVO.period_time;

                    // Same stamp rule as the gold case, applied to the skill book panel's
                    // children.
                    if (skillBookPresentVO.remainingTargetCount <= 0)
                    {
                        _skillBookTitleGO.FindDeep("Stamp").SetActive(true);
                        _skillBookCurrentSummonCountGO.FindDeep("Stamp").SetActive(true);
                        _skillBookCurrentSummonCountGO.FindDeep("Value").GetComponent<Text>().text = string.Empty;
                        _skillBookTitleGO.FindDeep("TargetValue").GetComponent<Text>().text = string.Empty;
                    }
                    else
                    {
                        _skillBookTitleGO.FindDeep("Stamp").SetActive(false);
                        _skillBookCurrentSummonCountGO.FindDeep("Stamp").SetActive(false);
                        _skillBookCurrentSummonCountGO.FindDeep("Value").GetComponent<Text>().text = _goldGachaPresentVO.current_summon_count.ToString();
                        _skillBookTitleGO.FindDeep("TargetValue").GetComponent<Text>().text = _goldGachaPresentVO.remainingTargetCount.ToString();
                    }

                    // Refills the shared reward list, replacing any rows the gold case added.
                    SetRewardListItem(skillBookPresentVO);
                    break;
            }
        }

        /// <summary>
        /// 報酬のListItemを設定する.
        /// </summary>
        private void SetRewardListItem(GachaPresentVO rewardVO)
        {

            // Destroy is deferred to the end of the frame, so old rows still exist while the new
            // ones are added; they disappear before the next frame.
            ClearRewardListItem();

            var rewardItemVOs = rewardVO.rewardItemVOs;

            for (int i = 0; i < rewardItemVOs.Count; i++)
            {
                var rewardItemVO = rewardItemVOs[i];

                // A null entry ends the loop, so rewards after it get no row.
                if (rewardItemVO == null)
                    return;

                var rewardListItem = Instantiate(_rewardListItemPrefab);

                rewardListItem.transform.SetParent(_rewardListContent.transform, false);

                var itemIconGO = rewardListItem.FindDeep("ItemIcon");
                var unitIconGO = rewardListItem.FindDeep("UnitFaceIconSimple");

                // Shows a unit face icon only for katagami rewards that carry a unit;
                // BuildLoadAssetBundleNameList loaded exactly these icons. Every other reward uses
                // the item icon.
                if (rewardItemVO.katagami_flg && rewardItemVO.unitVO != null)
                {
                    var unitVO = rewardItemVO.unitVO;

                    itemIconGO.SetActive(false);
                    unitIconGO.SetActive(true);

                    unitIconGO.GetComponent<UnitFaceIcon>().Initialize(
                        unitVO,
                        (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
                }
                else
                {
                    itemIconGO.SetActive(true);
                    unitIconGO.SetActive(false);

                    itemIconGO.GetComponent<ItemIcon>().SetItemIcon(rewardItemVO.itemVO);
                }

                // Shows the required summon count with a "回" suffix, e.g. 10 becomes "10回".
                rewardListItem.FindDeep("RequireCount").FindDeep("Value").GetComponent<Text>().text = rewardItemVO.require_count.ToString() + "回";
                rewardListItem.FindDeep("RewardName").GetComponent<Text>().text = rewardItemVO.item_name_with_count;
                // The Modal overlay marks rewards that are already reached: require_count 10 with
                // current_summon_count 12 shows it, and 15 with 12 does not.
                rewardListItem.FindDeep("Modal").SetActive(rewardItemVO.require_count <= rewardVO.current_summon_count);

            }
        }

        /// <summary>
        /// 報酬のListItemをクリアする.
        /// </summary>
        private void ClearRewardListItem()
        {
            // Destroys every child row of the reward list parent.
            foreach( Transform t in _rewardListContent.transform )
            {
                Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// ページタブ設定.
        /// </summary>
        private void SetPageTabs()
        {
            // Removes old listeners and selects the gold page before new listeners are attached,
            // so setting the Gold toggle there triggers no tab handler.
            ClearPageTabs();
            // Expects the Types object to have at least three child toggles; child i maps to page
            // index i.
            for (int i = 0; i < 3; ++i)
            {
                // Copied so that each listener captures its own index; capturing i would give
                // every listener 3.
                int index = i;
				var toggle = _gachaTypesTabGO.FindDeep("Types", false).transform.GetChild(i).GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
                toggle.onValueChanged.AddListener((flg) => OnClickPageTab(flg, index));
            }
        }

        /// <summary>
        /// ページタブクリック時の処理.
        /// </summary>
        public void OnClickPageTab(bool flg, int index)
        {
            // Toggles in a group also fire with false for the one being switched off; only the
            // newly selected tab changes the page.
            if (!flg)
                return;

            ChangePage(index);
        }

        public void ChangePage(int index)
        {

            // Shows one of the three root objects, scrolls its views to the top and swaps the tab
            // textures; index 1 of each texture array is the selected look and index 0 the normal
            // one, so each array needs at least two entries.
            switch (index)
            {
                case 0:
                    _goldSummonGO.SetActive(true);
                    _skillBookSummonGO.SetActive(false);
                    _itemSummonGO.SetActive(false);

					_goldSummonGO.FindDeep("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

					_gachaTypesTabGO.FindDeep("Gold", false).GetComponent<RawImage>().texture = _goldTabs[1];
					_gachaTypesTabGO.FindDeep("Skill", false).GetComponent<RawImage>().texture = _skillBookTabs[0];
					_gachaTypesTabGO.FindDeep("Item", false).GetComponent<RawImage>().texture = _itemTabs[0];
                    break;

                case 1:
                    _goldSummonGO.SetActive(false);
                    _skillBookSummonGO.SetActive(true);
                    _itemSummonGO.SetActive(false);

                    // The skill book and item pages also reset their SummonListScrollView to the
                    // top.
                    _skillBookSummonGO.FindDeep("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
					_skillBookSummonGO.FindDeep("SummonListScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

                    _gachaTypesTabGO.FindDeep("Gold", false).GetComponent<RawImage>().texture = _goldTabs[0];
					_gachaTypesTabGO.FindDeep("Skill", false).GetComponent<RawImage>().texture = _skillBookTabs[1];
					_gachaTypesTabGO.FindDeep("Item", false).GetComponent<RawImage>().texture = _itemTabs[0];
                    break;

                case 2:
                    _goldSummonGO.SetActive(false);
                    _skillBookSummonGO.SetActive(false);
                    _itemSummonGO.SetActive(true);

                    _itemSummonGO.FindDeep("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
                    _itemSummonGO.FindDeep("SummonListScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

					_gachaTypesTabGO.FindDeep("Gold", false).GetComponent<RawImage>().texture = _goldTabs[0];
					_gachaTypesTabGO.FindDeep("Skill", false).GetComponent<RawImage>().texture = _skillBookTabs[0];
					_gachaTypesTabGO.FindDeep("Item", false).GetComponent<RawImage>().texture = _itemTabs[1];
                    break;

                // Any other index falls back to the gold page layout.
                default:

                    _goldSummonGO.SetActive(true);
                    _skillBookSummonGO.SetActive(false);
                    _itemSummonGO.SetActive(false);

					_goldSummonGO.FindDeep("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

					_gachaTypesTabGO.FindDeep("Gold", false).GetComponent<RawImage>().texture = _goldTabs[1];
					_gachaTypesTabGO.FindDeep("Skill", false).GetComponent<RawImage>().texture = _skillBookTabs[0];
					_gachaTypesTabGO.FindDeep("Item", false).GetComponent<RawImage>().texture = _itemTabs[0];
                    break;
            }
        }


        private void ClearPageTabs()
        {
            for (int i = 0; i < 3; ++i)
            {
				var toggle = _gachaTypesTabGO.FindDeep("Types", false).transform.GetChild(i).GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
            }
            // Turns the Gold toggle on and shows page 0 directly, because the listeners were just
            // removed and no handler would call ChangePage.
            _gachaTypesTabGO.FindDeep("Gold", false).GetComponent<Toggle>().isOn = true;
            ChangePage(0);
        }

        public void SetListItems(Type type)
        {
            switch (type)
            {
                case Type.SkillBook:
                    // Rows are sorted by rarity from high to low, then new, special and rate-up
                    // entries first (true sorts before false when ordering descending).
                    var skillBookAry = App.core.skillBookGachaVOs.OrderByDescending(vo => vo.itemVO.rarity)
                                                                 .ThenByDescending(vo => vo.is_new)
                                                                 .ThenByDescending(vo => vo.is_special)
                                                                 .ThenByDescending(vo => vo.is_rate_up);

                    foreach (var gacha in skillBookAry)
                    {
                        ActiveAbilityMasterVO avo = null;

                        // Only type-190 items have an ability; the others get no skill icon and
                        // skip SetSkillIcon.
                        if (gacha.itemVO.item_type == 190)
                        {
                            avo = gacha.itemVO.GetActiveAbilityMasterVO();
                        }

                        // FindAsset reads the icon that BuildLoadAssetBundleNameList queued under
                        // the same path.
                        var skillIcon = avo == null ? null : FindAsset<Texture2D>(AssetBundlePaths.skill_icon_path + avo.icon_name);

                        var item = Instantiate(_skillBookSummonListItemPrefabGO).transform;

                        item.GetComponent<SkillBookSummonListItem>().SetData(gacha, OnClickSummonListItem);
                        if (avo != null) item.GetComponent<SkillBookSummonListItem>().SetSkillIcon(avo, skillIcon);
                        item.FindDeep("SkillBookInfo",false).GetComponent<ItemInfoGameObject>().SetData(gacha.itemVO);
                        // Each row is parented only after its data is set, and passing false keeps
                        // the prefab's local layout.
                        item.SetParent(_skillBookSummonListGO.transform, false);
                    }
                    break;

                case Type.Item:
                    // Same ordering as the skill book list, applied to the item gacha entries.
                    var itemAry = App.core.itemGachaVOs.OrderByDescending(vo => vo.itemVO.rarity)
                                                       .ThenByDescending(vo => vo.is_new)
                                                       .ThenByDescending(vo => vo.is_special)
                                                       .ThenByDescending(vo => vo.is_rate_up);

                    foreach (var gacha in itemAry)
                    {
                        var item = Instantiate(_itemSummonListItemPrefabGO).transform;

                        item.GetComponent<ItemSummonListItem>().SetData(gacha, OnClickSummonListItem);
                        item.FindDeep("ItemInfo",false).GetComponent<ItemInfoGameObject>().SetData(gacha.itemVO);
                        item.SetParent(_itemSummonListGO.transform, false);
                    }

                    break;
            }
        }

        /// <summary>
        /// Row click handler passed to each list item; it opens a modal detail window for the
        /// tapped row's item.
        /// </summary>
        public void OnClickSummonListItem(ItemVO itemVO)
        {
            var window = Instantiate<GameObject>(_itemDetailWindowBasePrefab).GetComponent<ItemDetailWindowBase>();
            window.SetData(itemVO);
            WindowManager.OpenWithModal(window);
        }
    }
}
