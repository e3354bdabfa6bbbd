/*
 * Shows one exchange quest and lets the player hand in the required items for its reward. The
 * static Load opens the scene and then calls Init, which fills the requirement, schedule icons,
 * remaining count and reward panels from the QuestVO and keeps it in _questVO. Init also hooks the
 * enter-complete event: the speech balloon animates and, for an achieved quest, the deliver button
 * is enabled and a stamp appears after a short delay. Pressing the button asks for confirmation,
 * completes the quest through the quest proxy and returns to the exchange list. Leaving the scene
 * hides the stamp, disables the button and clears the quest.
 */
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.School;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ExchangeQuestDetailSceneController : SceneControllerBase
    {
        public override string sceneName
        {
            get
            {
                return "ExchangeQuestDetail";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        [SerializeField]
        private BalloonMove balloonMove;

        [SerializeField]
        private Text balloonSerif;

        [SerializeField]
        private Text haveItemNum;

        [SerializeField]
        private Text detailInfo;

        [SerializeField]
        private ItemIcon requireIcon;

        [SerializeField]
        private Text requireItemName;

        [SerializeField]
        private GameObject progressItemNumGO;

        [SerializeField]
        private Text progressItemNum;

        [SerializeField]
        private GameObject dailyIcon;

        [SerializeField]
        private GameObject weeklyIcon;

        [SerializeField]
        private GameObject repeatIcon;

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
        private Animator achievedStamp;

        [SerializeField]
        private SEContainer achievedSE;

        [SerializeField]
        private ColorOutlinedTextButton deliverButton;

        /// <summary>
        /// Quest shown by this scene. Init sets it and Dispose clears it, and OnClickDeliverButton
        /// does nothing while it is null.
        /// </summary>
        private QuestVO _questVO;

        protected override void OnQuitCompleteLocal()
        {
            // Resetting the stamp and button here means a later entry starts with both off. They
            // only come back on through the enter-complete handler that Init adds.
            achievedStamp.gameObject.SetActive(false);
            deliverButton.interactable = false;
            Dispose();
        }

        public override void Dispose()
        {
            _questVO = null;
            base.Dispose();
        }

        protected override void Awake()
        {
            base.Awake();
            onReturnButtonClickDefault = delegate
            {
                SceneLoader.Instance.LoadSceneAsync("ExchangeQuestList");
            };
            // Registered once, in Awake. Init only toggles interactable, so calling Init again
            // does not add more click handlers.
            deliverButton.onClick.AddListener(OnClickDeliverButton);
            balloonSerif.text = "ほう！ワシにこの魚をくれるというのじゃな？\n褒美をうまく活用するんじゃぞ。";
        }

        public static void Load(QuestVO questVO)
        {
            // Init runs in the loader's callback, after the scene's controller exists, so the
            // serialized fields it writes are already bound.
            SceneLoader.Instance.LoadSceneAsync("ExchangeQuestDetail", delegate (SceneControllerBase c)
            {
                ExchangeQuestDetailSceneController exchangeQuestDetailSceneController = c as ExchangeQuestDetailSceneController;
                exchangeQuestDetailSceneController.Init(questVO);
            });
        }

        public void Init(QuestVO questVO)
        {
            _questVO = questVO;
            haveItemNum.text = _questVO.require_item_num.ToString();
            detailInfo.text = _questVO.clear_condition;
            requireIcon.SetItemIcon(questVO.require_item_icon_path, questVO.require_item_rarity);
            requireItemName.text = _questVO.title;
            // Disabled first, because only the enter-complete handler below can turn it on, and
            // only for an achieved quest.
            deliverButton.interactable = false;
            if (questVO.daily_flg)
            {
                dailyIcon.SetActive(true);
            }
            else
            {
                dailyIcon.SetActive(false);
            }

            if (questVO.wday_type != -1)
            {
                weeklyIcon.SetActive(true);
            }
            else
            {
                weeklyIcon.SetActive(false);
            }

            if (questVO.consecutive_flg)
            {
                repeatIcon.SetActive(true);
            }
            else
            {
                repeatIcon.SetActive(false);
            }

            // Shows how many more items are still needed. With completion_count 5 and
            // progress_count 2 the label reads 3. At 5 of 5, or above, the counter is hidden.
            if (questVO.progress_count >= questVO.completion_count)
            {
                progressItemNumGO.SetActive(false);
            }
            else
            {
                progressItemNumGO.SetActive(true);
                progressItemNum.text = (questVO.completion_count - questVO.progress_count).ToString();
            }
            UpdateReward(questVO);

            // Cleared before subscribing, so the handler added below, which captures this questVO,
            // is the one that runs on entering.
            ClearEventOnEnterComplete();
            onEnterComplete += delegate
            {
                balloonMove.StartAnimation();
                if (questVO.achived)
                {
                    // The button is enabled at once, while the stamp and its sound come half a
                    // second later in Achieved.
                    StartCoroutine(Achieved());
                    deliverButton.interactable = true;
                }
            };
        }

        /// <summary>
        /// Each reward kind (power, money, exp, soul) has its number and icon shown only when its
        /// amount is above zero and hidden otherwise, so values from a previous quest never stay on
        /// screen. _rewardValuesGO is shown when at least one of those four amounts is positive,
        /// and _rewardItemGO is shown when reward_item_count is positive.
        /// </summary>
        private void UpdateReward(QuestVO questVO)
        {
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

            if (questVO.reward_exp > 0)
            {
                _rewardExp.gameObject.SetActive(true);
                _rewardExp.text = questVO.reward_exp + " ";
                _rewardExpIcon.gameObject.SetActive(true);
            }
            else
            {
                _rewardExp.gameObject.SetActive(false);
                _rewardExpIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_soul_num > 0)
            {
                _rewardSoul.gameObject.SetActive(true);
                // When an item reward is also shown, the soul line carries only the number.
                // Otherwise it spells out the soul name, so reward_soul_num 3 with no item reads
                // as the name followed by "x 3".
                if (questVO.reward_item_count > 0)
                {
                    _rewardSoul.text = questVO.reward_soul_num + " ";
                }
                else
                {
                    _rewardSoul.text = App.proxy.inventoryProxy.GetSoulName(questVO.reward_soul_code) + "x " + questVO.reward_soul_num;
                }
                _rewardSoulIcon.gameObject.SetActive(true);
                // The icon texture is chosen from reward_soul_code, the same code the name lookup
                // uses.
                _rewardSoulIcon.texture = App.Instance.itemIconManager.GetSoulIconTextureFromCode(questVO.reward_soul_code);
            }
            else
            {
                _rewardSoul.gameObject.SetActive(false);
                _rewardSoulIcon.gameObject.SetActive(false);
            }

            if (questVO.reward_power > 0 || questVO.reward_money > 0 || questVO.reward_exp > 0 || questVO.reward_soul_num > 0)
            {
                _rewardValuesGO.SetActive(true);
            }
            else
            {
                _rewardValuesGO.SetActive(false);
            }
            if (questVO.reward_item_count > 0)
            {
                _rewardItemGO.SetActive(true);
                _rewardItemName.text = questVO.reward_item_name + " x ";
                _rewardItemNum.text = questVO.reward_item_count + " ";
                // Equipment and ordinary items use separate icon setters on the same ItemIcon.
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
        /// Coroutine started from the enter-complete handler. After 0.5 seconds it plays the sound
        /// and then shows the stamp.
        /// </summary>
        private IEnumerator Achieved()
        {
            yield return new WaitForSeconds(0.5f);
            achievedSE.PlaySE();
            achievedStamp.gameObject.SetActive(true);
        }

        private void OnClickDeliverButton()
        {
            if (_questVO != null)
            {
                // Opens a modal yes/no dialog. Only the yes callback calls Complete; the no answer
                // is given a null callback.
                WindowManager.OpenWithModal(YesNoWindow.Build("確認", "交換を実行しますか？", delegate
                 {
                     // Complete is asynchronous, so the result dialog opens from its callback.
                     // Closing that dialog calls the list scene's Load, which fetches the quests
                     // again before showing the list.
                     App.proxy.questProxy.Complete(_questVO.id, delegate (StoryVO storyVO)
                     {
                         WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "報酬を受け取りました", delegate
                         {
                             ExchangeQuestListSceneController.Load(102);
                         }, "閉じる"), true);

                         if (storyVO != null)
                         {
                             Debug.Log("story再生");
                         }
                     });
                 }, null, "はい", "いいえ", true), true);
            }
        }
    }
}
