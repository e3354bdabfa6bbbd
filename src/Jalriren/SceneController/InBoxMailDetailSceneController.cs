/*
 * Shows one inbox mail in full. Load asks the mail proxy to open the mail by id, then loads the
 * InBoxMailDetail scene and hands the mail returned by the server to Initialize, which fills the
 * mailDetail panel and makes it visible; the return button goes back to the inbox list.
 */
using Jalriren.Core;
using Jalriren.VO;
using Scenes.MailMenu.InBox;

namespace Jalriren.SceneController
{
  public class InBoxMailDetailSceneController : SceneControllerBase
  {
    public MailDetail mailDetail;

    public override string sceneName
    {
      get
      {
        return "InBoxMailDetail";
      }
    }

    public override string explainText
    {
      get
      {
        return string.Empty;
      }
    }

    public static void Load(MailVO mailVO)
    {
      App.proxy.mailProxy.Open(mailVO.id, retMailVO =>
      {
        SceneLoader.Instance.LoadSceneAsync("InBoxMailDetail", (controller) =>
        {
          var c = controller as InBoxMailDetailSceneController;
          // Uses the mail returned by the open call, not the one passed to Load.
          c.Initialize(retMailVO);
        });
      });
    }

    public void Initialize(MailVO mailVO)
    {
      mailDetail.Init(mailVO);
      mailDetail.gameObject.SetActive(true);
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
    }
  }
}
