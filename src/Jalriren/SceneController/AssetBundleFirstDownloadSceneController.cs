/*
 * Runs the full-screen first download screen: it queues the opening movie bundle, shows that
 * movie, and downloads asset bundles while showing progress. Load starts the sequence in two
 * steps: its first callback fills loadAssetBundleNameList from the fixed path array. Its second
 * calls Init, which creates the AssetDownloader and sets _onLoadBGM to place the movie. Once entry
 * completes, the handler subscribed in OnEnable starts the download coroutine, and Update copies
 * the downloader's progress into the bar and text each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using Jalriren.UI;
namespace Jalriren.SceneController
{
    /// <summary>
    /// アセットバンドルファーストダウンロード画面.
    /// </summary>
    public class AssetBundleFirstDownloadSceneController : SceneControllerBase
    {
        /// <summary>
        /// 画面名取得用
        /// </summary>
        public override string sceneName { get { return "AssetBundleFirstDownload"; } }

        /// <summary>
        /// シーン表示に伴う親シーンの移動
        /// フルスクリーンのため停止
        /// </summary>
        public override DisplayType displayType { get { return DisplayType.Fullscreen; } }

        public override string bgmName { get { return "opening_short"; } }
        private Text _progressText;
        /// <summary>
        /// Found by name on first use and cached, so later frames skip the search; progressBar
        /// below works the same way.
        /// </summary>
        private Text progressText {
            get {
                if ( _progressText == null ) {
                    _progressText = this.FindDeep( "ProgressText" ).GetComponent<Text>();
                }
                return _progressText;
            }
        }

        private Image _progressBar;
        private Image progressBar {
            get {
                if ( _progressBar == null ) {
                    _progressBar = this.FindDeep( "ProgressBar" ).GetComponent<Image>();
                }
                return _progressBar;
            }
        }

        /// <summary>
        /// Created only in Init; until then Update skips its work.
        /// </summary>
        private AssetDownloader _downloader;
        private GameObject _openingMovie;

        /// <summary>
        /// Bundle paths queued before entry; the opening movie entry must match the key that the
        /// _onLoadBGM handler reads.
        /// </summary>
        private string[] buildLoadAsseBundleNameList = new string[] {
            AssetBundlePaths.opening_movie_bg_path + "opening_movie",
        };
        protected override void OnEnable()
        {
            base.OnEnable();

            // Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
            onEnterComplete += DownloadAssetBundles;
        }

        protected override void OnDisable ()
        {
            base.OnDisable ();

            onEnterComplete -= DownloadAssetBundles;

            _downloader.Reset();
        }

        protected override void Update()
        {
            base.Update();

            if ( _downloader == null ) return;

            // While the download is not skipped, progress maps straight to the fill amount and to
            // a percentage, e.g. 0.4567 fills the bar to 0.4567 and shows 45.67% with the usual
            // two-decimal F format.
            if ( _downloader.skipDownload == false ) {
                float progress = _downloader.progress;
                progressBar.fillAmount = progress;
                progressText.text = string.Format( "{0:F}%", progress * 100);
            }
        }

        /// <summary>
        /// アセットバンドルのダウンロードコルーチンを起動する
        /// </summary>
        void DownloadAssetBundles()
        {
            // Uses _downloader, so Init must have run before entry completes.
            StartCoroutine( _downloader.DownloadAssetBundlesCoroutine() );
        }

        public void Init(
            bool skipDownload
            ,bool enableChecker
        ){
            // Load passes false for both flags, so this path does not skip the download.
            this._downloader = new AssetDownloader( skipDownload, enableChecker );

            progressText.text = string.Empty;

            _onLoadBGM = delegate {
                // Instantiates the opening movie prefab from the loaded bundle and parents it
                // under PlayMovieArea with worldPositionStays false, so it keeps its local
                // position and scale.
                _openingMovie = Object.Instantiate( assetBundleNameToAssetMap[AssetBundlePaths.opening_movie_bg_path + "opening_movie"] as GameObject );
                _openingMovie.transform.SetParent( this.FindDeep( "PlayMovieArea", true ).transform, false );
            };
        }

        public static void Load()
        {
            SceneLoader.Instance.LoadSceneAsync(
                "AssetBundleFirstDownload"
                , c => {
                    AssetBundleFirstDownloadSceneController s = c as AssetBundleFirstDownloadSceneController;
                    s.BuildLoadAsseBundleNameList();
                }
                , c => {
                    ( c as AssetBundleFirstDownloadSceneController ).Init(
                        false
                        ,false
                    );
                }
                ,true
            );
        }

        /// <summary>
        /// ロードするアセットバンドルのリストを作成する.
        /// </summary>
        public void BuildLoadAsseBundleNameList()
        {
            // Copies every fixed path into the base class's load list.
            for ( int i = 0; i < buildLoadAsseBundleNameList.Count(); i++ ) {
                loadAssetBundleNameList.Add( buildLoadAsseBundleNameList[i] );
            }
        }
    }
}
