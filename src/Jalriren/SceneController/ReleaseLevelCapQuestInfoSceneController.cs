/*
 * Shows one level cap release quest: its clear condition, details, reward item, and an action
 * button chosen from the quest status. Load opens the scene and calls Init, which fills the static
 * parts at once with both buttons disabled and makes the right button clickable only when the
 * enter transition completes. The order button accepts or cancels the quest depending on its
 * status, and the decide button completes an achieved quest after a yes/no prompt. Each server
 * callback opens a confirmation dialog whose close handler plays any returned story and then loads
 * the next quest scene.
 */
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Scenes.School.Quest;

namespace Jalriren.SceneController
{
	public class ReleaseLevelCapQuestInfoSceneController : SceneControllerBase
	{
        #region Private変数
        //バルーン
        [SerializeField]
        private BalloonMove 					_balloonMove;
        [SerializeField]
        private Text					 		_balloonSerif;

		[SerializeField]
		private Text							_condition;
		[SerializeField]
		private Text							_detail;
		[SerializeField]
		private GameObject						_rewardItemGO;
		[SerializeField]
		private ItemIcon						_rewardItemIcon;
		[SerializeField]
		private Text							_rewardItemName;
		[SerializeField]
		private Text							_rewardItemNum;
		[SerializeField]
		private Animator						_achievedStamp;
		[SerializeField]
		private SEContainer					 	_achievedSE;
		[SerializeField]
		private ColorOutlinedTextButton			_decideButton;
		[SerializeField]
		private ColorOutlinedTextButton			_orderButton;

        /// <summary>
        /// The quest shown by this scene. Init sets it and Dispose clears it, and the decide and
        /// order handlers return early when it is null.
        /// </summary>
        private QuestVO	              			_questVO;

        override public string sceneName { get { return "ReleaseLevelCapQuestInfo"; } }
        override public string explainText { get { return string.Empty; } }
        #endregion

        #region Protected override
        override protected void OnQuitCompleteLocal()
        {
			// Hides the stamp and disables both buttons, so nothing stays clickable while the
			// scene is quit.
			_achievedStamp.gameObject.SetActive (false);
			_decideButton.interactable = false;
			_orderButton.interactable = false;
            Dispose();
        }

        public override void Dispose()
        {
            _questVO = null;

            base.Dispose ();
        }

        override protected void Awake()
        {
            base.Awake();

            // The default return loads ReleaseLevelCapQuestSceneController with a fixed code,
            // while the decide flow below passes the quest's npc_code instead.
            this.onReturnButtonClickDefault = () =>
			{
				ReleaseLevelCapQuestSceneController.Load (901, null);
			};

			// The decide button's listener is set once here; Init swaps the order button's
			// listener according to status.
			_decideButton.onClick.RemoveAllListeners ();
			_decideButton.onClick.AddListener (OnClickDecideButton);

            _balloonSerif.text = "試練の詳細確認と、条件を達成している場合は\n報酬が受け取れますよ〜。";
        }
        #endregion

        #region Public static
        public static void Load(QuestVO questVO)
        {
            SceneLoader.Instance.LoadSceneAsync("ReleaseLevelCapQuestInfo", (SceneControllerBase c) =>
            {
                var sceneController = c as ReleaseLevelCapQuestInfoSceneController;

				sceneController.Init(questVO);
            });
        }

	    #endregion

        #region Public method
		public void Init(QuestVO questVO)
		{
			_questVO = questVO;

			// UpdateStatus decides which button is visible; the enter-complete handler below
			// decides which one is clickable.
			this.UpdateReward (_questVO);
			this.UpdateStatus (_questVO);

			this._decideButton.interactable = false;
			this._orderButton.interactable = false;
			this._condition.text = _questVO.clear_condition;
			this._detail.text = _questVO.content;

			ClearEventOnEnterComplete();

			// Buttons become interactable only after the enter transition. For auto-accept quests
			// that are not ordered or ordered, no case enables anything, so the visible decide
			// button stays disabled.
			onEnterComplete += () =>
			{
				//吹き出しアニメ
				this._balloonMove.StartAnimation();

				switch (questVO.status)
				{
					case Constants.Quest.StatusNotOrdered:
						if(!_questVO.is_auto_accept)
						{
							this._orderButton.interactable = true;
							this._orderButton.onClick.RemoveAllListeners();
							this._orderButton.onClick.AddListener(OnClickOrderButton);
							//ボタンラベルをセット
							Text text = this._orderButton.GetComponentInChildren<Text>();
							if (text != null) 
							{
								text.text = "受注する";
							}
						}
						break;
					
					case Constants.Quest.StatusOrdered:
						if(!_questVO.is_auto_accept)
						{
							this._orderButton.interactable = true;
							this._orderButton.onClick.RemoveAllListeners();
							this._orderButton.onClick.AddListener(OnClickCancelButton);
							//ボタンラベルをセット
							Text text = this._orderButton.GetComponentInChildren<Text>();
							if (text != null) 
							{
								text.text = "キャンセル";
							}
						}
						break;
					
					// An achieved quest gets the delayed stamp and an enabled decide button;
					// completed or other statuses leave both buttons disabled.
					case Constants.Quest.StatusAchieved:
						StartCoroutine (Achieved ());
						this._decideButton.interactable = true;
						break;
				}
			};
		}

        private void UpdateReward(QuestVO questVO)
		{
			// A reward count of zero or less hides the whole reward panel; otherwise
			// is_reward_equipment decides whether the icon is drawn as equipment or as an item.
			if (questVO.reward_item_count > 0)
			{
				_rewardItemGO.SetActive(true);
				_rewardItemName.text = questVO.reward_item_name + " x ";
				_rewardItemNum.text = questVO.reward_item_count + " ";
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

		private void UpdateStatus(QuestVO questVO)
		{
			//status -1:未受注(受注ボタン) 1:受注済み(キャンセルボタン) 2:達成(完了ボタン) 3:完了
			switch (questVO.status)
			{
				case Constants.Quest.StatusNotOrdered:
				case Constants.Quest.StatusOrdered:
					// Auto-accept quests never show the order button, whether they are not ordered
					// or ordered.
					if(_questVO.is_auto_accept)
					{
						this._orderButton.gameObject.SetActive(false);
						this._decideButton.gameObject.SetActive(true);
					}
					else
					{
						this._orderButton.gameObject.SetActive(true);
						this._decideButton.gameObject.SetActive(false);
					}
					break;
				
				case Constants.Quest.StatusAchieved:
					this._orderButton.gameObject.SetActive(false);
					this._decideButton.gameObject.SetActive(true);
					break;
				
				// Completed and unrecognised statuses show neither button.
				default:
					this._orderButton.gameObject.SetActive(false);
					this._decideButton.gameObject.SetActive(false);
					break;
			}
		}

		private IEnumerator Achieved()
		{
			// Half-second delay before the sound plays and the stamp appears.
			yield return new WaitForSeconds (0.5f);
			_achievedSE.PlaySE ();
			_achievedStamp.gameObject.SetActive (true);
		}
        #endregion
		
		#region Click

		//達成報酬受け取り開始
		private void OnClickDecideButton()
		{
			if (_questVO == null)
			{
				return;
			}

			// Completion runs only after the yes/no prompt is confirmed. Every close path ends by
			// loading the level cap quest scene for the quest's npc_code, after the story if a
			// story with scenes came back.
			WindowManager.OpenWithModal (YesNoWindow.Build ("確認", "報酬を受け取りますか？", () => {
				App.proxy.questProxy.Complete (_questVO.id, (storyVO) => {
					ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "報酬を受け取りました", () => 
						{
							if(storyVO!=null)
							{
								if(storyVO.sceneVOs.Count > 0)
								{
									StoryManager.Instance.storyPlay (storyVO, () => {
										ReleaseLevelCapQuestSceneController.Load (_questVO.npc_code, null);
									});
								}
								else
								{
									// A returned story with no scenes is logged as missing master
									// data and then skipped.
									Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
									ReleaseLevelCapQuestSceneController.Load (_questVO.npc_code, null);
								}
							}
							else
							{
								ReleaseLevelCapQuestSceneController.Load (_questVO.npc_code, null);
							}
						}, "閉じる");
					//ダイアログをモーダルで開く
					WindowManager.OpenWithModal (confirmWindow, true);
				});
			}, null, "はい", "いいえ", true), true);
		}

		//受注するボタン
		private void OnClickOrderButton()
		{
			if (_questVO == null)
			{
				return;
			}

			//試練の受注をするProxy
			App.proxy.questProxy.Accept (_questVO.id, _questVO.npc_code, (questVOList, storyVO) => {
				ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "試練を受注しました", () => {
					if(storyVO!=null)
					{
						if(storyVO.sceneVOs.Count > 0)
						{
							StoryManager.Instance.storyPlay (storyVO, () => {
                                QuestSceneController.LoadScene(questVOList, _questVO.npc_code, null);
							});
						}
						else
						{
							Debug.logger.LogError("Error", "マスタにシーンが存在しません。\nstory_code:" + storyVO.code);
							QuestSceneController.Load (_questVO.npc_code, null);
						}
					}
					else
					{
                        QuestSceneController.LoadScene(questVOList, _questVO.npc_code, null);

                    }
				}, "閉じる");
				//ダイアログをモーダルで開く
				WindowManager.OpenWithModal (confirmWindow, true);
			});
		}

		//キャンセルボタン
		private void OnClickCancelButton()
		{
			//試練のキャンセルをするProxy
			App.proxy.questProxy.Cancel (_questVO.id, (questVOList) => {
				ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "試練をキャンセルしました", () => {
					QuestSceneController.Load (_questVO.npc_code, null);
				}, "閉じる");
				//ダイアログをモーダルで開く
				WindowManager.OpenWithModal (confirmWindow, true);
			});
		}
		

		#endregion
    }
}
