/*
 * Lists quests as buttons in a scroll view. Load fetches quests, loads this scene and passes them
 * to Initialize. The buttons are built when onBeforeEnter fires, after Dispose clears the previous
 * ones. Open and accepted quests lead to the detail scene, and achieved quests claim their reward.
 * After a claim, the list is fetched again and the same scene rebuilds its buttons in place.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class QuestMenuSceneController : SceneControllerBase {
		public override string sceneName { get { return "QuestMenu"; } }
		public override string explainText { get { return string.Empty; } }

		private List<QuestVO> _questVOList;
		private GameObject _questListScrollViewGO;
		private ScrollRect _scrollRect;
		private GameObject _scrollViewContentGO;
		[SerializeField]
		private GameObject _questButtonPrefab;

		/// <summary>
		/// Requests quests for TABIBITO_TATSU, then loads the scene and hands it the list.
		/// </summary>
		public static void Load(int npcType) {
			App.proxy.questProxy.LoadQuests(NPCType.TABIBITO_TATSU, (List<QuestVO> questVOs, int code) => {
				App.sceneLoader.LoadSceneAsync("QuestMenu", (c) => {
					QuestMenuSceneController newController = c as QuestMenuSceneController;
					newController.Initialize(questVOs);
				});
			});
		}

		public void Initialize(List<QuestVO> questVOList) {
			_questVOList = questVOList;
		}

		protected override void Awake() {
			base.Awake();
			_questListScrollViewGO = rootGO.FindDeep("QuestMenuScrollView", true);
			_scrollRect = _questListScrollViewGO.GetComponent<ScrollRect>();
			_scrollViewContentGO = _questListScrollViewGO.FindDeep("Content", true);

			onBeforeEnter += () => {
				Dispose();
				// Inertia is turned on while the scene is shown and turned off again in
				// onBeforeQuit.
				_scrollRect.inertia = true;
				foreach (QuestVO vo in _questVOList) {
					GameObject questButton = GameObject.Instantiate(_questButtonPrefab);
					questButton.transform.SetParent(_scrollViewContentGO.transform, false);
					Button button = questButton.GetComponent<Button>();
					// Buttons start disabled; only INCOMPLETE, ACCEPTED and ACHIEVED quests are
					// enabled and given a handler, so any other status stays unclickable.
					button.interactable = false;
					if (vo.status == QuestStatus.INCOMPLETE || vo.status == QuestStatus.ACCEPTED) {
						button.interactable = true;
						button.onClick.AddListener(((System.Func<QuestVO, UnityEngine.Events.UnityAction>)((QuestVO questVO) => { return () => { OnClickQuestButton(questVO); }; }))(vo));
					} else if (vo.status == QuestStatus.ACHIEVED) {
						button.interactable = true;
						// The id is captured as a string and parsed back on click, so each button
						// claims its own quest.
						string questID = string.Copy(vo.id.ToString());
						button.onClick.AddListener(() => { OnClickCompleteButton(int.Parse(questID)); });
					}
					Text questButtonText = questButton.GetComponentInChildren<Text>();
					// The label is the title plus a status suffix; getQuestButtonName returns an
					// empty string for any status outside the three it handles, so those quests
					// show the bare title.
					questButtonText.text = vo.title + getQuestButtonName(vo.status);
				}
			};
			onBeforeQuit += () => {
				_scrollRect.inertia = false;
			};
		}

		public override void Dispose() {
			foreach (Transform childTransform in _scrollViewContentGO.transform) {
				Destroy(childTransform.gameObject);
			}
			base.Dispose();
		}

		private string getQuestButtonName(int status) {
			string value = string.Empty;
			switch (status) {
				case QuestStatus.INCOMPLETE:
					value = " (受注する)";
					break;
				case QuestStatus.ACCEPTED:
					value = " (内容確認する)";
					break;
				case QuestStatus.ACHIEVED:
					value = " (達成報酬を受け取る)";
					break;
			}

			return value;
		}

		private void OnClickQuestButton(QuestVO questVO) {
			SceneLoader.Instance.LoadSceneAsync("QuestDetail", (controller) => {
				QuestDetailSceneController newController = controller as QuestDetailSceneController;
				newController.Initialize(questVO);
			});
		}

		private void OnClickCompleteButton(int quest_id) {
			App.proxy.questProxy.Complete(quest_id, (StoryVO storyVO) => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "報酬を受け取りました", () => {
					App.proxy.questProxy.LoadQuests(NPCType.TABIBITO_TATSU, (List<QuestVO> questVOs, int code) => {
						// Stores the fresh list and fires onBeforeEnter again, which clears and
						// rebuilds the buttons without reloading the scene.
						Initialize(questVOs);
						CallOnBeforeEnter();
					});
				}, "閉じる"), true);
				// A returned story is only logged.
				if (storyVO != null) {
					Debug.Log("story再生");
				}
			});
		}
	}
}
