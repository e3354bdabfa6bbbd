using System;

namespace Jalriren.Core.AssetBundle
{
	/// <summary>
	/// Loads one asset from a bundle: waits until the loader reports the bundle (and its
	/// dependencies) loaded, then starts the asset request on it. A download error reported through
	/// SetErrorStr ends the operation without an asset.
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		public string assetBundleName;
		public UnityEngine.AssetBundleRequest request;
		/// <summary>
		/// Tells why the bundle is not available yet (for the stuck-load log).
		/// </summary>
		public Func<string> checkGetLoadedAssetBundleReturnNullFunc;

		private string m_AssetName;
		private Type m_Type;
		private Func<UnityEngine.AssetBundle> m_GetLoadedAssetBundleFunc;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type, Func<UnityEngine.AssetBundle> getLoadedAssetBundleFunc, Func<string> checkFunc)
		{
			assetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
			m_GetLoadedAssetBundleFunc = getLoadedAssetBundleFunc;
			checkGetLoadedAssetBundleReturnNullFunc = checkFunc;
		}

		public override T GetAsset<T>()
		{
			return request != null && request.isDone ? request.asset as T : null;
		}

		public override UnityEngine.Object GetAsset()
		{
			return request != null && request.isDone ? request.asset : null;
		}

		/// <summary>
		/// Returns true while the loader has to keep calling it, i.e. until the request is started
		/// or an error is known.
		/// </summary>
		public override bool Update()
		{
			if (request != null || m_DownloadingError != null)
			{
				return false;
			}

			UnityEngine.AssetBundle bundle = m_GetLoadedAssetBundleFunc();
			if (bundle != null)
			{
				request = bundle.LoadAssetAsync(m_AssetName, m_Type);
				return false;
			}
			return true;
		}

		public override bool IsDone()
		{
			if (request == null && m_DownloadingError != null)
			{
				UnityEngine.Debug.LogError(m_DownloadingError);
				return true;
			}
			return request != null && request.isDone;
		}

		public override bool IsError()
		{
			return m_DownloadingError != null;
		}
	}
}
