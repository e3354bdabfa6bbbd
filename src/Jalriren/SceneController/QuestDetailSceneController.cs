/*
 * Shows one quest and a single action button for it. Initialize stores the quest and fills the
 * title and content texts. The button is built each time onBeforeEnter fires, after Dispose has
 * cleared any old buttons, so Initialize must come before entry. Accepting or cancelling sends the
 * request and shows a dialog; once it closes, the quest list is reloaded and QuestMenu opens with
 * it.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class QuestDetailSceneController : SceneControllerBase {
		public override string sceneName { get { return "QuestDetail"; } }
		public override string explainText { get { return string.Empty; } }

		private QuestVO _questVO;
		private QuestVO _status;
		private GameObject _buttonViewContentGO;
		[SerializeField]
		private GameObject _detailButtonPrefab;

		public void Initialize(QuestVO questVO) {
			_questVO = questVO;

			GameObject self = gameObject;
			Text self_content_text = self.FindDeep("Content", true).FindDeep("Text", true).GetComponent<Text>();
			self_content_text.text = _questVO.content;

			Text self_title_text = self.FindDeep("Title", true).FindDeep("Text", true).GetComponent<Text>();
			self_title_text.text = _questVO.title;
		}

		protected override void Awake() {
			base.Awake();
			_buttonViewContentGO = rootGO.FindDeep("ButtonView", true);

			onBeforeEnter += () => {
				Dispose();
				GameObject newDetailButton = Instantiate(_detailButtonPrefab);
				newDetailButton.transform.SetParent(_buttonViewContentGO.transform, false);
				Button newButton = newDetailButton.GetComponent<Button>();
				Text newButtonText = newDetailButton.GetComponentInChildren<Text>();
				// INCOMPLETE gets an accept button and ACCEPTED a cancel button; any other status
				// keeps the prefab's label and gets no click listener.
				if (_questVO.status == QuestStatus.INCOMPLETE) {
					newButtonText.text = "受注";
					newButton.onClick.AddListener(OnClickAcceptButton);
				}
				if (_questVO.status == QuestStatus.ACCEPTED) {
					newButtonText.text = "キャンセル";
					newButton.onClick.AddListener(OnClickCancelButton);
				}
			};
			// Loads the menu without fetching quests or calling Initialize on it.
			onReturnButtonClickDefault = () => {
				SceneLoader.Instance.LoadSceneAsync("QuestMenu");
			};
		}

		/// <summary>
		/// Destroys every child under ButtonView before base cleanup; onBeforeEnter relies on this
		/// so repeated entry starts from an empty area instead of stacking buttons.
		/// </summary>
		public override void Dispose() {
			foreach (Transform childTransform in _buttonViewContentGO.transform) {
				Destroy(childTransform.gameObject);
			}
			base.Dispose();
		}

		public void OnClickAcceptButton() {
			App.proxy.questProxy.Accept(_questVO.id, QuestOrderType.ACCEPT, (List<QuestVO> questVOList, StoryVO storyVO) => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "試練を受注しました", LoadQuests, "閉じる"), true);
				// A returned story is only logged.
				if (storyVO != null) {
					Debug.Log("story再生");
				}
			});
		}

		public void OnClickCancelButton() {
			App.proxy.questProxy.Cancel(_questVO.id, (List<QuestVO> questVOList) => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "試練をキャンセルしました", LoadQuests, "閉じる"), true);
			});
		}

		private void LoadQuests() {
			// Requests the quest list for NPC TABIBITO_TATSU, then hands it to the newly loaded
			// QuestMenu controller.
			App.proxy.questProxy.LoadQuests(NPCType.TABIBITO_TATSU, (List<QuestVO> questVOList, int code) => {
				SceneLoader.Instance.LoadSceneAsync("QuestMenu", (controller) => {
					QuestMenuSceneController newController = controller as QuestMenuSceneController;
					newController.Initialize(questVOList);
				});
			});
		}
	}
}
