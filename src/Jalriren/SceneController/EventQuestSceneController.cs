/*
 * Drives the event quest scene. The static Load can first refresh exchange data through the
 * exchange proxy. LoadScene then loads the scene asynchronously and calls Initialize, which reads
 * App.core.eventQuestVO and fills the event item, period text, banner and region button. The
 * exchange and quest lists are rebuilt each time the scene is about to enter. LoadQuest repeats
 * the data refresh and rebuilds both lists after a row reports a received reward. Update pulses
 * the region button while it is shown, and Dispose releases both scroll views.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.School.Quest;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    /// <summary>
    /// イベントクエストシーンのコントローラ
    /// </summary>
    public class EventQuestSceneController : SceneControllerBase
    {
        [SerializeField] BalloonMove _balloonMove;
        [SerializeField] Text _balloonMoveSerif;
        [SerializeField] Text _eventItemName;      // 交換において、払うもの
        [SerializeField] Text _eventItemNum;
        [SerializeField] ItemIcon _eventItemIcon;

        [SerializeField] GameObject _eventBannerGO;
        [SerializeField] EventExchangeScrollView _scrollView;
        [SerializeField] QuestScrollView _questScrollView;     // the event's quests (EventQuestListItem rows)


        // 地域選択ボタン
        [SerializeField] GameObject _eventRegionButtonGO;
        [SerializeField] EquipmentIconTextures _equipIconTextures;

        /// <summary>
        /// This field is set together with _eventQuestVO in Initialize and LoadQuest.
        /// UpdateExchangeScrollView reads it, so one of those must run first.
        /// </summary>
        List<ExchangeItemVO> _exchangeItemVOs;
        EventQuestVO _eventQuestVO;
        List<EventExchangeListItemVO> _eventExchangeListItemVOs;

        public override string sceneName
        {
            get
            {
                return "EventQuest";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        public static void Load(bool loadNecessary = true, Action returnButtonCallback = null)
        {
            if (loadNecessary)
            {
                // With loadNecessary false, the scene opens on whatever event data App.core
                // already holds.
                Core.App.proxy.exchangeProxy.LoadEventExchange(() =>
                {
                    LoadScene(returnButtonCallback);
                });
            }
            else
            {
                LoadScene(returnButtonCallback);
            }
        }

        public void LoadQuest()
        {
            Core.App.proxy.exchangeProxy.LoadEventExchange(() =>
            {
                _eventQuestVO = App.core.eventQuestVO;
                _exchangeItemVOs = _eventQuestVO.exchange_list;
                setEventInfo();

                UpdateExchangeScrollView();
                UpdateQuestScrollView();
            });
        }

        public static void LoadScene(Action returnButtonCallback = null)
        {
            Core.App.sceneLoader.LoadSceneAsync("EventQuest", (c) =>
            {
                EventQuestSceneController controller = c as EventQuestSceneController;
                // Initialize dereferences App.core.eventQuestVO, so that value must already exist
                // when the scene finishes loading.
                controller.Initialize();
                if (returnButtonCallback != null)
                {
                    // The return action is replaced only when a callback is given. Otherwise the
                    // School scene default set in Awake stays.
                    controller.onReturnButtonClick = () =>
                    {
                        returnButtonCallback();
                    };
                }
            });
        }
        public static void LoadSceneWithoutVO(Action returnButtonCallback = null)
        {
            // シーン遷移
            Core.App.sceneLoader.LoadSceneAsync("EventQuest", (c) =>
            {
                EventQuestSceneController controller = c as EventQuestSceneController;
                controller.Initialize();
                if (returnButtonCallback != null)
                {
                    controller.onReturnButtonClick = () =>
                    {
                        returnButtonCallback();
                    };
                }
            });
        }

        public void Initialize()
        {
            _eventQuestVO = App.core.eventQuestVO;
            _exchangeItemVOs = _eventQuestVO.exchange_list;

            setEventInfo();
        }

        void setEventInfo()
        {
            // なにか使ってイベント項目を獲得するイベント
            _eventItemIcon.SetItemIcon(_eventQuestVO.event_item_vo);
            _eventItemNum.text = _eventQuestVO.event_item_num.ToString();
            _eventItemName.text = _eventQuestVO.event_item_vo.name;

            string eventTo = "開催期間は" + _eventQuestVO.event_to_value + "までです。";
            string exchangeDue = "<color=#ff0000ff>(交換期日" + _eventQuestVO.receiving_period_value + "まで)</color>";
            _balloonMoveSerif.text = eventTo + "\n" + exchangeDue;
            _balloonMoveSerif.alignment = TextAnchor.MiddleCenter;

            // The banner texture comes from banner_img_path. Below, the region button shows only
            // when the region flag is set and the end time is later than now. ParseExact fills the
            // missing year with the current one and throws FormatException if event_to_value
            // doesn't match the pattern.
            _eventBannerGO.GetComponent<WWWTexture>().setTexture(_eventQuestVO.banner_img_path);

            // 地域選択ボタンの制御
            _eventRegionButtonGO.SetActive(
                _eventQuestVO.event_region_flg // 地域使用フラグ
                && DateTime.ParseExact(_eventQuestVO.event_to_value, "MM月dd日 HH:mm", null) > DateTime.Now // 終了時間
            );
        }

        protected override void Awake()
        {
            base.Awake();

            // This default applies unless LoadScene replaces onReturnButtonClick.
            onReturnButtonClickDefault = SchoolSceneController.Load;
            onBeforeEnter += () =>
            {
                // Both lists are rebuilt each time the scene is about to enter, from the data last
                // read into the fields.
                UpdateExchangeScrollView();
                UpdateQuestScrollView();
            };
            onEnterComplete += () =>
            {
                _balloonMove.StartAnimation();
            };
        }

        float _sec = 0f;
        protected override void Update()
        {
            // The early return also stops _sec from advancing, so the pulse pauses while the
            // button is hidden.
            if (_eventRegionButtonGO == null || !_eventRegionButtonGO.activeSelf) return;
            // 周期1秒のサイン波で振動
            var rectTransform = _eventRegionButtonGO.GetRectTransform();
            // The scale swings 2% either side of 1 once per second. At _sec = 0.25 the scale is
            // 1.02, at 0.75 it is 0.98, and z is kept.
            float value = 1 + Mathf.Sin(2f * Mathf.PI * _sec) * 0.02f;
            rectTransform.localScale = new Vector3(value, value, rectTransform.localScale.z);

            _sec += Time.deltaTime;
        }

        public override void Dispose()
        {
            // Either view may be null, so each is checked before disposal. base.Dispose runs last.
            if (_scrollView != null)
            {
                _scrollView.Dispose();
            }
            if (_questScrollView != null)
            {
                _questScrollView.Dispose();
            }
            base.Dispose();
        }

        // The quests of the event's NPC; a row receives its reward, a received one reloads this scene's lists.
        void UpdateQuestScrollView()
        {
            App.proxy.questProxy.LoadQuests(_eventQuestVO.npc_code, (questVOs, npcCode) =>
            {
                // callback is not set, so tapping a row does nothing and only the receive button
                // acts. Its completion runs LoadQuest. Each row gets its own ReactiveProperty,
                // starting at 0.
                _questScrollView.Init(questVOs.Select(vo => new QuestsListItemVO { questVO = vo, equipmentIconTextures = _equipIconTextures,
                    callbackReceive = LoadQuest, leftSecFromAPICalled = new UniRx.ReactiveProperty<float>(0) }).ToList());
            });
        }

        void UpdateExchangeScrollView()
        {
            _eventExchangeListItemVOs = BuildExchangesListItemVOs(_exchangeItemVOs);
            _scrollView.Init(_eventExchangeListItemVOs);
            // An empty list opens a modal whose close button returns to the School scene.
            if (_eventExchangeListItemVOs.Count <= 0)
            {
                ShowEmptyQuest();
                return;
            }
        }

        List<ExchangeItemVO> GetFilterdExchangesList(List<ExchangeItemVO> exchangeItemVOs)
        {
            // OrderByDescending on the bool puts achieved entries first, then sorts by sort_order
            // ascending within each group. For example, an achieved entry with order 5 comes
            // before an unachieved one with order 1.
            var filteredExchanges = exchangeItemVOs.OrderByDescending(exchangeItemVO => exchangeItemVO.achieved).ThenBy(exchangeItemVO => exchangeItemVO.sort_order);
            return filteredExchanges.ToList();
        }

        public void OnClickEventRegionButton()
        {
            // Returning from the region scene calls Load with its defaults, which refetches
            // exchange data before reopening this scene.
            SoloBattleRegionListScene.Load(true, () => Load());
        }

        /// <summary>
        /// 交換一覧用の一覧データを作成する
        /// </summary>
        List<EventExchangeListItemVO> BuildExchangesListItemVOs(List<ExchangeItemVO> exchangeItemVOs)
        {
            List<EventExchangeListItemVO> vos = new List<EventExchangeListItemVO>();
            var _filterdExchanges = GetFilterdExchangesList(exchangeItemVOs);
            foreach (ExchangeItemVO exchangeItemVO in _filterdExchanges)
            {
                EventExchangeListItemVO vo = new EventExchangeListItemVO();
                vo.exchangeItemVO = exchangeItemVO;
                vo.equipmentIconTextures = _equipIconTextures;
                // A tap on any row opens EventQuestInfoSceneController.Load, and LoadQuest runs
                // again after a receive.
                vo.callback = EventQuestInfoSceneController.Load;
                vo.callbackReceive = LoadQuest;
                vos.Add(vo);
            }
            return vos;
        }

        protected override void OnQuitCompleteLocal()
        {
            // Quitting routes to the same Dispose, so the scroll views are released on this path
            // too.
            Dispose();
        }

        void ShowEmptyQuest()
        {
            ConfirmWindow confirmWindow = ConfirmWindow.Build("確認", "イベント試練がありません",
                () =>
                {
                    SchoolSceneController.Load();
                },
                "閉じる");
            WindowManager.OpenWithModal(confirmWindow);
        }
    }
}
