/*
 * Modal window that shows an issued bonus code under a label, with a banner image loaded from the
 * API host; clicking the banner opens an external site and the confirm button closes the window
 * with animation.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class HinemosuTakeOverCodeConfirmWindow : WindowBase
    {
        [SerializeField] private GameObject _bannerGO;
        [SerializeField] private Text _codeText;
        
        public void Initialize(string takeOverCode)
        {
            _codeText.text = "特典コード" + "\n" + takeOverCode;
            _bannerGO.GetComponent<Jalriren.UI.WWWTexture>().setTexture(ServerConfig.Instance.apiHost + "/images/hinemosu_banner/hinemosu_banner.png");
        }
        
        public void OnClickBanner()
        {
            Application.OpenURL("https://www.partner-game.example/");
        }
        
        public void OnClickConfirmButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            // Each window is instantiated from a prefab for one use, so disposing it destroys its
            // GameObject too.
            Destroy(gameObject);
        }
    }
}
