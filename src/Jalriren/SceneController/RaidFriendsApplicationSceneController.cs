/*
 * Drives a full-screen scene where the player ticks friend candidates, sends friend offers to all
 * of them in one request, and can raise the friend cap through a purchase window. Initialize must
 * supply the candidates, shop entry, counts and callback before the scene enters, because the
 * onBeforeEnter handler registered in Awake builds the scroll list and the count display from
 * those fields. Face icon paths are queued by BuildLoadAsseBundleNameList, and the loaded textures
 * are later read from assetBundleNameToAssetMap when list items are built. The selection list is
 * shared by the item click handler, the apply button state and the offer callback.
 */
namespace Jalriren.SceneController
{
    using System;
    using System.Collections.Generic;
    using Core;
    using Scenes.ExpeditionMenu;
    using Scenes.ExpeditionMenu.Result;
    using UI;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using VO;

    public class RaidFriendsApplicationSceneController : SceneControllerBase
    {
        [SerializeField]
        private GameObject _friendApplyWindowPrefab = null;

        [SerializeField]
        private GameObject _friendExpandConfirmWindowPrefab = null;

        [SerializeField]
        private RankUpWindow _rankUpWindow = null;

        [SerializeField]
        private FriendCandidatesScrollView _scrollView = null;

        [SerializeField]
        private ColorOutlinedTextButton _applyButton = null;

        [SerializeField]
        private ColorOutlinedTextButton _expandButton = null;

        [SerializeField]
        private Text _currentFriendNumText = null;

        [SerializeField]
        private Text _maxFriendNumText = null;

        [SerializeField]
        private GameObject _cantExpandTextGO = null;

        [SerializeField]
        private GameObject _friendMaxTextGO = null;

        [SerializeField]
        private GameObject _selectFriendTextGO = null;

        /// <summary>
        /// Stays null until Initialize runs; onBeforeEnter iterates it when building the list, so
        /// Initialize has to come first.
        /// </summary>
        private List<FriendCandidateVO> _friendCandidateVOs = null;

        /// <summary>
        /// Supplies the price for the expand confirm window and is replaced by the entry that
        /// OnExpanded receives after each expansion.
        /// </summary>
        private PaymentShopVO _expandFriendShopVO = null;

        private int _friendCount = 0;

        private int _friendMaxCount = 0;

        /// <summary>
        /// Candidates currently ticked in the list; its Count enables or disables the apply button
        /// through the observer set up in Awake. It is cleared after a successful offer and in
        /// Dispose.
        /// </summary>
        private List<FriendCandidateVO> _selectedFriendCandidateVOs = new List<FriendCandidateVO>();

        /// <summary>
        /// Held only to be passed unchanged to JoinBossListSceneController.Load when the player
        /// moves on.
        /// </summary>
        private Action _openEventEnemyPointWindow;

        public override string sceneName
        {
            get
            {
                return "RaidFriendsApplication";
            }
        }

        // Override base.
        public override string bgmName
        {
            get
            {
                return SceneControllerBase.bgmContinued;
            }
        }

        public override DisplayType displayType
        {
            get
            {
                return SceneControllerBase.DisplayType.Fullscreen;
            }
        }

        // Base override.
        protected override void Awake()
        {
            base.Awake();
            // ObserveEveryValueChanged polls Count every frame, so the button is enabled only
            // while something is selected: Count 0 disables it and Count 1 enables it. AddTo ends
            // the subscription along with this component.
            _selectedFriendCandidateVOs
                .ObserveEveryValueChanged(a => a.Count)
                .Subscribe(a =>
                {
                    _applyButton.interactable = a > 0;
                })
                .AddTo(this);

            // Runs before the scene is shown, so the list and counters reflect the values that
            // Initialize passed in.
            onBeforeEnter += () =>
            {
                UpdateScrollView(_friendCandidateVOs);
                UpdateFriendCount();
            };
        }

        public void Initialize(
            List<FriendCandidateVO> friendCandidateVOs,
            PaymentShopVO expandFriendshopVO,
            int friendCount,
            int friendMaxCount,
            Action openEventEnemyPointWindow)
        {
            _openEventEnemyPointWindow = openEventEnemyPointWindow;
            _friendCandidateVOs = friendCandidateVOs;
            _expandFriendShopVO = expandFriendshopVO;
            _friendCount = friendCount;
            _friendMaxCount = friendMaxCount;
        }

        private void UpdateScrollView(List<FriendCandidateVO> friendCandidateVOs)
        {
            _scrollView.Init(BuildFriendCandidatesListItemVOs(friendCandidateVOs));
        }

        private void UpdateFriendCount()
        {
            _currentFriendNumText.text = _friendCount.ToString();
            // The cap is shown with a leading slash, for example "/50" beside the current count.
            _maxFriendNumText.text = "/" + _friendMaxCount;

            // The cap counts as reached once the count is equal or higher. At 50 of 50 the count
            // turns yellow and the select prompt is swapped for the max notice.
            var isMax = IsFriendMax();

            if (isMax)
            {
                _currentFriendNumText.color = Color.yellow;
                _friendMaxTextGO.SetActive(true);
                _selectFriendTextGO.SetActive(false);
            }
            else
            {
                _currentFriendNumText.color = Color.white;
                _friendMaxTextGO.SetActive(false);
                _selectFriendTextGO.SetActive(true);
            }
        }

        /// <summary>
        /// フレンドリストのListItemVOを作成
        /// </summary>
        /// <returns>The friend candidates list item v os.</returns>
        /// <param name="friendCandidateVOs">Friend candidate v os.</param>
        public List<FriendCandidatesListItemVO> BuildFriendCandidatesListItemVOs(List<FriendCandidateVO> friendCandidateVOs)
        {
            // Builds one item per candidate, in list order, and each item starts unselected. The
            // texture lookup only works if the face icon path was queued through
            // BuildLoadAsseBundleNameList and has been loaded.
            var friendCandidatesListItemVOs = new List<FriendCandidatesListItemVO>();

            foreach (var friendCandidateVO in friendCandidateVOs)
            {
                var friendCandidatesListItemVO = new FriendCandidatesListItemVO();
                friendCandidatesListItemVO.support_face_icon =
                    (Texture2D)assetBundleNameToAssetMap[friendCandidateVO.support_unit_vo.face_icon_image_path];
                friendCandidatesListItemVO.friendCandidateVO = friendCandidateVO;
                friendCandidatesListItemVO.isSelected = false;
                friendCandidatesListItemVO.onClick = OnClickFriendListItem;

                friendCandidatesListItemVOs.Add(friendCandidatesListItemVO);
            }

            return friendCandidatesListItemVOs;
        }

        private void OnClickFriendListItem(FriendCandidateVO friendCandidateVO, bool isSelected)
        {
            // Adds on select and removes on deselect. Remove drops only the first matching entry,
            // and a missing one is ignored.
            if (isSelected)
            {
                _selectedFriendCandidateVOs.Add(friendCandidateVO);
            }
            else
            {
                _selectedFriendCandidateVOs.Remove(friendCandidateVO);
            }
        }

        private bool IsFriendMax()
        {
            return _friendCount >= _friendMaxCount;
        }

        public void OnClickApplicationButton()
        {
            // Collects the player ids of every selected candidate so they can be sent together in
            // one multi-offer request.
            var ids = new List<int>();
            var friendNames = string.Empty;
            foreach (var friendCandidateVO in _selectedFriendCandidateVOs)
            {
                ids.Add(friendCandidateVO.player_id);

                friendNames += "・" + friendCandidateVO.player_vo.name + "\n";
            }

            // The callback opens the result window with the current selection, sets friend_status
            // on each sent candidate, then clears the selection and rebuilds the list. The rebuild
            // shows every item unselected again, which keeps it consistent with the emptied
            // selection list.
            App.proxy.friendProxy.SendMultiOffer(ids, () =>
            {
                var friendsApplyWindow = Instantiate(_friendApplyWindowPrefab).GetComponent<FriendsApplyWindow>();
                // The window is initialized before the selection list is cleared, so it still
                // receives the candidates that were just sent.
                friendsApplyWindow.Initialize(_selectedFriendCandidateVOs);
                WindowManager.OpenWithModal(friendsApplyWindow, true);

                foreach (FriendCandidateVO friendCandidateVO in _selectedFriendCandidateVOs)
                {
                    friendCandidateVO.friend_status = 2;
                }

                _selectedFriendCandidateVOs.Clear();
                _scrollView.Init(BuildFriendCandidatesListItemVOs(_friendCandidateVOs));
            });
        }

        /// <summary>
        /// Passed to the confirm window as the completion callback. It keeps the returned shop
        /// entry for the next expansion and adds the game-configured increment to the cap, so a cap
        /// of 50 with an increment of 5 becomes 55, and then refreshes the display.
        /// </summary>
        private void OnExpanded(PaymentShopVO paymentShopVO)
        {
            _expandFriendShopVO = paymentShopVO;
            _friendMaxCount +=
                App.core.gameInfoVO.increase_friend_max_num_by_item;

            UpdateFriendCount();
        }

        public void OnClickOpenExpandConfirmWindow()
        {
            var friendExpandConfirmWindow =
                Instantiate(_friendExpandConfirmWindowPrefab).GetComponent<FriendExpandConfirmWindow>();
            // Hands the window the current price, the player's points, the current cap and
            // OnExpanded. _expandFriendShopVO must be non-null here.
            friendExpandConfirmWindow.Initialize(
                _expandFriendShopVO.buy_point_price,
                App.core.playerVO.point,
                _friendMaxCount,
                OnExpanded);

            WindowManager.OpenWithModal(friendExpandConfirmWindow, true);
        }

        public void OnClickNextButton()
        {
            // The first two arguments are passed as null, and the stored callback goes forward to
            // the next scene.
            JoinBossListSceneController.Load(null, null, _openEventEnemyPointWindow);
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        /// <summary>
        /// Must run before the scene's assets load so the later lookups in
        /// BuildFriendCandidatesListItemVOs find each icon. Duplicate paths are appended as they
        /// come.
        /// </summary>
        public void BuildLoadAsseBundleNameList(List<FriendCandidateVO> friendCandidateVOs)
        {
            foreach (var friendCandidateVO in friendCandidateVOs)
            {
                loadAssetBundleNameList.Add(friendCandidateVO.support_unit_vo.face_icon_image_path);
            }
        }

        public override void Dispose()
        {
            // The base clean-up runs first, and then the selection is emptied, so a reused
            // controller starts with nothing ticked.
            base.Dispose();

            _selectedFriendCandidateVOs.Clear();
        }
    }
}
