/*
 * Defines load operations that a driver advances by calling Update repeatedly until it returns
 * false, with IsDone reporting completion. The simulation variants skip loading and report
 * completion at once, either with nothing or with an object handed in up front. The manifest
 * operation polls a supplied function until it yields the manifest bundle, starts an async load of
 * the "AssetBundleManifest" asset from it, and passes the finished asset to a callback.
 * LoadedAssetBundle pairs a loaded bundle with a reference count.
 */
using UnityEngine;
using System;

namespace Jalriren.Core.AssetBundle
{
    /// <summary>
    /// Simulated downloading operation that is always done.
    /// </summary>
    public class AssetBundleDownloadOperationSimulation : AssetBundleDownloadOperation
    {
        /// <summary>
        /// Update returning false and IsDone returning true mean a driver drops this operation
        /// after its first Update call.
        /// </summary>
        public AssetBundleDownloadOperationSimulation(string assetBundleName) : base(assetBundleName, null, null) { }
        public override bool Update() { return false; }
        public override bool IsDone() { return true; }
    }

    /// <summary>
    /// Downloads manifest from asset bundle.
    /// </summary>
    public class AssetBundleManifestDownloadOperation : AssetBundleDownloadOperation
    {
        System.Func<UnityEngine.AssetBundle> m_GetManifestAssetBundleFunc;
        System.Action<AssetBundleManifest> m_OnManifestLoadComplete;

        public AssetBundleRequest m_Request;

        public AssetBundleManifestDownloadOperation(string assetBundleName, System.Func<UnityEngine.AssetBundle> GetManifestAssetBundleFunc, System.Func<bool> IsErrorFunc, System.Action<AssetBundleManifest> OnManifestLoadComplete)
            : base(assetBundleName, null, IsErrorFunc)
        {
            m_GetManifestAssetBundleFunc = GetManifestAssetBundleFunc;
            m_OnManifestLoadComplete = OnManifestLoadComplete;
            this.m_IsErrorFunc = IsErrorFunc;
        }

        public override bool Update()
        {
            base.Update();

            // Runs on each Update until the function returns a bundle, and the request is created
            // only once. The function is invoked twice here, so it must return the same bundle on
            // both calls.
            if (m_Request == null && m_GetManifestAssetBundleFunc.Invoke() != null)
            {
                m_Request = m_GetManifestAssetBundleFunc.Invoke().LoadAssetAsync("AssetBundleManifest");
            }

            // Completion is checked before IsError, so a finished request still delivers its
            // manifest even if the error function reports true on the same call.
            if (IsDone() == true)
            {
                // The as-cast gives null if the loaded asset is not a manifest, and the callback
                // then receives null.
                m_OnManifestLoadComplete((m_Request.asset as AssetBundleManifest));
                return false;
            }
            if (IsError())
            {
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            // Stays false while no manifest bundle is available, so only IsError can end the
            // operation in that state.
            return m_Request != null && m_Request.isDone;
        }
    }

    /// <summary>
    /// Abstract base class for loading assetBundle and Unity object operations.
    /// </summary>
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        protected string m_DownloadingError;
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
        public abstract UnityEngine.Object GetAsset();

        /// <summary>
        /// Only stores the text. IsError in this class returns false whatever is stored here.
        /// </summary>
        public void SetErrorStr(string error)
        {
            m_DownloadingError = error;
        }

        public virtual bool IsError()
        {
            return false;
        }
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // The as-cast returns null rather than throwing when the simulated object is not a T.
            return m_SimulatedObject as T;
        }

        public override UnityEngine.Object GetAsset()
        {
            return m_SimulatedObject;
        }

        // Returns true if more Update calls are required.
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    /// <summary>
    /// Loaded assetBundle with its reference count.
    /// </summary>
    public class LoadedAssetBundle
    {
        public UnityEngine.AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // Starts at 1 because creating the entry records its first reference.
            m_ReferencedCount = 1;
        }
    }
}
