/*
 * Composes a private mail to a known player. Both Load methods load the InBoxMailSend scene and
 * call Initialize with the recipient name, the id and the action to run after a successful send.
 * Load passes an empty name and id 0, while LoadFromFriendList passes the friend's name and id and
 * makes the return button go to the friend list. OnClickSendButton checks the body and calls the
 * mail proxy, and OnSentMail hands the stored action to a confirmation dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.MailMenu.InBox;

namespace Jalriren.SceneController
{
  public class InBoxMailSendSceneController : SceneControllerBase
  {
    public InputField inputToField;
    public InputField inputSubjectField;
    public InputField inputBodyField;
    public Toggle importantToggle;

    /// <summary>
    /// 0 means there is no recipient id; OnClickSendButton then only logs and sends nothing.
    /// </summary>
    private int _player_id;
    private Action AfterSentMail;

    public override string sceneName
    {
      get
      {
        return "InBoxMailSend";
      }
    }

    public override string explainText
    {
      get
      {
        return string.Empty;
      }
    }

    public static void Load()
    {
      App.sceneLoader.LoadSceneAsync("InBoxMailSend", (controller) =>
      {
        var c = controller as InBoxMailSendSceneController;
        c.Initialize(string.Empty, 0, InBoxMailMenuSceneController.Load);
      });
    }

    public static void LoadFromFriendList(FriendVO friendVO)
    {
      App.sceneLoader.LoadSceneAsync("InBoxMailSend", (controller) =>
      {
        var c = controller as InBoxMailSendSceneController;
        c.Initialize(friendVO.friend_player_vo.name, friendVO.friend_player_id, FriendListSceneController.Load);
        c.onReturnButtonClick = FriendListSceneController.Load;
      });
    }

    public void Initialize(string userName, int player_id, Action afterSentMail, string replySubject = null)
    {
      inputToField.text = userName;
      // The recipient comes from the caller and can't be edited in the field.
      inputToField.interactable = false;

      // Example: replySubject "Hello" gives "Re: Hello"; null leaves the subject empty.
      if(replySubject == null)
      {
          inputSubjectField.text = string.Empty;
      }
      else
      {
          inputSubjectField.text = "Re: " + replySubject;
      }
      
      // Body and importance are reset on every Initialize, so nothing carries over from an earlier
      // visit.
      inputBodyField.text = string.Empty;
      importantToggle.isOn = false;

      _player_id = player_id;

      this.AfterSentMail = afterSentMail;
    }

    protected override void Awake()
    {
      base.Awake();

      onReturnButtonClickDefault = () => {
        InBoxMailMenuSceneController.Load();
      };
    }

    protected override void OnQuitCompleteLocal()
    {
      Dispose();

      // Drops the stored callback so it is not held after the scene quits.
      this.AfterSentMail = null;
    }

    public void OnClickSendButton()
    {
      if(_player_id == 0)
      {
        // send mail by player name
        Debug.logger.Log("not support to send a new mail by player name");
      }
      else
      {
          // An empty or whitespace-only body, e.g. "   ", opens a dialog instead of sending.
          if(string.IsNullOrEmpty(inputBodyField.text) || inputBodyField.text.Trim().Length == 0)
          {
              var confirmWindow = ConfirmWindow.Build("確認", "内容を入力してください", null, "閉じる");
              WindowManager.OpenWithModal(confirmWindow, true);
          }
          else
          {
              App.proxy.mailProxy.SendPrivateMailById(
                  _player_id,
                  inputSubjectField.text,
                  inputBodyField.text,
                  importantToggle.isOn,
                  OnSentMail,
                  OnSentMailError
                  );            
          }

      }
    }

    private void OnSentMail()
    {
        // AfterSentMail is handed to the dialog, so the next scene is tied to that dialog rather
        // than loaded here.
        var confirmWindow = ConfirmWindow.Build("確認", "送信しました", this.AfterSentMail, "閉じる");
        WindowManager.OpenWithModal(confirmWindow, true);        
    }

    private void OnSentMailError(WWW www)
    {
        // On failure the form is left as it is and no callback is passed.
        var confirmWindow = ConfirmWindow.Build("error", "error of sending mail ", null, "閉じる");
        WindowManager.OpenWithModal(confirmWindow, true);
    }
  }
}
