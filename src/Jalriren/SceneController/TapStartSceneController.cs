/*
 * Runs the title screen. Start sets up the buttons from whether a login uuid is stored, and Update
 * ends the logo animation once it has played through. A tap runs OnClickIEnumerator, which first
 * waits for the asset cache. It then routes a new user through the terms window and a confirmation
 * dialog, shows a cache-clearing window when the stored Unity version differs from the running
 * one, or otherwise goes straight on. Each of these ends in PlayerCreateOrLogin, which fetches the
 * server access point and creates a player or logs in with the stored uuid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Jalriren.Core;

#pragma warning disable CS1591
namespace Jalriren.SceneController
{
public class TapStartSceneController : SceneControllerBase
{	
	[SerializeField]
	Text clientVersion;

	[SerializeField]
	private UnityEngine.UI.Button debugStartButton;
	[SerializeField]
	private UnityEngine.UI.Button generateCodeButton;
	[SerializeField]
	private UnityEngine.UI.Button transferCodeButton;

	[SerializeField]
	private TermsWindow _termsWindow;

	[SerializeField]
	private InputHangOverCodeWindow _inputHangOverCodeWindow;

	[SerializeField]
	private GameObject _nowCacheClearingWindow;

	[SerializeField]
	private GameObject _nowCacheCheckingWindow;

    /// <summary>
    /// Stops OnClick from starting a second routing coroutine while one is running.
    /// </summary>
    private bool _isClicked = false;

    public override event Action onBeforeQuit;
    public override event Action onQuitComplete;

    public TapStartSceneController() : base()
    {
    }

    public override string sceneName { get { return "TapStart"; } }

    public override string bgmName
    {
        get
        {
            return bgmNone;
        }
    }

    public override SceneControllerBase.DisplayType displayType { get { return SceneControllerBase.DisplayType.Title; } }

    public static void Load()
    {
        // The scene cache is cleared and the title loaded only after the screen is blacked out;
        // BlackIn runs from the load callback.
        SceneLoader.Instance.blackOutInLayer.BlackOut(() =>
        {
        App.sceneLoader.ClearCachedScenes();
        App.sceneLoader.LoadSceneAsync("TapStart", null, (c) => {
            SceneLoader.Instance.blackOutInLayer.BlackIn(null);
        }, false);});
    }

    protected override void Start()
    {
        if (App.Instance.IsDevelopmentBuild)
        {
            debugStartButton.gameObject.SetActive(true);
        }

        generateCodeButton.interactable = !string.IsNullOrEmpty(LoginID.Instance.uuid);

        SceneLoader.Instance.QuitOverlay();

        // Entering a transfer code is allowed only before a player exists, while generating one
        // needs an existing player, so the two buttons use opposite conditions.
        if (string.IsNullOrEmpty(LoginID.Instance.uuid))
        {
            transferCodeButton.interactable = true;
        }
        else
        {
            transferCodeButton.interactable = false;
        }

        VersionChecker vc = this.GetComponent<VersionChecker>();

        _isClicked = false;

        clientVersion.text = vc.GetVersion() + "(" + vc.GetBuildNumber() + ")";
        
        if(Caching.enabled)
        {
            Debug.Log("Cache is already enabled!");
        }
        
        AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");

        AppsFlyer.setAppID ("YOUR_APP_ID");
        AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");

		Debug.Log ("TapStartSceneController : AppsFlyer Initialized. (Android)");
    }

    public override void Quit()
    {
        if (onBeforeQuit != null)
        {
            this.onBeforeQuit();
        }
        this.onQuitComplete();
        // Returns the title's children to their opening layout: debug login hidden, tap panel,
        // logo and skip button shown.
        base.gameObject.transform.Find("DebugLogin").gameObject.SetActive(false);
        base.gameObject.transform.Find("Panel").gameObject.SetActive(true);
        base.gameObject.transform.Find("Logo").gameObject.SetActive(true);
        base.gameObject.transform.Find("SkipButton").gameObject.SetActive(true);

        this.transition.Quit(true);
    }

    protected override void Update()
    {
        base.Update();

        // Runs every frame; the layer-0 state's normalizedTime reaches 1 once it has played
        // through, e.g. 2.5 s into a 2.5 s clip, and the logo and skip button are then hidden.
        Animator anim = this.gameObject.FindDeep("Logo", true).GetComponent<Animator>();
        if (anim != null)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                StopSplashAnimation();

                GameObject skip = GameObject.Find("SkipButton");
                if (skip != null)
                {
                    skip.SetActive(false);
                }
            }
        }
    }

    public void OnClickDebugLogin()
    {
        StopSplashAnimation();

        // Hides the tap panel so the debug login form takes its place.
        this.gameObject.FindDeep("Panel", false).SetActive(false);

        var debuglogin = this.gameObject.FindDeep("DebugLogin", true).GetComponent<Scenes.Development.DebugLogin>();
        debuglogin.gameObject.SetActive(true);
    }

    public void OnClick()
    {
        if (!_isClicked)
        {
            StartCoroutine(OnClickIEnumerator());
        }
    }

    private IEnumerator OnClickIEnumerator()
    {
        _isClicked = true;

        // Routing waits until the asset cache is ready.
        yield return StartCoroutine(CheckCachingReady());

        if (String.IsNullOrEmpty(LoginID.Instance.uuid))
        {
            // No stored uuid means no player yet: agreeing in the terms window leads to
            // OpenInputCodeDialog.
            var window = Instantiate(this._termsWindow.gameObject).GetComponent<TermsWindow>();
            window.onClickAgree = new Action(OpenInputCodeDialog);
            WindowManager.OpenWithModal(window);
        }
        else if(UnityVersion.Instance.unityVersion != Application.unityVersion)
        {
            // The new Unity version is saved only after the cache has been cleared, so this window
            // appears once per version change.
            var window = Instantiate(_nowCacheClearingWindow).GetComponent<NowCacheClearingWindow>();
            window.onCacheCleared = () => {
                UnityVersion.Instance.unityVersion = Application.unityVersion;
                UnityVersion.Instance.Save();
                PlayerCreateOrLogin();
            };
            WindowManager.OpenWithModal(window);
        }
        else
        {
            PlayerCreateOrLogin();
        }

        // Reset as soon as a window is opened or login starts, not when it closes, so the flag
        // blocks taps only during the cache wait and routing.
        _isClicked = false;
    }

    private IEnumerator CheckCachingReady()
    {
        if(Caching.enabled)
        {
            float sec = 0f;
            bool makeWindow = false;
            // Created up front but opened only after one second of waiting. Example: ready after
            // 0.4 s shows nothing; ready after 2.5 s opens it near the 1 s frame, and it stays
            // open until the loop ends.
            var window = Instantiate(_nowCacheCheckingWindow).GetComponent<NowCacheCheckingWindow>();
            while(!Caching.ready)
            {
                yield return null;
                sec += Time.deltaTime;
                if(!makeWindow && sec >= 1)
                {
                    makeWindow = true;
                    WindowManager.OpenWithModal(window);
                }
            }
            // Closes every open window, not only the cache-checking one.
            WindowManager.CloseAllWindow();
            Debug.Log("[Time: " + sec + "sec]Caching.ready is now TRUE!");
        }
    }

    private IEnumerator StopDoubleClick()
    {
        _isClicked = true;
        yield return null;
        _isClicked = false;
    }

    public void OnClickHangOverButton()
    {
        VersionChecker vc = this.GetComponent<VersionChecker>();
        ServerConfig.Instance.GetAccessPoint(vc.GetVersion(), vc.GetBuildNumber(), (url) =>
        {
            var window = Instantiate<InputHangOverCodeWindow>(_inputHangOverCodeWindow).GetComponent<InputHangOverCodeWindow>();
            // Completing the code entry continues through PlayerCreateOrLogin.
            window.onComplete = new Action(PlayerCreateOrLogin);
            WindowManager.OpenWithModal(window);
        });
    }

    public void OnClickInformation()
    {
        Jalriren.Core.App.webView.Show(Jalriren.Core.ServerConfig.Instance.siteHost + "/informations", "お知らせ");
    }

    private void OpenInputCodeDialog()
    {
        // Yes continues to player creation; No passes no action, so the dialog just closes and the
        // code-entry button can be used instead.
        WindowManager.OpenWithModal(YesNoWindow.Build(
            "データの引き継ぎについて",
            "機種変更コードでデータの引き継ぎを行ってからゲームを開始する場合、\n" +
            "「いいえ」をタップして画面左下の\n「機種変更コード入力」ボタンから引き継ぎを行ってください。\n\n" +
            "データ引き継ぎを行わず、新しくプレイヤーを作成しますか？\n\n" +
            "<color=red>※プレイヤー作成後は機種変更コードの入力およびデータ引き継ぎはできません。</color>",
            new Action(PlayerCreateOrLogin), null, "はい", "いいえ"
        ));
    }

    private void PlayerCreateOrLogin()
    {
        VersionChecker vc = this.GetComponent<VersionChecker>();
        // Both branches need the server URL, so the stored uuid is checked inside the access-point
        // callback.
        ServerConfig.Instance.GetAccessPoint(vc.GetVersion(), vc.GetBuildNumber(), (url) =>
        {
            //ローカルに保存してあったuuidでログインする
            if (String.IsNullOrEmpty(LoginID.Instance.uuid))
            {
                UnityEngine.Debug.logger.Log("uuid not found, start to create player");

                AppsFlyerConversionData.CreatePlayerConversionData ();

                App.Instance.CreatePlayer(url);
            }
            else
            {
                UnityEngine.Debug.logger.Log("uuid found, start to login");

                App.Instance.UuidLoginStart(url, () =>
                {
					AppsFlyerConversionData.LoginConversionData ();

                    // Hides the tap panel after uuid login, before initialization is completed.
                    this.gameObject.FindDeep("Panel", false).SetActive(false);

                    App.Instance.OnInitializeComplete(url, false);
                });
            }
        });
    }

    public void OnClickSkipSplash()
    {
        StopSplashAnimation();

        GameObject skip = GameObject.Find("SkipButton");
        if (skip != null)
        {
            skip.SetActive(false);
        }
    }

    public void OnClickGenerateHangOverCodeButton()
    {
        // Matches Start disabling this button when no uuid is stored.
        if (String.IsNullOrEmpty(LoginID.Instance.uuid))
        {
            return;
        }

        VersionChecker vc = this.GetComponent<VersionChecker>();
        ServerConfig.Instance.GetAccessPoint(vc.GetVersion(), vc.GetBuildNumber(), (url) =>
        {
            UnityEngine.Debug.logger.Log("uuid found, start to login");

            // Logs in first, then requests a code and password and shows both in a confirm window.
            App.proxy.gameProxy.Login(() =>
            {
				App.proxy.hangOverProxy.GetHangOverCode((code, pass) => {
                	WindowManager.OpenWithModal(ConfirmWindow.Build(
                    	"機種変更コードを発行しました",
                    	"コード: " + code + "\nパスワード: " + pass + "\n\n機種変更コードはメモをして\n大切に保管して下さい。",
                    	null, "閉じる"
                	));
				});
            });
        });
    }

    private void StopSplashAnimation()
    {
        GameObject logoGO = GameObject.Find("Logo");
        // GameObject.Find returns only active objects, so once the logo has been deactivated later
        // calls return here.
        if(logoGO == null)
        {
            return;
        }
        Animator anim = logoGO.GetComponent<Animator>();
        if (anim != null)
        {
            anim.Stop();
            anim.gameObject.SetActive(false);
        }
    }

    public void OnClickSupportButton()
    {
        string url = Jalriren.Core.ServerConfig.Instance.siteHost + "/supports?";
        Jalriren.Core.App.webView.Show(url, "お問い合わせ");		
    }
}
}
