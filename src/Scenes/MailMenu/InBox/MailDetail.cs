/*
 * Shows one inbox mail and handles its actions. Init must run first: it keeps the MailVO, fills
 * the texts, and shows the receive button only for an attachment mail not yet received, the reply
 * button only for a private mail, and exactly one of lock or unlock. Each action sends the mail id
 * to the mail proxy and, on success, opens a modal confirm window. The buttons change only in that
 * window's close callback, after the player dismisses it. Deleting reloads the inbox menu, and
 * replying opens the send scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;


namespace Scenes.MailMenu.InBox {
  public class MailDetail : MonoBehaviour {

    public Text subject;
    public Text from;
    public GameObject important;

    public Text bodyText;
    public Button unlockButton;
    public Button lockButton;
    public Button closeButton;
    public Button receiveButton;
    public Button replyButton;
    public Button deleteButton;
    public Text timestamp;

    private MailVO _mailVO;

    public void Init (MailVO a_mailVO) {
      _mailVO = a_mailVO;
      subject.text = _mailVO.subject;
      bodyText.text = _mailVO.body;
      from.text = _mailVO.sender_name;
      if (_mailVO.kind == MailVO.KIND_ATTACHMENT && !_mailVO.attach_recived) {
        receiveButton.gameObject.SetActive (true);
      }
      else {
        receiveButton.gameObject.SetActive (false);
      }
      if (_mailVO.kind == MailVO.KIND_PRIVATE) {
        replyButton.gameObject.SetActive (true);
      }
      else {
        replyButton.gameObject.SetActive (false);
      }
      if (_mailVO.important) {
        important.SetActive (true);
      }
      else {
        important.SetActive (false);
      }
      if (_mailVO.locked) {
        lockButton.gameObject.SetActive (true);
        unlockButton.gameObject.SetActive (false);
      }
      else {
        lockButton.gameObject.SetActive (false);
        unlockButton.gameObject.SetActive (true);
      }
      timestamp.text = _mailVO.send_timestamp;
    }

    public void OnCloseButton () {
      gameObject.SetActive (false);
    }

    public void OnClickReceiveButton () {
      App.proxy.mailProxy.ReciveAttachment (_mailVO.id, 
        delegate (MailVO obj) {
          ConfirmWindow _confirmWindow = ConfirmWindow.Build ("確認", "アイテムを受け取りました",
          delegate {
            receiveButton.gameObject.SetActive (false);
          }, "閉じる");
          WindowManager.OpenWithModal (_confirmWindow, true);
      }, null);
    }

    public void OnClickDeletionLockButton () {
      App.proxy.mailProxy.DeletionLockInboxMail (_mailVO.id,
        delegate (MailVO obj) {
          ConfirmWindow _confirmWindow = ConfirmWindow.Build ("確認", "保護しました",
          delegate {
            // Mirrors the state set in Init: the lock button is shown for a protected mail and the
            // unlock button for an unprotected one.
            lockButton.gameObject.SetActive (true);
            unlockButton.gameObject.SetActive (false);
          }, "閉じる");
          WindowManager.OpenWithModal (_confirmWindow, true);
      }, null);
    }

    public void OnClickDeletionUnLockButton () {
      App.proxy.mailProxy.DeletionUnLockInboxMail (_mailVO.id,
        delegate (MailVO obj) {
          ConfirmWindow _confirmWindow = ConfirmWindow.Build ("確認", "保護を解除しました",
          delegate {
            lockButton.gameObject.SetActive (false);
            unlockButton.gameObject.SetActive (true);
          }, "閉じる");
          WindowManager.OpenWithModal (_confirmWindow, true);
      }, null);
    }

    public void OnClickDeleteButton () {
      // OnDeletedMail runs on success. After the confirm window is closed, the panel hides and the
      // inbox menu scene is loaded again.
      App.proxy.mailProxy.DeleteInboxMail (_mailVO.id, OnDeletedMail, null);
    }

    private void OnDeletedMail () {
        ConfirmWindow _confirmWindow = ConfirmWindow.Build ("確認", "削除しました",
        delegate {
            gameObject.SetActive (false);
            InBoxMailMenuSceneController.Load ();
        }, "閉じる");
      WindowManager.OpenWithModal (_confirmWindow, true);
    }

    public void OnClickReplyButton () {
      App.sceneLoader.LoadSceneAsync ("InBoxMailSend",
        delegate (SceneControllerBase c) {
          InBoxMailSendSceneController inBoxMailSendSceneController = c as InBoxMailSendSceneController;
          // The send scene gets the sender's name and player id, InBoxMailMenuSceneController.Load
          // as its return action, and the subject text as Init set it.
          inBoxMailSendSceneController.Initialize (_mailVO.sender_name, _mailVO.sender_player_id,
            InBoxMailMenuSceneController.Load, subject.text);
        }
      );
    }
  }
}
