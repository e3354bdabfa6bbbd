/*
 * Shows the player's free and charged point totals fetched from the payment shop. Load asks the
 * server first and only then loads the scene, passing the result to Initialize, so the two texts
 * stay unset until that callback runs.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalriren.SceneController
{
    /// <summary>
    /// 購入可能総額コントローラ
    /// </summary>
    public class BuyInformationSceneController : SceneControllerBase
    {
        [SerializeField] private Text _freePointText;
        [SerializeField] private Text _chargePointText;
        private BuyInformationVO _buyInformationVO;

        public override string sceneName {
            get { return "BuyInformation"; }
        }

        public override string explainText {
            get { return String.Empty; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Back from this screen goes to the other-menu scene.
            onReturnButtonClickDefault = () =>
            {
                SceneLoader.Instance.LoadSceneAsync("OtherMenu");
            };
        }

        public static void Load()
        {
            App.proxy.paymentShopProxy.BuyInformation((buyInformationVO) =>
            {
                SceneLoader.Instance.LoadSceneAsync("BuyInformation", (controller) =>
                {
                    // The loaded scene's controller is cast to this type and filled in once the
                    // scene is ready.
                    var target = controller as BuyInformationSceneController;
                    target.Initialize(buyInformationVO);
                });
            });
        }

        public void Initialize(BuyInformationVO buyInformationVO)
        {
            _buyInformationVO = buyInformationVO;
            setBuyInformation();
        }
        public void setBuyInformation() {
            // "N0" adds group separators and drops decimals, e.g. 12345 shows as 12,345 under an
            // English culture.
            _freePointText.text = _buyInformationVO.free_point.ToString("N0");
            _chargePointText.text = _buyInformationVO.charge_point.ToString("N0");
        }
    }
}
