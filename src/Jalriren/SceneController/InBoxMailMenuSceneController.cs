/*
 * Lists the inbox mails in a scroll view and handles the buttons around it. Load fetches the
 * inbox, then gives the scene loader two callbacks: one calls CreateAssetBundleList with the mails
 * and the login bonus data, and the other calls Initialize to keep the mail list. scrollView then
 * builds one MailButton per mail from the loaded asset map. Reload, delete-all and the login bonus
 * window reuse the same list, and _disposeFlg keeps the scene from disposing itself while a
 * catalog detail opened from the login bonus window is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine.UI;
using Jalriren.VO;
using System.Linq;
using Scenes.MailMenu.InBox;

namespace Jalriren.SceneController
{
  public class InBoxMailMenuSceneController : SimpleScrollViewSceneController
  {
    [SerializeField]
    private GameObject _loginBonusWindowPrefab;

    [SerializeField]
    private ColorOutlinedTextButton _reciveAllInBoxButton;

    /// <summary>
    /// While false, OnQuitCompleteLocal skips Dispose; OnClickLoginBonusShikihimeIcon clears it
    /// before leaving and sets it back once the inbox scene has loaded again.
    /// </summary>
    private bool _disposeFlg = true;

    private List<MailVO> _mailVOList;

    public override string sceneName
    {
      get{ return "InBoxMailMenu"; }
    }

    public override string explainText
    {
      get{ return string.Empty; }
    }

    protected override void Awake()
    {
      base.Awake();

      onReturnButtonClickDefault = () => {
        MainMenuSceneController.Load();
      };
    }

    public static void Load()
    {
      App.proxy.mailProxy.Inbox(mailVOList=>{
        App.sceneLoader.LoadSceneAsync("InBoxMailMenu", (c) => 
        {
          
          var inboxmailmenucontroller = (c as InBoxMailMenuSceneController);
          inboxmailmenucontroller.CreateAssetBundleList(mailVOList, App.core.loginBonusVO);
        }, (c) => 
        {
          (c as InBoxMailMenuSceneController).Initialize(mailVOList);
        }, true);
      });
    }

    public void CreateAssetBundleList(List<MailVO> mailVOList, LoginBonusVO loginBonusVO)
    {
      // The list is rebuilt from scratch; the HashSet drops repeated face icon paths when several
      // mails share a sender, but the unit and bonus paths added after the conversion are not
      // deduplicated.
      loadAssetBundleNameList.Clear();
      HashSet<string> newLoadAssetBundleNameList = new HashSet<string>();
      foreach(var a in mailVOList)
      {
          // Mails whose sender_player_id is -1 get no face icon entry.
          if(a.sender_player_id == -1) continue;

        // Example: a sender_face_name of "abc" gives "c_abc_0001"; MailButton.Init builds the same
        // name to find the texture.
        var assetName = "c_" + a.sender_face_name + "_0001";
        newLoadAssetBundleNameList.Add(Jalriren.Core.AssetBundle.AssetBundlePaths.face_icon_path + assetName);
      }
      loadAssetBundleNameList = newLoadAssetBundleNameList.ToList();

      App.core.unitVOs
        .Where(unitVO => unitVO.in_party && unitVO.player_unit_flg == false)
        .ForEach(unitVO => 
        {
          loadAssetBundleNameList.Add(unitVO.chip_path);
          loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
        });

      loginBonusVO.bonus_list
        .Where(a => a.face_icon_path != null)
        .ForEach(a =>
        {
          loadAssetBundleNameList.Add(a.face_icon_path);
        });
    }

    public void Initialize(List<MailVO> mailVOList)
    {
      _mailVOList = mailVOList;
      // The receive-all button is disabled after every (re)initialization.
      _reciveAllInBoxButton.interactable = false;
    }

    public override void scrollView()
    {
      // Nothing is added until Initialize has set the list.
      if(_mailVOList == null) return;

      foreach(var mailVO in _mailVOList)
      {
        var go = addScrollItem();
        var mailButton = go.GetComponent<MailButton>();
        mailButton.Init(mailVO, assetBundleNameToAssetMap);

        var button = go.GetComponent<Button>();
        button.onClick.AddListener(OnClickMailButton(mailVO));
      }

      // After adding the items, the content is moved back to the top and any scroll inertia is
      // stopped.
      _scrollRect.content.anchoredPosition = new Vector2(_scrollRect.content.anchoredPosition.x, 0);
      _scrollRect.StopMovement();
    }

    protected override void OnQuitCompleteLocal()
    {
      if(_disposeFlg)
      {
        Dispose();
      }
    }

    /// <summary>
    /// Each call captures its own mailVO, so every button opens the mail it was built for.
    /// </summary>
    private UnityEngine.Events.UnityAction OnClickMailButton(MailVO mailVO)
    {
      return () => {
        InBoxMailDetailSceneController.Load(mailVO);
      };
    }

    public void OnClickInboxButton()
    {
      ReloadInbox();
    }

    private void ReloadInbox()
    {
      App.proxy.mailProxy.Inbox(mailVOList=>
      {
        Initialize(mailVOList);
        // Called after Initialize so the refreshed list is already set when it runs.
        CallOnBeforeEnter();
      });
    }

    public void OnClickDeleteAllInboxButton()
    {
      // The callback runs only on the yes choice; once the server has deleted all inbox mail, the
      // list is fetched again.
      var confirmWindow = YesNoWindow.Build("確認", "受け取った書簡を全て削除します\nよろしいですか？", ()=>
      {
        App.proxy.mailProxy.DeleteAllInboxMail(()=>{
          ReloadInbox();
        });
      }, null, "はい", "いいえ");
      WindowManager.OpenWithModal(confirmWindow, true);
    }

    public void OnClickLoginBonusButton()
    {
      // The window is parented under the object named Canvas with worldPositionStays false, so it
      // keeps its local layout.
      var goParent = GameObject.Find("Canvas");

      var loginBonusWindow = GameObject.Instantiate(_loginBonusWindowPrefab).GetComponent<LoginBonusWindow>();
      loginBonusWindow.transform.SetParent(goParent.transform, false);
      // Passes OnClickLoginBonusShikihimeIcon as the handler for clicks on a bonus icon.
      loginBonusWindow.Initialize(App.core.loginBonusVO, assetBundleNameToAssetMap, OnClickLoginBonusShikihimeIcon, null);
      WindowManager.OpenWithModal(loginBonusWindow, true);

    }

    public void OnClickLoginBonusShikihimeIcon(int job_code)
    {
      // Clears the bundle list and the dispose flag before leaving; the callback given to the
      // catalog detail scene fetches the inbox again, reloads this scene, reopens the login bonus
      // window there and restores the flag.
      _disposeFlg = false;
      loadAssetBundleNameList.Clear();

      App.proxy.shikihimeCatalogProxy.Info(job_code, (shikihimeCatalogVO) =>
      {
        ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0, () => 
        {
          App.proxy.mailProxy.Inbox(mailVOList=>
          {
            App.sceneLoader.LoadSceneAsync("InBoxMailMenu", (c) =>
            {
              (c as InBoxMailMenuSceneController).Initialize(mailVOList);
              (c as InBoxMailMenuSceneController).OnClickLoginBonusButton();
              // This sets the flag on the instance that started the trip, not on the newly loaded
              // controller c.
              _disposeFlg = true;
            });
          });
        }, true);
      });
    }

    public void OnClickSendButton()
    {
      InBoxMailSendSceneController.Load();
    }
  }
}
