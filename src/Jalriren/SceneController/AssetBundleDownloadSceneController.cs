/*
 * Runs the full-screen asset download scene. It shows download progress and a carousel of opening
 * units, one built from each entry in App.core.downloadSceneVOList. Init must run before
 * onEnterComplete fires, because DownloadAssetBundles and OnDisable use the _downloader that Init
 * creates. Update does nothing until that downloader exists. After that, each frame it refreshes
 * the progress display, keeps the nested carousels in step with the outer one, and auto-advances
 * the outer carousel on a timer.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class AssetBundleDownloadSceneController : SceneControllerBase
	{
		// Hierarchy上で設定
		[UnityEngine.SerializeField]
		private Text _path;

		[UnityEngine.SerializeField]
		private GameObject _openingUnitGO;

		private CarouselRect _carouselRect;

		[UnityEngine.SerializeField]
		private UIIndicator _uiIndicator;

		private Text _progressText;
		private Image _progressBar;

		/// <summary>
		/// Seconds since the last page change. It is reset by the auto-scroll and by OnMoveScroll.
		/// </summary>
		private float _sec;
		/// <summary>
		/// Last outer carousel index seen by Update. It is used to detect a page change.
		/// </summary>
		private int _index;
		/// <summary>
		/// Seconds of idle time before the carousel auto-advances.
		/// </summary>
		private float changeTime = 15.0f;
		private AssetDownloader _downloader;
		private Dictionary<string, AssetBundleLoadAssetOperation> operations = new Dictionary<string, AssetBundleLoadAssetOperation>();

		public override string sceneName
		{
			get
			{
				return "AssetBundleDownload";
			}
		}

		public override SceneControllerBase.DisplayType displayType
		{
			get
			{
				return DisplayType.Fullscreen;
			}
		}

		public override string bgmName
		{
			get
			{
				return bgmNone;
			}
		}

		/// <summary>
		/// Found once by name under this scene and then cached. The carouselRect and progressBar
		/// getters follow the same pattern.
		/// </summary>
		Text progressText
		{
			get
			{
				if (_progressText == null)
				{
					_progressText = this.FindDeep("ProgressText").GetComponent<Text>();
				}
				return _progressText;
			}
		}

		Image progressBar
		{
			get
			{
				if (_progressBar == null)
				{
					_progressBar = this.FindDeep("ProgressBar").GetComponent<Image>();
				}
				return _progressBar;
			}
		}

		CarouselRect carouselRect
		{
			get
			{
				if (_carouselRect == null)
				{
					_carouselRect = this.FindDeep("CarouselScrollView").GetComponent<CarouselRect>();
				}
				return _carouselRect;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Records the running engine version in the saved singleton each time the scene is
			// enabled.
			SavableSingleton<UnityVersion>.Instance.unityVersion = Application.unityVersion;
			SavableSingleton<UnityVersion>.Instance.Save();
			onEnterComplete += DownloadAssetBundles;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			onEnterComplete -= DownloadAssetBundles;
			_downloader.Reset();
		}

		// Update is called once per frame
		protected override void Update()
		{
			base.Update();
			if (_downloader == null)
			{
				return;
			}

			// テストコード
			if (App.Instance.IsDevelopmentBuild)
			{
				_path.text = _downloader.path;
			}
			else
			{
				_path.text = string.Empty;
			}

			if (!_downloader.skipDownload)
			{
				float p = _downloader.progress;
				progressBar.fillAmount = p;
				// Near-zero download progress is treated as not started, so the file-check
				// progress is shown instead.
				if (p < 0.001)
				{
					progressText.text = "ファイルチェック中　" + string.Format("{0:F}%", _downloader.fileCheckProgress * 100);
				}
				else
				{
					// For example, a progress of 0.25 is shown as 25.00% under a culture that uses
					// a period as the decimal separator.
					progressText.text = string.Format("{0:F}%", p * 100);
				}
			}

			// When the outer page changes, every nested carousel under Content is moved to its
			// last item.
			if (_index != carouselRect.currentItemIndex)
			{
				foreach (Transform child in this.FindDeep("Content", true).transform)
				{
					CarouselRect childCarouselRect = child.GetComponentInChildren<CarouselRect>();
					if (childCarouselRect != null)
					{
						childCarouselRect.MoveToLast();
					}
				}
				_index = carouselRect.currentItemIndex;
			}

			// 一定時間経過後自動スクロールさせる処理
			if (_sec >= changeTime)
			{
				// With four pages, index 3 is the last page, so the carousel wraps back to the
				// first.
				if (carouselRect.currentItemIndex < carouselRect.content.transform.childCount - 1)
				{
					carouselRect.MoveToNext();
				}
				else
				{
					carouselRect.MoveToFirst();
				}
				_sec = 0;
			}

			_sec += Time.deltaTime;
		}

		public void InitializeOpeningUnits()
		{
			// 初期化
			foreach (Transform child in this.FindDeep("Content", true).transform)
			{
				foreach (Transform o in child.transform)
				{
					Destroy(o.gameObject);
				}
			}

			_uiIndicator.setTotalPage(App.core.downloadSceneVOList.Count);
			foreach (VO.DownloadSceneVO vo in App.core.downloadSceneVOList)
			{
				// オープニングのユニットオブジェクトを複製
				GameObject instancePrefab = Object.Instantiate(_openingUnitGO);
				instancePrefab.transform.SetParent(this.FindDeep("Content", false).transform, false);
				// タイルの中身を初期化
				instancePrefab.FindDeep("SerifText", false).GetComponent<Text>().text = vo.guide_serif;
				instancePrefab.FindDeep("JobNameText", false).GetComponent<Text>().text = vo.job_name;
				instancePrefab.FindDeep("FlavorText", false).GetComponent<Text>().text = vo.flavor_text;
				instancePrefab.FindDeep("JobKindIcon", false).GetComponent<JobKindIcon>().SetJobKindIconFromJobKind(vo.job_kind);
				// GameObjectにベイクした顔シーンを差し替える
				GameObject bakedUnitObj = Object.Instantiate(assetBundleNameToAssetMap[vo.face_scene_image_path] as GameObject);
				bakedUnitObj.transform.SetParent(instancePrefab.FindDeep("UnitFaceScene", false).transform, false);
			}
		}

		/// <summary>
		/// Restarts the idle timer, so manual scrolling postpones auto-advance.
		/// </summary>
		public void OnMoveScroll()
		{
			_sec = 0f;
		}

		public void BuildLoadAssetBundleNameList()
		{
			foreach (VO.DownloadSceneVO vo in App.core.downloadSceneVOList)
			{
				// Each entry's bundle name is built from face_scene_path, the text "c_0_", the
				// job_code and the suffix "_0001".
				loadAssetBundleNameList.Add(AssetBundlePaths.face_scene_path + "c_0_" + vo.job_code + "_0001");
			}
		}

		void DownloadAssetBundles()
		{
			StartCoroutine(_downloader.DownloadAssetBundlesCoroutine());
		}

		/// <summary>
		/// This creates the downloader that Update, DownloadAssetBundles and OnDisable all depend
		/// on, then rebuilds the carousel units.
		/// </summary>
		public void Init(bool skipDownload, bool enableChecker)
		{
			_downloader = new AssetDownloader(skipDownload, enableChecker);
			progressText.text = string.Empty;
			InitializeOpeningUnits();
		}
	}
}
