/*
 * Fills one row of the event quest table from a QuestsListItemVO. UpdateContent sets the title,
 * reward, status markers and wait timer, then rewires the row and receive buttons. The receive
 * button disables itself, completes the quest through the quest proxy and shows a confirmation.
 * Closing that confirmation plays a story, opens the experience result scene or runs the row's
 * receive callback. Dispose releases the timer subscription along with both buttons' listeners.
 */
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.School.Quest
{
    [RequireComponent(typeof(Button))]
    public class EventQuestListItem : TableViewCell<QuestsListItemVO>
    {
        [SerializeField] Button _button;
        [SerializeField] Text _requireNum;
        [SerializeField] Text _questName;
        [SerializeField] GameObject _orderGO;
        [SerializeField] GameObject _orderOnGO;
        [SerializeField] GameObject _exclamationGO;
        [SerializeField] Image _rewardPowerIcon;
        [SerializeField] Image _rewardMoneyIcon;
        [SerializeField] ItemIcon _rewardItemIcon;
        [SerializeField] RawImage _rewardSoulIcon;
        [SerializeField] GameObject _rewardExpIcon;
        [SerializeField] Text _rewardName;
        [SerializeField] Button _receiveButton;
        [SerializeField] Image _clearBackGround;
        [SerializeField] Image _defaultBackGround;
        [SerializeField] GameObject _nextAcceptTime;
        [SerializeField] Text _nextAcceptTimeText;

        /// <summary>
        /// Holds at most one subscription, because SubscribeReturnableTimer disposes the previous
        /// one before storing a new one.
        /// </summary>
        IDisposable _returnableTimerSubscription;

        public override void Dispose()
        {
            DisposeTimerSubscription();
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();
            }
            if (_receiveButton != null)
            {
                _receiveButton.onClick.RemoveAllListeners();
            }
            
        }

        public override void UpdateContent(QuestsListItemVO itemData)
        {
            QuestVO questVO = itemData.questVO;
            UpdateRequirement(itemData);
            UpdateReward(itemData);
            UpdateStatus(questVO);
            // Both buttons drop their old listeners before adding new ones, so a repeated
            // UpdateContent leaves one handler on each.
            SubscribeReturnableTimer(itemData);

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                // The row button acts only when callback is set. It is also non-interactable while
                // a wait time is pending.
                if (itemData.callback != null)
                {
                    itemData.callback(questVO);
                }
            });

            _receiveButton.interactable = true;
            _receiveButton.onClick.RemoveAllListeners();
            _receiveButton.onClick.AddListener(() =>
            {
                _receiveButton.interactable = false;
                // Re-enabling is appended to callbackReceive, so the button comes back when that
                // callback runs. The second delegate given to the quest proxy re-enables it
                // directly.
                itemData.callbackReceive += () => { _receiveButton.interactable = true; };
                OnClickReceiveButton(questVO, itemData.callbackReceive);
            });
        }

        void UpdateStatus(QuestVO questVO)
        {
            Debug.logger.LogWarning("Warning", "QuestListItem.UpdateState: " +
                questVO.title + " quest_type:" + questVO.quest_type + " status:" + questVO.status +
                " complete_count:" + questVO.completion_count + " progress_count:" + questVO.progress_count);

            switch (questVO.status)
            {
                // Statuses -1 and 1 show the order marker, or its on state, only for quests that
                // aren't auto-accepted. Status 2 shows the receive group, and any other status
                // hides every marker.
                case -1:
                    // 新規
                    SetOrderStatus(!questVO.is_auto_accept, false, false);
                    UpdateRequirement(questVO);
                    UpdateNextAcceptTime(questVO);
                    break;
                case 1:
                    // 受付中
                    SetOrderStatus(false, !questVO.is_auto_accept, false);
                    UpdateRequirement(questVO);
                    UpdateNextAcceptTime(questVO);
                    break;
                case 2:
                    // 完了可能
                    SetOrderStatus(false, false, true);
                    UpdateRequirement(questVO);
                    UpdateNextAcceptTime(questVO);
                    break;
                default:
                    SetOrderStatus(false, false, false);
                    UpdateRequirement(questVO);
                    UpdateNextAcceptTime(questVO);
                    break;
            }
        }

        void UpdateNextAcceptTime(QuestVO questVO)
        {
            // Any positive wait, such as 30 seconds, shows the wait panel and disables the row
            // button. A wait of 0 or less hides the panel.
            if (questVO.until_next_accept_sec > 0)
            {
                _nextAcceptTime.SetActive(true);
                _button.interactable = false;
            } else{
                _nextAcceptTime.SetActive(false);
                _button.interactable = true;
            }
        }

        /// <summary>
        /// 帰ってこれるクエストの残り有効時間を表示する
        /// </summary>
        void SubscribeReturnableTimer(QuestsListItemVO questsListItemVO)
        {
            // Without a reactive property, the timer text keeps its previous contents.
            if (questsListItemVO.leftSecFromAPICalled == null) { return; }

            DisposeTimerSubscription();
            _returnableTimerSubscription = questsListItemVO.leftSecFromAPICalled.Select(a =>
            {
                // Each emitted value is the number of seconds since the API call. With 120 seconds
                // to wait and 30 elapsed, the text shows 90 seconds. Past the wait it shows 0
                // instead of a negative time.
                float leftSec = questsListItemVO.questVO.until_next_accept_sec - a;
                return Utils.ConvertSecToTimeString(leftSec > 0 ? leftSec : 0, false, false);
            }).SubscribeToText(_nextAcceptTimeText);
        }

        void DisposeTimerSubscription()
        {
            if (_returnableTimerSubscription != null) { _returnableTimerSubscription.Dispose(); _returnableTimerSubscription = null; }
        }

        void UpdateRequirement(QuestVO questVO)
        {
            _requireNum.text = "x" + questVO.completion_count;
            // The count text is white only when the quest can be completed. Otherwise it takes the
            // hex color.
            if (questVO.status == 2)
            {
                _requireNum.color = Color.white;
            }
            else
            {
                _requireNum.color = Utils.ConvertHexToColor(0xFF4E4EFF);
            }
        }

        void SetOrderStatus(bool order, bool orderOn, bool achieved)
        {
            _orderGO.SetActive(order);
            _orderOnGO.SetActive(orderOn);

            // The receive button, clear background and exclamation mark share one flag, so they
            // always appear together.
            _receiveButton.gameObject.SetActive(achieved);
            _clearBackGround.gameObject.SetActive(achieved);
            _exclamationGO.SetActive(achieved);
        }

        void UpdateRequirement(QuestsListItemVO itemData)
        {
            QuestVO questVO = itemData.questVO;
            _questName.text = questVO.title;
        }

        void UpdateReward(QuestsListItemVO itemData)
        {
            QuestVO questVO = itemData.questVO;

            // Each reward kind toggles its own icon, but all of them write the same _rewardName in
            // turn. With several positive rewards, the text shows the last one checked, in the
            // order power, money, exp, soul, item. If none is positive, the text keeps its
            // previous value.
            if (questVO.reward_power > 0)
            {
                _rewardPowerIcon.gameObject.SetActive(true);
                _rewardName.text = questVO.reward_power + "神力";
            }
            else
            {
                _rewardPowerIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_money > 0)
            {
                _rewardMoneyIcon.gameObject.SetActive(true);
                _rewardName.text = questVO.reward_money + "文";
            }
            else
            {
                _rewardMoneyIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_exp > 0)
            {
                _rewardExpIcon.SetActive(true);
                _rewardName.text = questVO.reward_exp + "経験値";
            }
            else
            {
                _rewardExpIcon.SetActive(false);
            }

            if (questVO.reward_soul_num > 0)
            {
                _rewardSoulIcon.gameObject.SetActive(true);
                _rewardName.text = Jalriren.Core.App.proxy.inventoryProxy.GetSoulName(questVO.reward_soul_code) + " x " + questVO.reward_soul_num;
                _rewardSoulIcon.texture = Jalriren.Core.App.Instance.itemIconManager.GetSoulIconTextureFromCode(questVO.reward_soul_code);
            }
            else
            {
                _rewardSoulIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_item_count > 0)
            {
                _rewardItemIcon.gameObject.SetActive(true);
                // is_reward_equipment picks the equipment or the item icon style for the same path
                // and rarity.
                if (questVO.is_reward_equipment)
                    _rewardItemIcon.SetEquipmentIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                else
                    _rewardItemIcon.SetItemIcon(questVO.reward_item_icon_path, questVO.reward_item_rarity);
                _rewardName.text = questVO.reward_item_name + " x " + questVO.reward_item_count;
            }
            else
            {
                _rewardItemIcon.gameObject.SetActive(false);
            }
        }

        void OnClickReceiveButton(QuestVO questVO, Action callBack)
        {
            // A null quest makes no call to the quest proxy.
            if (questVO == null)
            {
                return;
            }
            // The first delegate shows the confirmation, and its close action decides what
            // follows. The second delegate only makes the receive button interactable again.
            Jalriren.Core.App.proxy.questProxy.CompleteWithCheckItemLimitOver(questVO, (storyVO, resultVO) =>
            {
                ConfirmWindow confirmWindow = ConfirmWindow.Build("確認", "報酬を受け取りました",
                    () =>
                    {
                        if (storyVO != null)
                        {
                            // A story with scenes is played before the callback. A story with no
                            // scenes logs an error and calls back at once.
                            if (storyVO.sceneVOs.Count > 0)
                            {
                                Jalriren.Core.StoryManager.Instance.storyPlay(storyVO, () => { if (callBack != null) callBack(); });
                            }
                            else
                            {
                                Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
                                if (callBack != null) callBack();
                            }
                        }
                        else if (questVO.reward_exp > 0)
                        {
                            // On this path the experience result scene is loaded instead of
                            // calling callBack, so the scene's lists are not reloaded here.
                            QuestResultExpSceneController.LoadScene(questVO, resultVO, true);
                        }
                        else
                        {
                            if (callBack != null) callBack();
                        }
                    },
                    "閉じる");
                WindowManager.OpenWithModal(confirmWindow);
            },
            () =>
            {
                _receiveButton.interactable = true;
            });
        }
    }
}
