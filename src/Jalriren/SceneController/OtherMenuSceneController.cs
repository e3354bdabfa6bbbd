/*
 * Menu of secondary actions: it opens settings, web pages for support and legal text, the
 * purchase-total scene, device-change codes and wallpaper sites. Web pages open in the app's web
 * view with a title, while wallpapers open in the external browser via Application.OpenURL. Code
 * requests go through the hang-over proxy and show their results in modal windows, and the back
 * button returns to the main menu.
 */
using Jalriren.Core;
using Jalriren.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalriren.VO;

namespace Jalriren.SceneController
{
    /// <summary>
    /// その他メニューシーンのコントローラ
    /// </summary>
    public class OtherMenuSceneController : SceneControllerBase
    {
        [SerializeField] private GameObject _bonusWallPaperButtonGO;
        [SerializeField] private GameObject _hinemosuTakeOverCodeConfirmWindowPrefab;
        
        public override string sceneName
        {
            get { return "OtherMenu"; }
        }

        public override string explainText
        {
            get { return String.Empty; }
        }

        protected override void Awake()
        {
            base.Awake();
            // The bonus wallpaper button appears once the player's current scenario code reaches
            // the required one; e.g. required 10 and current 10 shows it, current 9 hides it.
            _bonusWallPaperButtonGO.SetActive(App.core.gameInfoVO.wallpaper_require_scenario_code <= App.core.playerVO.current_scenario_code);

            // Returnボタンを有効化
            onReturnButtonClickDefault = () =>
            {
                MainMenuSceneController.Load(null);
            };
        }

        /// <summary>
        /// 設定ボタン
        /// </summary>
        public void OnClickSettingsButton()
        {
            SceneLoader.Instance.LoadSceneAsync("Settings");
        }

        /// <summary>
        /// お問い合わせボタン
        /// </summary>
        public void OnClickSupportButton()
        {
            string url = ServerConfig.Instance.siteHost + "/supports?";
            var playerVO = App.core.playerVO;
            
            // Text values are URL-escaped; the display id is numeric and goes in as is.
            var parameters = new Dictionary<string, string>()
            {
                { "display_id", playerVO.display_id.ToString() },
                { "player_name", WWW.EscapeURL(playerVO.name) },
                { "device_os", WWW.EscapeURL(SystemInfo.operatingSystem) },
                { "device_model", WWW.EscapeURL(App.deviceModel) },
            };
            
            // Each pair is appended as key=value&, e.g. "...?display_id=123&player_name=abc&", and
            // the trailing & is trimmed afterwards.
            foreach (var param in parameters)
            {
                url += param.Key + "=" + param.Value.ToString() + "&";
            }
            url = url.TrimEnd('&');
            App.webView.Show(url, "お問い合わせ", false);          
        }

        /// <summary>
        /// 利用規約
        /// </summary>
        public void OnClickTermsOfServiceButton()
        {
            // The legal and license pages share one pattern: a siteHost path shown in the web view
            // under a Japanese title.
            App.webView.Show(ServerConfig.Instance.siteHost + "/terms", "利用規約", false);    
        }

        /// <summary>
        /// 特定商取引法
        /// </summary>
        public void OnClickSpecifiedCommercialTransactionsLawButton()
        {
            App.webView.Show(ServerConfig.Instance.siteHost + "/trade", "特定商取引法", false);    
        }
        
        /// <summary>
        /// プライバシーポリシー
        /// </summary>
        public void OnClickPrivacyPolicyButton()
        {
            App.webView.Show(ServerConfig.Instance.siteHost + "/privacy", "個人情報保護方針", false);    
        }

        /// <summary>
        /// ライセンス
        /// </summary>
        public void OnClickLicenseButton()
        {
            App.webView.Show(ServerConfig.Instance.siteHost + "/licenses", "ライセンス", false);    
        }

        /// <summary>
        /// 購入可能総額ボタン
        /// </summary>
        public void OnClickBuyInformationButton()
        {
            // The purchase totals are fetched before that scene loads; see
            // BuyInformationSceneController.Load.
            BuyInformationSceneController.Load();
        }

        /// <summary>
        /// 機種変更コードボタン
        /// </summary>
        public void OnClickHangOverButton()
        {
            App.proxy.hangOverProxy.GetHangOverCode((code, pass) =>
            {
                // The code and password appear in a modal whose text asks the player to write them
                // down and keep them.
                WindowManager.OpenWithModal(ConfirmWindow.Build("機種変更コードを発行しました", "コード: " + code + "\nパスワード: " + pass + "\n\n機種変更コードはメモをして\n大切に保管して下さい。", null, "閉じる"), true);
            });
        }

        /// <summary>
        /// ひねもす機種変更コードボタン
        /// </summary>
        public void OnClickHinemosuTakeOverButton()
        {
            // The first callback gets the issued code and shows it in a fresh instance of the
            // confirm-window prefab; the second gets the name of the scenario that must be cleared
            // first and shows a centered notice instead.
            App.proxy.hangOverProxy.HinemosuTakeOverCode(
                (code) =>
                {
                    var targetWindow = GameObject.Instantiate(_hinemosuTakeOverCodeConfirmWindowPrefab).GetComponent<HinemosuTakeOverCodeConfirmWindow>();
                    targetWindow.Initialize(code);
                    WindowManager.OpenWithModal(targetWindow, true);
                }, (scenarioName) =>
                {
                    var windows = ConfirmWindow.Build("確認", "特典コードを発行するためには、\n\n" + scenarioName + "\n\nをクリアする必要があります。", null, "閉じる");
                    windows.SetTextAlignmentCenter();
                    WindowManager.OpenWithModal(windows, true);
                });
        }

        /// <summary>
        /// 壁紙への飛ばす処理
        /// </summary>
        public void OnclickWallpaperButton()
        {
            // Unlike the other pages, this URL is built from ACCESS_POINT_SERVER rather than
            // siteHost.
            string wallpaperUrl = ServerConfig.Instance.ACCESS_POINT_SERVER + "/wallpaper";
            Application.OpenURL(wallpaperUrl);
        }

        /// <summary>
        /// BONUS壁紙への飛ばす処理
        /// </summary>
        public void OnclickBonusWallpaperButton()
        {
            var wallpaperUrl = ServerConfig.Instance.siteHost + "/bonus_wallpaper";
            Application.OpenURL(wallpaperUrl);
        }
    }
}
