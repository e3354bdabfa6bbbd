/*
 * Shows web pages in an embedded web view beneath a header bar. Start creates or reuses the web
 * view object, sets its top inset and hides the header, so Show must not be called before Start.
 * Show loads a URL and puts up the connection modal. The load-complete handler takes the modal
 * down and, on success, shows the header and page. Hide and the view's own close request both hide
 * the page and header without destroying the web view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shared
{
    public class WebViewManager : MonoBehaviour
    {
        private UniWebView _webView;
        private bool _webViewReady = false;
        private GameObject _headerGO;
        private Text _headerText;

        public bool fade { get; set; }
        public int transitionEdge { get; set; }

        private GameObject headerGO
        {
            get
            {
                return _headerGO ?? (_headerGO = transform.FindDeep("Header", true));
            }
        }

        private Text headerText
        {
            get
            {
                return _headerText ?? (_headerText = headerGO.FindDeep("HeaderText", false).GetComponent<Text>());
            }
        }

        void Start()
        {
            _webView = CreateWebView();

            SetInsetsClicked();

            headerGO.SetActive(false);

        }

        public void Show(string url,string headerText="",bool login = false)
        {
            this.headerText.text = headerText;

            Debug.Log("requested_url:"+url);

            if(login){
                // With login set, the stored access token goes in a token header, falling back to
                // an empty string when there is none; otherwise null is passed for that header.
                _webView.SetHeaderField("token", Jalriren.Core.ServerConfig.Instance.accessToken ?? string.Empty);
            }
            else
            {
                _webView.SetHeaderField("token", null);
            }
            _webView.Load(url);

            Jalriren.Core.App.sceneLoader.ShowHTTPConnectionModal(" 通信中", true);
        }

        public void Hide()
        {
            _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
            headerGO.SetActive(false);
        }

        private void Load(string url)
        {
            headerGO.SetActive(true);
            _webView.Load(url);
        }

        public void SetInsetsClicked()
    	{
            int screenHeight = UniWebViewHelper.screenHeight;
            Debug.Log("screenHeight:"+screenHeight);

            // Scales an 80-unit top margin for the header by screen height against a 1136 base,
            // truncated to int, so 1136 gives 80 and 1334 gives 93.
            int spaceTop = (int)(80f * screenHeight / 1136);
            int spaceLeft = 0;
            int spaceRight = 0;
            int spaceBottom = 0;

            // フィッティングはscreenHeightから
            _webView.insets = new UniWebViewEdgeInsets(spaceTop, spaceLeft, spaceRight, spaceBottom);
    	}

        private UniWebView CreateWebView()
        {
            // Reuses any GameObject named WebView found in the scene before creating one, then
            // parents it under this object.
            var webviewGO = GameObject.Find("WebView") ?? new GameObject("WebView");
            webviewGO.transform.SetParent(this.transform, false);
            var webView = webviewGO.AddComponent<UniWebView>();
            webView.OnLoadComplete += (view, success, errorMessage) =>
            {
                Jalriren.Core.App.sceneLoader.HideHTTPConnectionModal();

                if (success)
                {
                    headerGO.SetActive(true);

                    // For new version of UniWebView (from 2.4), the webview is disabled to show by default.
                    // Call Show() method to make it show.
                    _webView.Show();
                }
                else
                {
                    Debug.logger.LogError("Error", "Loading failed: " + errorMessage);
                }
            };
            webView.OnWebViewShouldClose += (UniWebView view) =>
            {
                webView.Hide(); // You need to call Hide method to hide the webview
                headerGO.SetActive(false);

                return false;  // Return false to cancel the Close.
            };

            return webView;
        }
    }

}
