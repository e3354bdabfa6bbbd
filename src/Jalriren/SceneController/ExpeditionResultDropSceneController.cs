/*
 * Shows what an expedition dropped: region and map names, a money counter, soul items grouped by
 * weapon kind, other items and a week-bonus icon. Initialize must run before the scene enters,
 * because the enter handler reads the stored result to build one GoTweenChain of reveal
 * animations, and that chain plays once entering completes. OnClickNextPage first skips any
 * running animation. On a later tap it leaves for an area list, friend application or raid friend
 * scene, which then opens a run of modal windows: rank-up, new areas, event enemy points, event
 * rewards, time-attack result and time-attack reward. Dispose destroys the list rows and resets
 * the counter.
 */
namespace Jalriren.SceneController
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LitJson;
    using Jalriren.UI;
    using Jalriren.VO;
    using Jalriren.Core;
    using Jalriren.Sound;
    using Scenes.ExpeditionMenu.Result;
    using Scenes.ExpeditionMenu.Solo;
    using UniRx;

    public class ExpeditionResultDropSceneController : SceneControllerBase
    {
        [SerializeField]
        Button _fullScreenButton;
        [SerializeField]
        GameObject _rankUpWindowPrefab;
        [SerializeField]
        Text _regionNameText;
        [SerializeField]
        Text _mapNameText;
        [SerializeField]
        Texture2D _swordSoulIcon;
        [SerializeField]
        Texture2D _spearSoulIcon;
        [SerializeField]
        Texture2D _axeSoulIcon;
        [SerializeField]
        Texture2D _bowSoulIcon;
        [SerializeField]
        Texture2D _magicSoulIcon;
        [SerializeField]
        Texture2D _healSoulIcon;
        [SerializeField]
        Texture2D _almightySoulIcon;
        [SerializeField]
        GameObject _getSoulsListItemPrefab;
        [SerializeField]
        GameObject _getSoulsListGO;
        [SerializeField]
        GameObject _NonGetSoulTextGO;
        [SerializeField]
        GameObject _getItemsListItemPrefab;
        [SerializeField]
        GameObject _getItemsListGO;
        [SerializeField]
        GameObject _notGetItemTextGO;
        [SerializeField]
        GameObject _rankDiffGO;
        [SerializeField]
        GameObject _weekBonusIcon;
        [SerializeField]
        Text _moneyText;
        [SerializeField]
        GameObject _openAreaPrefab;
        [SerializeField]
        GameObject _itemDetailWindowGO;
        [SerializeField]
        GameObject _timeAttackResultWindowPrefab;
        [SerializeField]
        GameObject _getEventRewardWindowPrefab;
        /// <summary>
        /// Set only by Initialize; the enter handler and every window method read it, so Initialize
        /// must come first.
        /// </summary>
        Jalriren.VO.ExpeditionResultVO _expeditionResultVO;
        /// <summary>
        /// Bound to _moneyText in Awake, so each step of the money tween shows in the text; Dispose
        /// sets it back to 0 so the next entry counts up from zero.
        /// </summary>
        ReactiveProperty<int> _money = new ReactiveProperty<int>(0);
        SEContainer _seContainer;
        /// <summary>
        /// Rebuilt on each entry; reveal tweens are appended in call order, so money plays first,
        /// then all souls as one step, then each item.
        /// </summary>
        GoTweenChain _tweenChain;
        /// <summary>
        /// Counts tweens added to the chain; OnClickNextPage only treats a tap as "skip animation"
        /// while this is above zero.
        /// </summary>
        int _tweenNum;
        /// <summary>
        /// -1 (the Initialize default) takes the solo path in OnClickNextPage; zero or more takes
        /// the raid friend-list path.
        /// </summary>
        int _matchingId;
        bool _isJoin;
 
        public override string sceneName{
            get{
                return "ExpeditionResultDrop";
            }
        }

        public override string bgmName
        {
            get{
                return bgmContinued;
            }
        }

        public override DisplayType displayType
        {
            get{
                return DisplayType.Fullscreen;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _seContainer = GetComponent<SEContainer>();

            // Bound once in Awake rather than on enter, so the subscription is not added again on
            // each entry.
            _money.SubscribeToText(_moneyText);

            onBeforeEnter += () => {
                _tweenChain = new GoTweenChain();
                _tweenNum = 0;

                // Hidden by zero scale; OpenItemDetailWindow scales it up to 1 and
                // CloseItemDetailWindow back to 0.
                _itemDetailWindowGO.transform.localScale = Vector2.zero;

                _regionNameText.text = _expeditionResultVO.region_name;
                _mapNameText.text = _expeditionResultVO.map_name;

                // These three calls append to _tweenChain in this order, which fixes the order of
                // the reveal.
                SetMoneyNum();
                InstantiateSoulsListItems();
                InstantiateItemsListItems();

                _rankDiffGO.SetActive(_isJoin);
                // The icon shows if at least one dropped item has is_wday_bonus set.
                _weekBonusIcon.SetActive(_expeditionResultVO.itemVOs.Count(vo => vo.is_wday_bonus) > 0);
            };

            onEnterComplete += () => {
                // Dispose can set the chain to null, so a missing chain is skipped rather than
                // played.
                if(_tweenChain != null){
                    _tweenChain.play();
                }
            };
        }

        public void Initialize(Jalriren.VO.ExpeditionResultVO expeditionResultVO, int matchingId = -1, bool isJoin = false)
        {
            _expeditionResultVO = expeditionResultVO;
            _matchingId = matchingId;
            _isJoin = isJoin;

            // The texture is taken from the loaded asset map by icon_path, so
            // BuildLoadAsseBundleNameList must have added that path before loading, or the lookup
            // fails.
            if(_expeditionResultVO.time_attack != null){
                _expeditionResultVO.time_attack.icon_texture = assetBundleNameToAssetMap[_expeditionResultVO.time_attack.icon_path] as Texture2D;
            }
        }

        void SetMoneyNum()
        {
            // With no money, no tween is added and _tweenNum is unchanged, so the text stays at
            // the 0 set in Dispose or at start.
            if(_expeditionResultVO.money == 0){
                return;
            }

            GoTweenConfig config = new GoTweenConfig();
            // Tweens the reactive property's Value to the dropped amount (not relative) over 1
            // second; e.g. 1200 money counts from 0 up to 1200, and the sound effect plays when
            // the tween starts.
            config.intProp("Value", _expeditionResultVO.money, false);
            config.onInit(tween => {
                _seContainer.PlaySE();
            });
            _tweenChain.append(Go.to(_money, 1f, config));
            _tweenNum++;
        }

        void InstantiateItemsListItems()
        {
            int itemNum = 0;

            RectTransform itemListRect = _getItemsListGO.transform as RectTransform;
            // Resets the item list's vertical scroll to the top before rows are added.
            itemListRect.anchoredPosition = new Vector2(itemListRect.anchoredPosition.x, 0);

            // Soul items are left out here because InstantiateSoulsListItems shows them as
            // per-kind totals.
            _expeditionResultVO.itemVOs.Where(itemVO => !IsSoulItem(itemVO.code)).ForEach(itemVO => {
                Transform instanceTransform = GameObject.Instantiate(_getItemsListItemPrefab).transform;
                GetItemsListItem item = instanceTransform.GetComponent<GetItemsListItem>();
                // An item is marked as a bonus when any bonus entry has the same item_index.
                bool isBonusItem = _expeditionResultVO.bonusItemVOs.FirstOrDefault(a => a.item_index == itemVO.item_index) != null;
                item.SetData(itemVO, isBonusItem, OpenItemDetailWindow);
                instanceTransform.transform.SetParent(_getItemsListGO.transform, false);
                // Each row's tween is appended, so rows appear one after another in list order.
                _tweenChain.append(item.GetTween());
                _tweenNum++;
                itemNum++;
            });

            // The "no items" text shows only when no non-soul item was dropped.
            _notGetItemTextGO.SetActive(itemNum == 0);
        }

        void InstantiateSoulsListItems()
        {
            // Every soul row's tween is inserted at time 0 of this flow, so all rows animate
            // together as one step of the chain.
            GoTweenFlow flow = new GoTweenFlow();

            // Only decides between the list and the "no souls" text; the per-kind totals are
            // summed in InstantiateSoulsListItem.
            int soulItemCount = _expeditionResultVO.itemVOs.Count(itemVO => IsSoulItem(itemVO.code));

            if(soulItemCount > 0){
                _NonGetSoulTextGO.SetActive(false);
                // Rows are created in this order (sword, axe, spear, bow, magic, heal, almighty),
                // which sets their order under the list; kinds with a zero total get no row.
                InstantiateSoulsListItem(App.core.gameInfoVO.sword_soul_item_code, "刀", _swordSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.axe_soul_item_code, "斧", _axeSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.spear_soul_item_code, "槍", _spearSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.bow_soul_item_code, "弓", _bowSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.magic_soul_item_code, "術", _magicSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.heal_soul_item_code, "癒", _healSoulIcon, flow);
                InstantiateSoulsListItem(App.core.gameInfoVO.almighty_soul_item_code, "万能", _almightySoulIcon, flow);
    
                _tweenChain.append(flow);
            }else{
                _NonGetSoulTextGO.SetActive(true);
            }
        }

        void InstantiateSoulsListItem(int itemCode, string label, Texture2D iconTexture, GoTweenFlow tweenFlow)
        {
            // Adds up num over every drop with this code; e.g. two entries of 3 and 2 give a row
            // showing 5.
            int sameSoulItemCount = _expeditionResultVO.itemVOs.Where(itemVO => itemVO.code == itemCode).Select(itemVO => itemVO.num).Sum();
            if(sameSoulItemCount != 0){
                Transform instanceTransform = GameObject.Instantiate(_getSoulsListItemPrefab).transform;
                instanceTransform.SetParent(_getSoulsListGO.transform, false);
                GetSoulsListItem instanceItem = instanceTransform.GetComponent<GetSoulsListItem>();
                instanceItem.SetData(sameSoulItemCount, label, iconTexture);
                tweenFlow.insert(0, instanceItem.GetTween(0.5f));
                _tweenNum++;
            }
        }

        bool IsSoulItem(int itemCode)
        {
            return (itemCode == App.core.gameInfoVO.sword_soul_item_code ||
                    itemCode == App.core.gameInfoVO.spear_soul_item_code ||
                    itemCode == App.core.gameInfoVO.axe_soul_item_code ||
                    itemCode == App.core.gameInfoVO.bow_soul_item_code ||
                    itemCode == App.core.gameInfoVO.magic_soul_item_code ||
                    itemCode == App.core.gameInfoVO.heal_soul_item_code ||
                    itemCode == App.core.gameInfoVO.almighty_soul_item_code
                    );
        }

        public void OnClickNextPage()
        {
            // A first tap during the reveal jumps the chain to its end and stops there, so a
            // second tap is needed to move on.
            if(_tweenNum > 0 && _tweenChain.state != GoTweenState.Complete){
                _tweenChain.complete();
                return;
            }

            if(this._matchingId < 0){
                // Solo path: when the rental unit's owner is a friend, the inventory is reloaded,
                // the area list is loaded, and the new-area dialog opens. A rank-up window opens
                // before it when up_rank_num is not zero.
                if(_expeditionResultVO.rental_owner_is_friend) {
                    App.proxy.inventoryProxy.LoadInventory(() => {
                                    if(_expeditionResultVO.up_rank_num == 0)
                    {
                                            LoadAreaListScene(() => {
                                                SceneLoader.Instance.EnterOverlay();
                                                OpenNewAreaDialogWindow();
                                            });
                                        }
                                    else
                                    {
                                            LoadAreaListScene(() => {
                                                SceneLoader.Instance.EnterOverlay();
                                                OpenRankUpWindow(OpenNewAreaDialogWindow);
                                            });
                                        }
                    });
                } else {
                    // Otherwise the first party unit not owned by the player is passed to the
                    // friend application scene, along with the callbacks that go on to rank-up and
                    // new areas.
                    var rentalUnitVO = App.core.fieldPartyUnitVOs.FirstOrDefault(unitVO => !unitVO.isOwn);
                    App.sceneLoader.LoadSceneAsync("FriendApplication", 
                                                       controller => (controller as FriendApplicationSceneController).BuildLoadAsseBundleNameList(rentalUnitVO),
                                                       controller => (controller as FriendApplicationSceneController).Initialize(rentalUnitVO, 
                                                                                                                                  _expeditionResultVO, 
                                                                                                                                  () => OpenRankUpWindow(OpenNewAreaDialogWindow), 
                                                                                                                                  OpenNewAreaDialogWindow),
                                                       true);
                }
            }else{
                // Raid path: the friend candidates for this matching id are fetched, then the shop
                // entry for raising the friend limit, and only then is the raid friends scene
                // loaded; afterwards it continues with the event point window.
                App.proxy.friendProxy.RaidFriendList(_matchingId, (friendCandidateVOs, friendCount, friendMaxCount) => {
                    App.proxy.paymentShopProxy.Item(App.core.gameInfoVO.increase_friend_max_num_item_code, paymentShopVO => {
                        App.sceneLoader.LoadSceneAsync("RaidFriendsApplication",
                                                           controller => (controller as RaidFriendsApplicationSceneController).BuildLoadAsseBundleNameList(friendCandidateVOs),
                                                           controller => (controller as RaidFriendsApplicationSceneController).Initialize(friendCandidateVOs,
                                                                                                                                          paymentShopVO,
                                                                                                                                          friendCount,
                                                                                                                                          friendMaxCount,
                                                                                                                                          OpenEventEnemyPointWindow),
                            true);
                    });
                },
                                       
                                        www => {
                                            // On failure the server's JSON body is read at
                                            // response.head.message and shown in a confirm window
                                            // whose OK action loads the boss list scene.
                                            JsonData js = JsonMapper.ToObject(www.text);
                                            JsonData response = js["response"];
                                            JsonData head = response["head"];
                                            string _message = (string)head["message"];
                                            ConfirmWindow window = ConfirmWindow.Build("確認", _message, () => JoinBossListSceneController.Load(null, null, null), "閉じる");
                                            WindowManager.OpenWithModal(window);
                                        });
            }
        }

        void LoadAreaListScene(Action onLoadSceneCallback)
        {
            // When the region has areas, the area list scene is loaded with the region name as its
            // title. When it has none, the whole world's region list is loaded instead.
            // onLoadSceneCallback runs only after the new scene is set up in either case.
            App.proxy.fieldProxy.GetRegions(_expeditionResultVO.region_id, _expeditionResultVO.is_event, (List<AreaVO> areaVOList) => {
                if(areaVOList.Count > 0){
                    App.sceneLoader.LoadSceneAsync("SoloBattleAreaList", 
                                                       scene => (scene as SoloBattleAreaListScene).BuildLoadAsseBundleNameList(areaVOList), 
                                                       scene => {
                                                            (scene as SoloBattleAreaListScene).SetHeaderTitle(_expeditionResultVO.region_name);
                                                            (scene as SoloBattleAreaListScene).CreateAreaButtons(areaVOList, _expeditionResultVO.is_event);
                                                            onLoadSceneCallback();
                                                       }, 
                                                       true);
                } else {
                    App.proxy.fieldProxy.LoadWorld(_expeditionResultVO.is_event, (regionVOList, bannerPath, existTimelyDungeon) => {
                        App.sceneLoader.LoadSceneAsync("SoloBattleRegionList", scene => {
                            (scene as SoloBattleRegionListScene).CreateRegionButtons(regionVOList, _expeditionResultVO.is_event, bannerPath, existTimelyDungeon);
                            onLoadSceneCallback();
                        });
                    });
                }
            });
        }

        void OpenRankUpWindow(Action onCloseAction)
        {
            RankUpWindow window = GameObject.Instantiate(_rankUpWindowPrefab).GetComponent<RankUpWindow>();
            // Passes the number of rank-ups and the max AP gain; onCloseAction runs when the
            // window closes.
            window.Initialize(_expeditionResultVO.up_rank_num, _expeditionResultVO.up_max_ap, onCloseAction);
            WindowManager.OpenWithModal(window, true);
        }

        public void OpenNewAreaDialogWindow()
        {
            List<Dictionary<string, string>> openAreas = _expeditionResultVO.open_areas;
            GameObject prefab = _openAreaPrefab;

            // Once the new-area dialog finishes, the run continues with the event enemy point
            // window.
            OpenAreaDialog.Show(prefab, openAreas, () => OpenEventEnemyPointWindow());
        }

        public void OpenTimeAttackResultWindow()
        {
            // With no time-attack data the window run ends here.
            if(_expeditionResultVO.time_attack == null){
                return;
            }

            var window = GameObject.Instantiate(_timeAttackResultWindowPrefab).GetComponent<TimeAttackResultWindow>();
            window.Initialize(_expeditionResultVO, App.core.currentAreaVO, OpenTimeAttackRewardWindow);
            WindowManager.OpenWithModal(window);
        }

        public void OpenTimeAttackRewardWindow()
        {
            // Reached only as the close action of the time-attack result window, which opens only
            // when time_attack is set.
            List<TimeAttackRecordVO> records = _expeditionResultVO.time_attack.records;
            if(records == null || records.Count == 0){
                return;
            }

            string msg = "以下の報酬を受け取りました。\n";
            // Reward types 1 and 2 add a line with the item name and count, type 3 adds a line
            // with only the count, and other types add nothing.
            foreach(var record in records){
                switch(record.reward_type){
                    case 1:
                    case 2:
                        msg += ("\n" + record.reward_item.name + "x" + record.reward_count);
                        break;
                    case 3:
                        msg += ("\n神力x" + record.reward_count);
                        break;
                }
            }

            WindowManager.OpenWithModal(ConfirmWindow.Build("報酬", msg, null, "閉じる"));
        }

        public void OpenEventEnemyPointWindow()
        {
            if(_expeditionResultVO.eventEnemyPointResultVOs.Count > 0){
                string msg = string.Empty;
                // Enemies are listed from the highest point value down; the total is the sum of
                // point × count, e.g. 50P × 3 and 10P × 2 give 170P.
                var items = _expeditionResultVO.eventEnemyPointResultVOs.OrderByDescending(vo => vo.point);
                int totalPoint = 0;

                foreach(var item in items){
                    msg += item.enemy_name + " : " + item.point + "P × " + item.count + "\n";
                    totalPoint += (item.point * item.count);
                }

                msg += "\n\n合計" + totalPoint + "P獲得！";

                // Closing this window goes on to event rewards, then the time-attack result.
                var window = ConfirmWindow.Build("討伐ポイント獲得", msg, () => OpenGetEventRewardWindow(OpenTimeAttackResultWindow));
                var content = window.FindDeep("MainText");
                // The window's main text is centred for this point list.
                content.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

                WindowManager.OpenWithModal(window);
            }else{
                OpenTimeAttackResultWindow();
            }
        }

        public void OpenGetEventRewardWindow(Action callback)
        {
            // With no event rewards, the next step runs at once, so the run does not stop here.
            if(_expeditionResultVO.eventRewardVOs.Count == 0){
                callback();
                return;
            }

            var window = GameObject.Instantiate(_getEventRewardWindowPrefab).GetComponent<GetEventRewardWindow>();
            window.Initialize(_expeditionResultVO.eventRewardVOs, callback);
            WindowManager.OpenWithModal(window);
        }

        void OpenItemDetailWindow(ItemVO itemVO)
        {
            _itemDetailWindowGO.FindDeep("ItemInfoWrapper").GetComponent<ItemInfoGameObject>().SetData(itemVO);
            // Opens the detail panel by scaling it from its current size to 1 over 0.1 seconds.
            _itemDetailWindowGO.transform.scaleTo(0.1f, 1);
        }

        public void CloseItemDetailWindow()
        {
            _itemDetailWindowGO.transform.scaleTo(0.1f, 0);
        }

        public void BuildLoadAsseBundleNameList(TimeAttackVO vo)
        {
            if(vo != null){
                // Queues the time-attack icon so Initialize can find its texture in the asset map.
                loadAssetBundleNameList.Add(vo.icon_path);
            }
        }

        protected override void OnQuitCompleteLocal()
        {
            // Dispose runs first, then App.refreshGoKit is set.
            Dispose();

            App.refreshGoKit = true;
        }

        public override void Dispose()
        {
            // An unfinished chain is completed first, so its tweens end at their final values
            // before the rows they drive are destroyed.
            if(_tweenChain != null && _tweenChain.state != GoTweenState.Complete){
                _tweenChain.complete();
                _tweenChain = null;
            }

            foreach(Transform child in _getItemsListGO.transform){
                GameObject.Destroy(child.gameObject);
            }

            foreach(Transform child in _getSoulsListGO.transform){
                // Soul rows get their own Dispose call before being destroyed; item rows are only
                // destroyed.
                child.GetComponent<GetSoulsListItem>().Dispose();
                GameObject.Destroy(child.gameObject);
            }

            _money.Value = 0;

            base.Dispose();
        }
    }
}
