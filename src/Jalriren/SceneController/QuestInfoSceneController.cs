/*
 * Drives the quest detail screen: Load opens the "QuestInfo" scene and hands the loaded controller
 * a QuestVO through Init. Init stores it in _questVO and fills the requirement, reward, status and
 * condition areas, plus a per-target list when quest_type is 2. Button wiring and the achievement
 * stamp wait until onEnterComplete fires. The order, cancel and decide handlers send the quest to
 * App.proxy.questProxy, show a ConfirmWindow, may play a story, then load another scene. Quitting
 * disables the buttons, hides the stamp and clears _questVO through Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using System.Collections;
using Jalriren.Sound;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Reached through the static Load, which supplies the quest; until Init runs, _questVO is null
    /// and the order and decide handlers return without acting.
    /// </summary>
    public class QuestInfoSceneController : SceneControllerBase
    {
        /// <summary>
        /// Must match the scene name passed to LoadSceneAsync in Load.
        /// </summary>
        public override string sceneName { get { return "QuestInfo"; } }
        public override string explainText { get { return string.Empty; } }

        /// <summary>
        /// Balloon whose animation starts in the onEnterComplete handler set up by Init.
        /// </summary>
        [SerializeField]
        private BalloonMove _balloonMove;
        [SerializeField]
        private Text _balloonSerif;
        /// <summary>
        /// Requirement area: the item icon appears for quest_type 1, where _spacerGO is hidden; for
        /// any other type _spacerGO is shown instead, and _requireNumGO holds the remaining count
        /// and its unit text.
        /// </summary>
        [SerializeField]
        private ItemIcon _requireItemIcon;
        [SerializeField]
        private Text _requireNum;
        [SerializeField]
        private Text _requireItemUnit;
        [SerializeField]
        private GameObject _requireNumGO;
        [SerializeField]
        private GameObject _spacerGO;
        [SerializeField]
        private Text _questName;
        [SerializeField]
        private Text _detail;
        [SerializeField]
        private GameObject _conditionGO;
        /// <summary>
        /// Condition icons toggled in Init from daily_flg, wday_type and consecutive_flg.
        /// </summary>
        [SerializeField]
        private GameObject _repeatIconGO;
        [SerializeField]
        private GameObject _dailyIconGO;
        [SerializeField]
        private GameObject _weeklyIconGO;
        /// <summary>
        /// Container for the power, money, exp and soul rows; UpdateReward hides it when all four
        /// values are zero or less.
        /// </summary>
        [SerializeField]
        private GameObject _rewardValuesGO;
        [SerializeField]
        private GameObject _rewardItemGO;
        [SerializeField]
        private RawImage _rewardPowerIcon;
        [SerializeField]
        private Text _rewardPower;
        [SerializeField]
        private RawImage _rewardMoneyIcon;
        [SerializeField]
        private Text _rewardMoney;
        [SerializeField]
        private RawImage _rewardExpIcon;
        [SerializeField]
        private Text _rewardExp;
        [SerializeField]
        private RawImage _rewardSoulIcon;
        [SerializeField]
        private Text _rewardSoul;
        [SerializeField]
        private ItemIcon _rewardItemIcon;
        [SerializeField]
        private Text _rewardItemName;
        [SerializeField]
        private Text _rewardItemNum;
        [SerializeField]
        private GameObject _rewardExpDescription;
        /// <summary>
        /// Stamp and sound revealed by Achieved, half a second after entry, for status 2.
        /// </summary>
        [SerializeField]
        private Animator _achievedStamp;
        [SerializeField]
        private SEContainer _achievedSE;
        /// <summary>
        /// Decide claims the reward; the order button is rebound in Init to accept or to cancel
        /// depending on status.
        /// </summary>
        [SerializeField]
        private ColorOutlinedTextButton _decideButton;
        [SerializeField]
        private ColorOutlinedTextButton _orderButton;

        /// <summary>
        /// Cloned once per target by InstantiateTargetTexts; each clone needs children reachable as
        /// "Name", "Complete" and "Count" with a "Value" under "Count".
        /// </summary>
        [SerializeField]
        private GameObject _textListItemPrefab;
        [SerializeField]
        private Transform _targetItemListParent;
        [SerializeField]
        private GameObject _targetDetailTitle;
        [SerializeField]
        private GameObject _targetDetail;
        [SerializeField]
        private GameObject _targetScrollBar;

        // Variables.
        private QuestVO _questVO;

        /// <summary>
        /// Disabling both buttons before Dispose keeps a press during teardown from starting a
        /// request.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            _achievedStamp.gameObject.SetActive(false);
            _decideButton.interactable = false;
            _orderButton.interactable = false;

            Dispose();
        }

        /// <summary>
        /// With _questVO null, OnClickDecideButton and OnClickOrderButton return early.
        /// </summary>
        public override void Dispose()
        {
            _questVO = null;

            base.Dispose();
        }

        protected override void Awake()
        {
            base.Awake();

            // The return button reloads the quest scene with the fixed argument 101, whereas the
            // other exits pass the quest's npc_code.
            onReturnButtonClickDefault =
                (() =>
            {
                QuestSceneController.Load(101, null);
            });

            // Clearing first ensures OnClickDecideButton is the sole listener on the decide
            // button.
            _decideButton.onClick.RemoveAllListeners();
            _decideButton.onClick.AddListener(OnClickDecideButton);

            _balloonSerif.text = "試練の詳細確認と、条件を達成している場合は\n報酬が受け取れますよ〜。";
        }

        /// <summary>
        /// Init runs in the load callback, once the scene's controller exists, and receives the
        /// quest captured here.
        /// </summary>
        public static void Load(QuestVO questVO)
        {
            SceneLoader.Instance.LoadSceneAsync("QuestInfo", delegate (SceneControllerBase c){
                var n = c as QuestInfoSceneController;
                n.Init(questVO);
            });
        }

        public void Init(QuestVO questVO)
        {

            _questVO = questVO;

            // Update.
            UpdateRequirement(_questVO);
            // UpdateStatus runs after UpdateRequirement, so its decision on _requireNumGO is the
            // last word for that object.
            UpdateReward(_questVO);
            // This picks which button is visible; the lines below then disable both until the
            // entry transition ends.
            UpdateStatus(_questVO);

            // Condition icon.
            _dailyIconGO.SetActive(questVO.daily_flg);
            // Any non-negative wday_type shows the weekly icon: 0 shows it, -1 hides it.
            _weeklyIconGO.SetActive(questVO.wday_type >= 0);
            _repeatIconGO.SetActive(questVO.consecutive_flg);

            // Only the onEnterComplete handler re-enables these, so presses during the scene
            // transition do nothing.
            _decideButton.interactable = false;
            _orderButton.interactable = false;

            // 詳細
            _detail.text = _questVO.content;

            // 討伐だったら
            if (_questVO.quest_type == 2)
            {
                // For quest_type 2 the target title, list and scroll bar are shown and the list
                // rows are rebuilt.
                _targetDetailTitle.SetActive(true);
                _targetDetail.SetActive(true);
                _targetScrollBar.SetActive(true);

                InstantiateTargetTexts();
            }
            else
            {
                _targetDetailTitle.SetActive(false);
                _targetDetail.SetActive(false);
                _targetScrollBar.SetActive(false);
            }

            // Clearing first stops a repeated Init from stacking several entry handlers on the
            // same event.
            ClearEventOnEnterComplete();
            onEnterComplete += (() =>
            {
                _balloonMove.StartAnimation();

                // Status -1 gets an accept button and 1 a cancel button, both skipped for
                // auto-accept quests; 2 enables decide; any other status leaves both buttons
                // disabled.
                switch (questVO.status)
                {
                    case -1: // 未受注
                        if (!_questVO.is_auto_accept)
                        {
                            _orderButton.interactable = true;
                            // The listener is swapped because one button serves accept (status -1)
                            // and cancel (status 1).
                            _orderButton.onClick.RemoveAllListeners();
                            _orderButton.onClick.AddListener(OnClickOrderButton);

                            var text = _orderButton.GetComponentInChildren<Text>();
                            if (text != null)
                            {
                                text.text = "受注する";
                            }
                        }
                        break;
                    case 1: // 受注済み
                        if (!_questVO.is_auto_accept)
                        {
                            _orderButton.interactable = true;
                            _orderButton.onClick.RemoveAllListeners();
                            _orderButton.onClick.AddListener(OnClickCancelButton);

                            var text = _orderButton.GetComponentInChildren<Text>();
                            if (text != null)
                            {
                                text.text = "キャンセル";
                            }
                        }
                        break;
                    case 2:
                        // The coroutine runs alongside this handler, so decide is usable at once
                        // while the stamp appears half a second later.
                        StartCoroutine(Achieved());
                        _decideButton.interactable = true;
                        break;
                }
            });
        }

        /// <summary>
        /// For quest_type 1 the required item's icon replaces the spacer; the quest title is set
        /// for every type.
        /// </summary>
        private void UpdateRequirement(QuestVO questVO)
        {
            // 蒐集クエストなら
            if (questVO.quest_type == 1)
            {
                _requireItemIcon.gameObject.SetActive(true);
                _requireItemIcon.SetItemIcon(questVO.require_item_icon_path, questVO.require_item_rarity);

                _spacerGO.SetActive(false);
            }
            else
            {
                _requireItemIcon.gameObject.SetActive(false);

                _spacerGO.SetActive(true);
            }

            _questName.text = questVO.title;
        }

        /// <summary>
        /// Each of power, money, exp and soul gets its text and icon shown only when its value is
        /// above zero; e.g. reward_power 50 shows "50 " while reward_power 0 hides both text and
        /// icon.
        /// </summary>
        private void UpdateReward(QuestVO questVO)
        {
            // パワー
            if (questVO.reward_power > 0)
            {
                _rewardPower.gameObject.SetActive(true);
                _rewardPower.text = questVO.reward_power + " ";
                _rewardPowerIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardPower.gameObject.SetActive(false);
                _rewardPowerIcon.gameObject.SetActive(false);
            }

            // お金
            if (questVO.reward_money > 0)
            {
                _rewardMoney.gameObject.SetActive(true);
                _rewardMoney.text = questVO.reward_money + " ";
                _rewardMoneyIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardMoney.gameObject.SetActive(false);
                _rewardMoneyIcon.gameObject.SetActive(false);
            }

            // 経験値
            if (questVO.reward_exp > 0)
            {
                _rewardExp.gameObject.SetActive(true);
                _rewardExp.text = questVO.reward_exp + " ";
                _rewardExpIcon.gameObject.SetActive(true);
                // The exp description follows the exp row, appearing only when reward_exp is above
                // zero.
                _rewardExpDescription.SetActive(true);
            }
            else
            {
                _rewardExp.gameObject.SetActive(false);
                _rewardExpIcon.gameObject.SetActive(false);
                _rewardExpDescription.SetActive(false);
            }

            // ソウル
            if (questVO.reward_soul_num > 0)
            {
                _rewardSoul.gameObject.SetActive(true);

                // 報酬がアイテムだったらアイテム名はいらない
                if (questVO.reward_item_count > 0)
                {
                    // With an item reward the soul row shows just the count, e.g. "3 "; otherwise
                    // it shows the soul name from inventoryProxy followed by "x " and the count.
                    _rewardSoul.text = questVO.reward_soul_num + " ";
                }
                else
                {
                    _rewardSoul.text = Core.App.proxy.inventoryProxy.GetSoulName(questVO.reward_soul_code) + "x " + questVO.reward_soul_num;
                }

                _rewardSoulIcon.gameObject.SetActive(true);
                // The soul icon texture is looked up by reward_soul_code, the same code used for
                // the name.
                _rewardSoulIcon.texture = Core.App.Instance.itemIconManager.GetSoulIconTextureFromCode(questVO.reward_soul_code);
            }
            else
            {
                _rewardSoul.gameObject.SetActive(false);
                _rewardSoulIcon.gameObject.SetActive(false);
            }

            // 全部表示されてなかったら、全部非表示
            if (questVO.reward_power <= 0 && questVO.reward_money <= 0 && questVO.reward_exp <= 0 && questVO.reward_soul_num <= 0)
            {
                _rewardValuesGO.SetActive(false);
            }
            else
            {
                _rewardValuesGO.SetActive(true);
            }

            // アイテム
            if (questVO.reward_item_count > 0)
            {
                _rewardItemGO.SetActive(true);
                // Name and count go into separate texts, e.g. the item name followed by " x " and
                // then "2 ".
                _rewardItemName.text = questVO.reward_item_name + " x ";
                _rewardItemNum.text = questVO.reward_item_count + " ";

                // is_reward_equipment selects the equipment icon style; otherwise the plain item
                // icon is used, both with the reward rarity.
                if (questVO.is_reward_equipment)
                {
                    _rewardItemIcon.SetEquipmentIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                }
                else
                {
                    _rewardItemIcon.SetItemIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                }
            }
            else
            {
                _rewardItemGO.SetActive(false);
            }
        }

        /// <summary>
        /// Sets button visibility and the remaining-count row from status; auto-accept quests that
        /// are not yet achieved show decide instead of order.
        /// </summary>
        private void UpdateStatus(QuestVO questVO)
        {
            switch (questVO.status)
            {
                case -1: // 未受注
                case 1: // 受注済み
                    if (_questVO.is_auto_accept)
                    {
                        _orderButton.gameObject.SetActive(false);
                        _decideButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        _orderButton.gameObject.SetActive(true);
                        _decideButton.gameObject.SetActive(false);
                    }

                    // Remaining count is completion minus progress: completion_count 10 and
                    // progress_count 4 display "6".
                    _requireNum.text = (questVO.completion_count - questVO.progress_count).ToString();
                    // 蒐集クエストかどうかで表示非表示を切り替える
                    switch (questVO.quest_type)
                    {
                        case 1: // 蒐集
                            _requireNumGO.SetActive(true);
                            _requireItemUnit.text = "個";
                            break;
                        case 2: // 討伐
                        case 3:
                            _requireNumGO.SetActive(true);
                            _requireItemUnit.text = "体";
                            break;
                        case 6:
                        case 7:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                            _requireNumGO.SetActive(true);
                            _requireItemUnit.text = "回";
                            break;
                        default:
                            _requireNumGO.SetActive(false);
                            break;
                    }
                    break;
                // Once achieved only decide is shown and the remaining count is hidden.
                case 2: // 達成済み
                    _orderButton.gameObject.SetActive(false);
                    _decideButton.gameObject.SetActive(true);

                    _requireNumGO.SetActive(false);
                    break;
                // Unrecognised statuses hide both buttons and the count row.
                default :
                    _orderButton.gameObject.SetActive(false);
                    _decideButton.gameObject.SetActive(false);
                    _requireNumGO.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Waits 0.5 seconds, then plays the sound and shows the stamp.
        /// </summary>
        private IEnumerator Achieved()
        {
            yield return new WaitForSeconds(0.5f);
            _achievedSE.PlaySE();
            _achievedStamp.gameObject.SetActive(true);
        }

        /// <summary>
        /// Claims the reward, then routes: a story with scenes plays and returns to the quest list;
        /// a story without scenes logs an error and returns; no story with reward_exp above zero
        /// opens the exp result scene; otherwise it returns to the quest list.
        /// </summary>
        private void OnClickDecideButton()
        {
            if (_questVO == null)
            {
                return;
            }

            // A transparent modal under WindowManager blocks input while the request is pending;
            // it is destroyed when the confirm window's callback runs or when the proxy calls the
            // second callback.
            var modal = WindowModal.Build();
            modal.gameObject.GetComponent<Image>().color = Color.clear;
            modal.transform.SetParent(WindowManager.instance.transform, false);

            // The first callback receives the story to play, possibly null, and the expedition
            // result passed on to QuestResultExpSceneController.
            App.proxy.questProxy.CompleteWithCheckItemLimitOver(_questVO, (StoryVO storyVO, ExpeditionResultVO resultVO) =>
            {
                // お題達成報酬を受け取りました
                var window = ConfirmWindow.Build(
                    "確認",
                    "報酬を受け取りました",
                    () =>
                    {
                        // The blocking modal is removed before any scene change or story playback
                        // starts.
                        GameObject.Destroy(modal.gameObject);

                        if (storyVO != null)
                        {
                            if (storyVO.sceneVOs.Count > 0)
                            {
                                StoryManager.Instance.storyPlay(storyVO, () =>
                                {
                                    QuestSceneController.Load(_questVO.npc_code, null);
                                });
                            }
                            else
                            {
                                Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
                                QuestSceneController.Load(_questVO.npc_code, null);
                            }
                        }
                        else if (_questVO.reward_exp > 0)
                        {
                            // 遠征結果演出
                            QuestResultExpSceneController.LoadScene(_questVO, resultVO, false);
                        }
                        else
                        {
                            QuestSceneController.Load(_questVO.npc_code, null);
                        }

                    },
                    "閉じる"
                    );
                WindowManager.OpenWithModal(window, true);
            },
            () =>
            {
                // On this path the modal goes and the screen stays as it was, with decide still
                // enabled.
                GameObject.Destroy(modal.gameObject);
            });
        }

        /// <summary>
        /// completion_target_names and completion_target_counts are comma lists paired by index:
        /// "A,B" with "3,0" gives row A showing 3 and row B showing the Complete marker with its
        /// count hidden. The names set the row count, so counts needs at least as many entries and
        /// each must parse with int.Parse.
        /// </summary>
        private void InstantiateTargetTexts()
        {
            // Old rows are removed first so a repeated Init does not duplicate them.
            ClearTargetTexts();

            var targetNames = _questVO.completion_target_names.Split(',');
            var targetCounts = _questVO.completion_target_counts.Split(',');

            for (int i = 0; i < targetNames.Length; i++)
            {
                var item = (Instantiate(_textListItemPrefab) as GameObject).transform;
                item.SetParent(_targetItemListParent, false);
                item.gameObject.SetActive(true);

                item.FindDeep("Name", false).GetComponent<Text>().text = targetNames[i];

                var complete = item.FindDeep("Complete", true);
                var count = item.FindDeep("Count", true);

                // A count of zero or less marks the target as done; the Value text shows the raw
                // string, not the parsed number.
                if (int.Parse(targetCounts[i]) > 0)
                {
                    complete.SetActive(false);
                    count.FindDeep("Value", false).GetComponent<Text>().text = targetCounts[i];
                }
                else
                {
                    complete.SetActive(true);
                    count.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the old rows are still children until
        /// then.
        /// </summary>
        private void ClearTargetTexts()
        {
            foreach (Transform child in _targetItemListParent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Accepts the quest; the callback brings the refreshed quest list and an optional story.
        /// The list is passed to LoadScene, except when a story has no scenes, where Load with
        /// npc_code is used after logging.
        /// </summary>
        private void OnClickOrderButton()
        {
            if (_questVO == null)
            {
                return;
            }

            // No modal is raised here, unlike the decide path; the confirm window opens only once
            // the proxy responds.
            App.proxy.questProxy.Accept(_questVO.id, _questVO.npc_code, (List<QuestVO> questVOList, StoryVO storyVO) =>
            {
                var window = ConfirmWindow.Build(
                    "確認",
                    "試練を受注しました",
                    delegate {
                        if (storyVO != null)
                        {
                            if (storyVO.sceneVOs.Count > 0)
                            {
                                StoryManager.Instance.storyPlay(storyVO, () =>
                                {
                                    QuestSceneController.LoadScene(questVOList, _questVO.npc_code, null);
                                });
                            }
                            else
                            {
                                Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
                                QuestSceneController.Load(_questVO.npc_code, null);
                            }
                        }
                        else
                        {
                            QuestSceneController.LoadScene(questVOList, _questVO.npc_code, null);
                        }
                    },
                    "閉じる"
                    );
                WindowManager.OpenWithModal(window, true);
            });
        }

        /// <summary>
        /// Cancels the accepted quest and, once the confirm window is closed, reloads the quest
        /// scene for the quest's npc_code; the returned list is not used.
        /// </summary>
        private void OnClickCancelButton()
        {
            App.proxy.questProxy.Cancel(_questVO.id, (List<QuestVO> questVOList) =>
            {
                var window = ConfirmWindow.Build(
                    "確認",
                    "試練をキャンセルしました",
                    () =>
                    {
                        QuestSceneController.Load(_questVO.npc_code, null);
                    },
                    "閉じる"
                    );
                WindowManager.OpenWithModal(window, true);
            });
        }
    }
}
