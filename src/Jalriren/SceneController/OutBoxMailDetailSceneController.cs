/*
 * Shows one sent mail. Initialize writes the subject, body and recipient name into the scene and
 * makes exactly one of the lock or unlock buttons visible. Lock, unlock and delete each send a
 * request for this mail's id and, on success, show a dialog; button swaps and navigation wait
 * until that dialog is closed. Returning or deleting fetches the outbox again and loads the
 * OutBoxMailMenu scene with the fresh list.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class OutBoxMailDetailSceneController : SceneControllerBase {
		public override string sceneName { get { return "OutBoxMailDetail"; } }
		public override string explainText { get { return string.Empty; } }

		private MailVO _mailVO;

		public void Initialize(MailVO mailVO) {
			_mailVO = mailVO;

			GameObject self = gameObject;

			Text subject = self.FindDeep("Subject", true).FindDeep("Text", true).GetComponent<Text>();
			subject.text = mailVO.subject;

			Text body = self.FindDeep("Body", true).FindDeep("Text", true).GetComponent<Text>();
			body.text = mailVO.body;

			Text to = self.FindDeep("To", true).FindDeep("Text", true).GetComponent<Text>();
			to.text = mailVO.reciever_name;

			// A locked mail shows the unlock button, and an unlocked mail shows the lock button.
			if (mailVO.deletion_lock) {
				gameObject.FindDeep("DeletionLockButton", true).SetActive(false);
				gameObject.FindDeep("DeletionUnLockButton", true).SetActive(true);
			} else {
				gameObject.FindDeep("DeletionLockButton", true).SetActive(true);
				gameObject.FindDeep("DeletionUnLockButton", true).SetActive(false);
			}
		}

		protected override void Awake() {
			base.Awake();

			// The outbox is fetched again rather than reused, so the menu reflects changes made
			// here such as lock state.
			onReturnButtonClickDefault = () => {
				App.proxy.mailProxy.Outbox((List<MailVO> mailVOList) => {
					SceneLoader.Instance.LoadSceneAsync("OutBoxMailMenu", (controller) => {
						OutBoxMailMenuSceneController newController = controller as OutBoxMailMenuSceneController;
						newController.Initialize(mailVOList);
					});
				}, null);
			};
		}

		protected override void OnQuitCompleteLocal() {
			Dispose();
		}

		public void OnClickDeletionLockButton() {
			// The visible buttons are swapped only after the dialog closes, and no failure
			// callback is given.
			App.proxy.mailProxy.DeletionLockOutboxMail(_mailVO.id, (MailVO mailVOList) => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "保護しました", () => {
					gameObject.FindDeep("DeletionLockButton", true).SetActive(false);
					gameObject.FindDeep("DeletionUnLockButton", true).SetActive(true);
				}, "閉じる"), true);
			}, null);
		}

		public void OnClickDeletionUnLockButton() {
			App.proxy.mailProxy.DeletionUnLockOutboxMail(_mailVO.id, (MailVO mailVOList) => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "保護を解除しました", () => {
					gameObject.FindDeep("DeletionLockButton", true).SetActive(true);
					gameObject.FindDeep("DeletionUnLockButton", true).SetActive(false);
				}, "閉じる"), true);
			}, null);
		}

		public void OnClickDeleteButton() {
			// After deletion, once the dialog closes, the menu is rebuilt from a fresh outbox
			// fetch.
			App.proxy.mailProxy.DeleteOutboxMail(_mailVO.id, () => {
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "削除しました", () => {
					App.proxy.mailProxy.Outbox((List<MailVO> mailVOList) => {
						SceneLoader.Instance.LoadSceneAsync("OutBoxMailMenu", (controller) => {
							OutBoxMailMenuSceneController newController = controller as OutBoxMailMenuSceneController;
							newController.Initialize(mailVOList);
						});
					}, null);
				}, "閉じる"), true);
			}, null);
		}
	}
}
