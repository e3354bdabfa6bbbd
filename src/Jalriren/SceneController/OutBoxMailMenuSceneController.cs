/*
 * Lists sent mails as scroll items. Load fetches the outbox, then loads this scene and passes the
 * list through Initialize; scrollView then adds one button per mail. Each button opens the detail
 * scene for its mail, and the inbox button switches to the inbox menu.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class OutBoxMailMenuSceneController : SimpleScrollViewSceneController {
		public override string sceneName { get { return "OutBoxMailMenu"; } }
		public override string explainText { get { return string.Empty; } }

		private List<MailVO> _mailVOList;

		public static void Load() {
			App.proxy.mailProxy.Outbox((List<MailVO> mailVOList) => {
				App.sceneLoader.LoadSceneAsync("OutBoxMailMenu", (controller) => {
					OutBoxMailMenuSceneController newController = controller as OutBoxMailMenuSceneController;
					newController.Initialize(mailVOList);
				});
			}, null);
		}

		public void Initialize(List<MailVO> mailVOList) {
			_mailVOList = mailVOList;
		}

		/// <summary>
		/// Reads the list stored by Initialize, so Initialize must run before this. Each label is
		/// the subject plus suffixes; a mail that is both locked and important gets the lock suffix
		/// first, then the important one.
		/// </summary>
		public override void scrollView() {
			foreach (MailVO vo in _mailVOList) {
				GameObject button = addScrollItem();
				Text questButtonText = button.GetComponentInChildren<Text>();
				questButtonText.text = vo.subject;
				if (vo.deletion_lock) {
					questButtonText.text += "(保護)";
				}
				if (vo.important) {
					questButtonText.text += "(重要)";
				}
				Button questButton = button.GetComponent<Button>();
				// The factory is called immediately with vo, so each listener keeps its own mail.
				questButton.onClick.AddListener(((System.Func<MailVO, UnityEngine.Events.UnityAction>)((MailVO mailVO) => { return () => { OnClickMailButton(mailVO); }; }))(vo));
			}
		}

		protected override void OnQuitCompleteLocal() {
			Dispose();
		}

		private void OnClickMailButton(MailVO mailVO) {
			SceneLoader.Instance.LoadSceneAsync("OutBoxMailDetail", (controller) => {
				OutBoxMailDetailSceneController newController = controller as OutBoxMailDetailSceneController;
				newController.Initialize(mailVO);
			});
		}

		public void OnClickInboxButton() {
			InBoxMailMenuSceneController.Load();
		}
	}
}
