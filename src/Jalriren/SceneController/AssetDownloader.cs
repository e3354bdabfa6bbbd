/*
 * Runs the asset bundle download step and offers static helpers for loading bundles in groups. A
 * caller runs DownloadAssetBundlesCoroutine as a coroutine while reading path, the two counts and
 * progress for display. The coroutine picks the target bundles, downloads them in batches, waits
 * on each batch through WaitDownloads, then opens the tutorial or the main menu.
 * DivideAssetNameList and LoadAssetBundlesAsyncInternal use no instance state: the first splits a
 * name list into groups of four, the second loads the named bundles, collects their assets into a
 * caller-owned dictionary and unloads each bundle.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.SceneController
{
	public class AssetDownloader
	{
		#region const
		/// <summary>
		/// Number of bundles handed to AssetBundleManager in each batch.
		/// </summary>
		private const uint PARALLEL_DONWLOAD_COUNT = 8;
		#endregion const

		#region variables
		private readonly bool _enableChecker = false;

		private readonly bool _skipDownload;

		private int _loadedAssetBundleCount;

		private int _maxAssetBundleCount;

		private float _fileCheckProgress;
		#endregion variables

		#region constructor
		public AssetDownloader(bool skipDownload, bool enableChecker)
		{
			_skipDownload = skipDownload;
			_enableChecker = enableChecker;
			if (skipDownload)
			{
				// When downloading is skipped, path keeps this fixed text for display.
				_path = "スキップします";
			}
			else
			{
				_path = string.Empty;
			}
		}
		#endregion constructor

		#region properties
		/// <summary>
		/// アセットバンドルのダウンロードをスキップするかどうか
		/// </summary>
		public bool skipDownload { get { return _skipDownload; } }

		private string _path = string.Empty;
		/// <summary>
		/// ダウンロード中のパスなどを表示するためのもの
		/// </summary>
		public string path { get { return _path; } }

		/// <summary>
		/// ダウンロード出来たアセットバンドルの数
		/// </summary>
		public int loadedAssetBundleCount { get { return _loadedAssetBundleCount; } }

		/// <summary>
		/// ダウンロードするアセットバンドルの最大数
		/// </summary>
		public int maxAssetBundleCount { get { return _maxAssetBundleCount; } }

		/// <summary>
		/// ディスク使用量算出（全体）の進捗情報
		/// </summary>
		public float progress
		{
			get
			{
				// Guards against division by zero before targets are counted or when there are
				// none.
				if (_maxAssetBundleCount == 0) return 0.0f;

				// The bundle in progress counts as one. With 3 of 10 loaded this gives 4/10 = 0.4,
				// and with all 10 loaded 11/10 is clamped to 1.
				float value = (float)(_loadedAssetBundleCount + 1) / (float)_maxAssetBundleCount;
				if (value > 1.0f) value = 1.0f;
				return value;
			}
		}

		/// <summary>
		/// ディスク使用量算出（ファイル個別）の進捗情報
		/// </summary>
		public float fileCheckProgress { get { return _fileCheckProgress; } }
		#endregion properties

		#region public functions
		public void Reset()
		{
			_loadedAssetBundleCount = 0;
			_maxAssetBundleCount = 0;
		}

		/// <summary>
		/// Downloads into the cache the bundles of the first download (every bundle the masters
		/// list when the game asks for all assets), PARALLEL_DONWLOAD_COUNT at a time; failed ones
		/// are tried once more. Then the tutorial resumes at its step, or the main menu opens.
		/// </summary>
		public IEnumerator DownloadAssetBundlesCoroutine()
		{
			if (!_skipDownload)
			{
				// Every known bundle is a target when the game asks for all assets. Otherwise only
				// bundles flagged for first download are.
				AssetBundleVO[] targets = AssetBundleManager.AssetBundleVOs.Values
					.Where(vo => App.core.isDownloadAllAssets || vo.isFirstDownloadAsset)
					.ToArray();
				_loadedAssetBundleCount = 0;
				_maxAssetBundleCount = targets.Length;

				// With 20 targets the batches start at 0, 8 and 16 and hold 8, 8 and 4 bundles.
				for (int start = 0; start < targets.Length; start += (int)PARALLEL_DONWLOAD_COUNT)
				{
					AssetBundleVO[] batch = targets.Skip(start).Take((int)PARALLEL_DONWLOAD_COUNT).ToArray();
					// A batch is never empty because start is below the target count, so element 0
					// exists.
					_path = batch[0].asset_bundle_name;
					yield return WaitDownloads(AssetBundleManager.DownloadAssetBundlesAsync(batch));
				}
				// Bundles retried successfully here are also added to the loaded count.
				yield return WaitDownloads(AssetBundleManager.ErrorDownloadRetry());
			}

			// This routing runs whether or not the download was skipped.
			if (App.core.playerVO.is_tutorial)
			{
				TutorialManager.Instance.LoadSceneByStep();
			}
			else
			{
				MainMenuSceneController.OnLoginLoad(() => MainMenuSceneController.Load());
			}
		}

		/// <summary>
		/// Waits until every operation has finished or failed, counting the finished ones.
		/// </summary>
		private IEnumerator WaitDownloads(AssetBundleDownloadOperation[] operations)
		{
			foreach (var operation in operations)
			{
				// Operations are awaited in order. One that ends in error leaves the count
				// unchanged.
				while (!operation.IsDone() && !operation.IsError())
				{
					yield return null;
				}
				if (operation.IsDone())
				{
					_loadedAssetBundleCount++;
				}
			}
		}

		/// <summary>
		/// アセットバンドル名リストを4件ずつに分割する
		/// </summary>
		public static List<List<string>> DivideAssetNameList(List<string> loadAssetBundleNameList)
		{
			// Items are grouped by index divided by 4, so 10 names give groups of 4, 4 and 2.
			return loadAssetBundleNameList
				.Select((v, i) => new { v, i })
				.GroupBy(v => v.i / 4)
				.Select(g => g.Select(v => v.v).ToList())
				.ToList();
		}

		/// <summary>
		/// パラレルダウンロードする際の個別処理
		/// </summary>
		public static IEnumerator LoadAssetBundlesAsyncInternal(List<string> list, Dictionary<string, UnityEngine.Object> outAssets)
		{
			List<AssetBundleLoadAssetOperationFull> operationList = new List<AssetBundleLoadAssetOperationFull>();
			Dictionary<string, AssetBundleLoadAssetOperation> assetBundleNameToOperation = new Dictionary<string, AssetBundleLoadAssetOperation>();

			// Only names that match a known bundle are loaded. Unknown names are dropped.
			List<AssetBundleVO> loadAssetBundleVOList = AssetBundleManager.AssetBundleVOs.Values
				.Where(vo => list.Contains(vo.asset_bundle_name))
				.ToList();

			foreach(var vo in loadAssetBundleVOList)
			{
				var operation = AssetBundleManager.LoadAssetAsync(vo);

				assetBundleNameToOperation.Add(vo.asset_bundle_name, operation);
				operationList.Add(operation as AssetBundleLoadAssetOperationFull);
			}

			float sec = 0;
			while (true)
			{
				// Once 15 seconds pass, the pending operations are logged. Jumping sec to 100
				// takes it out of this window, so the log is written only once.
				if (sec > 15.0f && sec < 99.0f)
				{
					sec = 100.0f;
					string message = string.Empty;
					foreach(var op in operationList)
					{
						if (op.request == null || !op.IsDone())
						{
							message += op.assetBundleName;

							if (op.request == null)
							{
								message += ": op.request is null. => " + op.checkGetLoadedAssetBundleReturnNullFunc() + "\n";
							}
							else
							{
								message += ": op.IsDone() is false. => progress: " + op.request.progress + ".\n";
							}
						}
					}
					App.proxy.debugProxy.CreateDebugLog(message, SceneLoader.Instance.currentSceneName);
				}

				// The loop ends only when every operation has a request and all are done. There is
				// no timeout.
				if (operationList.All(op => op.request != null))
				{
					if (operationList.All(op => op.IsDone()))
					{
						UnityEngine.Debug.Log("Finished in"+sec);
						break;
					}
				}

				sec += Time.deltaTime;
				yield return null;
			}

			sec = 0;
			foreach (var pair in assetBundleNameToOperation)
			{
				string name = pair.Key;
				var operation = pair.Value;
				var asset = operation.GetAsset();
				// If the dictionary already holds an asset under this name, that asset is kept.
				// The bundle is unloaded either way once its asset has been taken.
				if (asset != null && !outAssets.ContainsKey(name))
				{
					outAssets.Add(name, asset);
				}

				AssetBundleManager.UnloadAssetBundle(name);
			}
		}
		#endregion public functions
	}
}
