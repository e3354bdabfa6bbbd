/*
 * Downloads and loads Unity asset bundles described by AssetBundleVO records, through a
 * MonoBehaviour facade over two private static engines. AssetBundleDownloader fetches the manifest
 * and pulls bundles into the cache, tracking each WWW in name-keyed dictionaries.
 * AssetBundleLoader opens bundles together with their dependencies, reference-counts them and
 * hands out assets through operation objects. The manager's Update pumps both engines every frame:
 * finished WWWs move into completed or error tables, then in-progress operations are ticked;
 * operations are IEnumerators that a coroutine can yield on. The manifest must be in place before
 * any load, because variant remapping dereferences it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.SceneController;
using System.Linq;


namespace Jalriren.Core.AssetBundle
{

	/// <summary>
	/// Asset bundle manager.
	/// </summary>
	public class AssetBundleManager : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Order matters: RemapVariantName prefers the variant with the lowest index in this array.
		/// </summary>
		private static string[] m_Variants = new string[]{};
		/// <summary>
		/// Keyed by asset bundle name. Lookups through the indexer elsewhere throw
		/// KeyNotFoundException for a name that is not registered here.
		/// </summary>
		private static Dictionary<string, AssetBundleVO> m_AssetBundleVOs = new Dictionary<string, AssetBundleVO>();

		private static AssetBundleManager _instance;

		/// <summary>
		/// Shared by every LoadAssetsAsyncCoroutine running on this instance, so overlapping calls
		/// overwrite one another's counters.
		/// </summary>
		private int _loadAssetProgress;
		private int _loadAssetCount;

		public static AssetBundleManager Instance
		{
			get{
				// Resolved lazily from the scene on first access and cached afterwards.
				if(_instance == null)
				{
					_instance = App.Instance.FindDeep("AssetBundleManager", true).GetComponent<AssetBundleManager>();
				}

				return _instance;
			}
		}

		public static string AssetBundleManifestName {
			get{
				// The manifest bundle shares the platform folder's name, so this value also serves
				// as the manifest's key in the downloader's tables.
				return AssetBundlePaths.GetPlatformFolderForAssetBundles();
			}
		}

		public static Dictionary<string, AssetBundleVO> AssetBundleVOs
		{
			get{
				return m_AssetBundleVOs;
			}
			set{
				m_AssetBundleVOs = value;
			}
		}

		public static bool FindVO (string a_name, out AssetBundleVO vo) {
			return m_AssetBundleVOs.TryGetValue (a_name, out vo);
		}

		public static string BaseDownloadingURL
		{
			get{
				// Built as relative path / build output path / platform folder. Bundle names are
				// appended to it with another "/".
				var val = AssetBundlePaths.GetRelativePath();
				val += "/" + AssetBundlePaths.buildOutputPath;
				val += "/" + AssetBundlePaths.GetPlatformFolderForAssetBundles();
				return val;
			}
		}

		public static string[] Variants {
			get{
				return m_Variants;
			}
			set{
				m_Variants = value;
			}
		}

		public static UnityEngine.AssetBundleManifest AssetBundleManifest { get; set; }

		public static AssetBundleDownloadOperation DownloadManifest()
		{
			// Only starts the request. The returned operation completes when Update pumps the
			// downloader in later frames.
			return AssetBundleDownloader.DownloadAssetBundleManifestAsync();
		}

		public static AssetBundleDownloadOperation DownloadAssetBundleAsync(AssetBundleVO assetBundleVO)
		{
			return AssetBundleDownloader.DownloadAssetBundleAsync(assetBundleVO);
		}

		public static AssetBundleDownloadOperation[] DownloadAssetBundlesAsync(AssetBundleVO[] assetBundleVOs)
		{
			return AssetBundleDownloader.DownloadAssetBundlesAsync(assetBundleVOs);
		}

		public static AssetBundleDownloadOperation[] ErrorDownloadRetry ()
		{
			// Restarts every download recorded as failed and returns the new operations.
			return AssetBundleDownloader.ErrorRetry ();
		}

		//
		//LoadAssetAsyncCoroutine
		//

		public void LoadAssetAsync(string assetBundleName, Action<UnityEngine.Object> callback, bool unload = true)
		{
			// Wraps the single name in an array and passes the callback only the first element,
			// which is null if that bundle yielded no asset.
			LoadAssetsAsync(new string[]{assetBundleName}, delegate(UnityEngine.Object[] assets){
				callback(assets[0]);
			}, unload);
		}

		public void LoadAssetsAsync(string[] assetBundleNames, Action<UnityEngine.Object[]> callback, bool unload = true)
		{
			var list = new List<AssetBundleVO>();
			foreach(var assetBundleName in assetBundleNames)
			{
				// Uses the indexer, so an unknown name throws before any coroutine starts. This
				// differs from the dictionary overload below, which only logs.
				list.Add(AssetBundleVOs[assetBundleName]);
			}

			StartCoroutine(LoadAssetsAsyncCoroutine(list.ToArray(), callback, null, unload));
		}

		public void LoadAssetsAsync(string[] assetBundleNames, Action<Dictionary<string, UnityEngine.Object>> callback, bool unload = true)
		{
			var list = new List<AssetBundleVO>();
			foreach( var assetBundleName in assetBundleNames )
			{
				if(!AssetBundleVOs.ContainsKey(assetBundleName))
				{
					// Unknown names are logged and skipped, so the dictionary passed to the
					// callback can hold fewer entries than names requested.
					UnityEngine.Debug.logger.LogError("Error", "not found AssetBundleVO name:" + assetBundleName);
				}
				else
				{
					list.Add(AssetBundleVOs[assetBundleName]);
				}
			}
			
			StartCoroutine(LoadAssetsAsyncCoroutine(list.ToArray(), null, callback, unload));
		}

		//
		//LoadAssetProgress
		//
		public string LoadAssetProgress()
		{
			// Zero means no load is running, either because none has started or because the
			// coroutine has reset the counters after its callback.
			if (_loadAssetCount == 0) 
			{
				return string.Empty;
			}
			
			// Progress starts at 1 rather than 0. With 4 bundles it reads 25% before the first
			// finishes and 50% after it; after the last it reaches 5/4 = 125%, which is clamped
			// below.
			var temp = (int)((double)_loadAssetProgress*100.0/(double)_loadAssetCount);
			if( temp > 100 )
			{
				temp = 100;
			}
			return  temp.ToString() + "%";
		}

		IEnumerator LoadAssetsAsyncCoroutine(AssetBundleVO[] assetBundleVOs, Action<UnityEngine.Object[]> arrayCallback, Action<Dictionary<string, UnityEngine.Object>> dictCallback, bool unload = true)
		{
			UnityEngine.Debug.Log("LoadAssetAsyncCoroutine called");
			
			var assetList = new List<UnityEngine.Object>();
			var assetDictionary = new Dictionary<string, UnityEngine.Object>();

			// Starting at 1 makes the first reading non-zero while the first bundle is still
			// loading.
			_loadAssetProgress = 1;
			_loadAssetCount = assetBundleVOs.Length;

			foreach(var vo in assetBundleVOs){
				var operation = LoadAssetAsync(vo);
				// The operation's MoveNext returns false only once IsDone is true, so this waits
				// until the loader has produced the asset or given up.
				yield return StartCoroutine(operation);
				var asset = operation.GetAsset();
				if( asset == null )
				{
					UnityEngine.Debug.logger.LogError("Error", "[AssetBundleManager.LoadAssetAsyncCoroutine] asset == null, type: " + vo.type + " asset_name:" + vo.asset_name);
				}
				// A null asset is still added, so the array keeps one entry per requested bundle
				// in request order.
				assetList.Add(asset);
				// Keyed by bundle name. If the same bundle is requested twice, the later asset
				// replaces the earlier one.
				assetDictionary[vo.asset_bundle_name] = operation.GetAsset();
				// Drops this request's reference on the bundle and its dependencies. The bundle is
				// unloaded only when its count reaches zero.
				if(unload) UnloadAssetBundle(vo.asset_bundle_name);
				_loadAssetProgress++;
			}
			// Only one callback fires; the array form wins if both are given.
			if(arrayCallback != null){
				arrayCallback(assetList.ToArray());
			}else if(dictCallback != null){
				dictCallback(assetDictionary);
			}
			
			// Clearing both counters makes LoadAssetProgress return an empty string again.
			_loadAssetCount = 0;
			_loadAssetProgress = 0;
		}
		
		public static AssetBundleLoadAssetOperation LoadAssetAsync(AssetBundleVO assetBundleVO)
		{
			return LoadAssetAsync(assetBundleVO.asset_bundle_name, assetBundleVO.asset_name, assetBundleVO.CRC, assetBundleVO.GetAssetType());
		}
		
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, UInt32 crc, Type type)
		{
			// Declared and set to null first so the error lambda can refer to it. The lambda
			// captures the variable, so when it runs it reads the operation assigned from the
			// call's result.
			AssetBundleLoadAssetOperation operation = null;
			
			operation = AssetBundleLoader.LoadAssetAsync(assetBundleName, assetName, type, delegate(string error){
					operation.SetErrorStr(error);
				});

			return operation;
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			AssetBundleLoader.UnloadAssetBundle(assetBundleName);
		}
		
		void Awake()
		{
		}

		public static void ResetAssetBundleDownloader()
		{
			AssetBundleDownloader.Dispose();
		}

		void Update()
		{
			// The downloader is pumped before the loader in every frame.
			AssetBundleDownloader.Update();
			AssetBundleLoader.Update();
		}

		/// <summary>
		/// Fetches the manifest and fills the WWW cache with bundles. A download moves from
		/// m_Downloadings into either m_DownloadCompletes or m_DownloadingErrors during Update, and
		/// operations poll those tables.
		/// </summary>
		class AssetBundleDownloader
		{
			const float TIMEOUT_THRESHOLD = 30.0f;
			static Dictionary<string, AssetBundleDownloadContainer> m_Downloadings = new Dictionary<string, AssetBundleDownloadContainer>();
			static Dictionary<string, AssetBundleDownloadContainer> m_DownloadCompletes = new Dictionary<string, AssetBundleDownloadContainer>();
			/// <summary>
			/// Maps a failed name to its VO. The manifest's entry holds null, because its container
			/// is built from a name only.
			/// </summary>
			static Dictionary<string, AssetBundleVO> m_DownloadingErrors = new Dictionary<string, AssetBundleVO>();
			/// <summary>
			/// Operations stay here until their Update reports done or error.
			/// </summary>
			static List<AssetBundleDownloadOperation> m_InProgressOperations = new List<AssetBundleDownloadOperation>();
			static UnityEngine.AssetBundle ManifestAssetBundle { get; set; }

			static bool IsInDownloading(string assetBundleName)
			{
				return m_Downloadings.ContainsKey (assetBundleName);
			}

			static bool IsDownloadComplete(string assetBundleName)
			{
				return m_DownloadCompletes.ContainsKey (assetBundleName);
			}

			static bool IsErrorComplete(string assetBundleName)
			{
				return m_DownloadingErrors.ContainsKey (assetBundleName);
			}

			public static void Dispose()
			{
				// Disposes every active WWW before the tables are emptied, so no request keeps
				// running without a container.
				m_Downloadings.Values.ForEach ((c) => {
					c.downloadWWW.Dispose ();
				});

				m_Downloadings.Clear ();
				m_DownloadCompletes.Clear ();
				m_DownloadingErrors.Clear ();
				m_InProgressOperations.Clear ();
			}

			public static AssetBundleManifestDownloadOperation DownloadAssetBundleManifestAsync()
			{
				var manifestName = AssetBundleManager.AssetBundleManifestName;

				m_Downloadings.Clear ();
				m_DownloadCompletes.Clear ();
				m_DownloadingErrors.Clear ();
				
				if (IsInDownloading (manifestName)) 
				{
					return m_InProgressOperations.First (op => op.assetBundleName == manifestName) as AssetBundleManifestDownloadOperation;
				}

				var container = new AssetBundleDownloadContainer(manifestName);
				// Uses plain WWW rather than the cache, since the manifest has no hash or CRC to
				// validate against.
				container.downloadWWW = new UnityEngine.WWW(AssetBundleManager.BaseDownloadingURL + "/" + manifestName);
				
				m_Downloadings.Add (manifestName, container);
				
				var operation = new AssetBundleManifestDownloadOperation(
					manifestName, 
					() => {
						// Returns the bundle that Update stores once the manifest download
						// finishes. It stays null until then.
						return ManifestAssetBundle;
					}, 
					() => {
						return IsErrorComplete(manifestName) ;
					}, 
					(assetBundleManifest) => {
						AssetBundleManager.AssetBundleManifest = assetBundleManifest;
						// Unload(false) releases the bundle but keeps the manifest object just
						// read from it alive, so the bundle reference is cleared right after.
						ManifestAssetBundle.Unload(false);
						ManifestAssetBundle = null;

						if(AssetBundleManager.AssetBundleManifest == null) {
							UnityEngine.Debug.logger.LogError("Error", "no AssetBundle manifest.");
						} else if (App.Instance.IsDevelopmentBuild) {
							UnityEngine.Debug.logger.LogWarning("Warning", "AssetBundle names list in manifest file :");
							UnityEngine.Debug.logger.LogWarning("Warning", "////////////////////////////////////////////////////////////");
							var names = AssetBundleManager.AssetBundleManifest.GetAllAssetBundles();
							
							foreach(var name in names){
								UnityEngine.Debug.Log(name);
							}
							
							UnityEngine.Debug.logger.LogWarning("Warning", "////////////////////////////////////////////////////////////");
						}
					}
				);
				m_InProgressOperations.Add (operation);
				
				return operation;
			}

			public static AssetBundleDownloadOperation DownloadAssetBundleAsync(AssetBundleVO vo)
			{
				if (IsInDownloading (vo.asset_bundle_name)) 
				{
					// Returns the operation already tracking this name instead of starting a
					// second WWW, which would also make Add below throw on the duplicate key.
					return (AssetBundleDownloadOperation)m_InProgressOperations.First (op => op.assetBundleName == vo.asset_bundle_name);
				}
				
				var container = new AssetBundleDownloadContainer(vo);
				// Hash and CRC let Unity reuse a matching cached copy instead of downloading
				// again.
				container.downloadWWW = UnityEngine.WWW.LoadFromCacheOrDownload(AssetBundleManager.BaseDownloadingURL + "/" + vo.asset_bundle_name, vo.hash, vo.CRC );

				m_Downloadings.Add (vo.asset_bundle_name, container);
				
				AssetBundleDownloadOperation operation = new AssetBundleDownloadOperation(
					vo.asset_bundle_name, 
					() => {
						return IsDownloadComplete(vo.asset_bundle_name) ;
					}, 
					() => {
						return IsErrorComplete(vo.asset_bundle_name) ;
					}

				);
				m_InProgressOperations.Add (operation);
				
				return operation;
			}

			public static AssetBundleDownloadOperation[] DownloadAssetBundlesAsync(AssetBundleVO[] assetBundleVOs)
			{
				var operations = new List<AssetBundleDownloadOperation>();
				foreach(var vo in assetBundleVOs){
					var operation = DownloadAssetBundleAsync(vo);
					operations.Add(operation);
				}
				return operations.ToArray();
			}

			public static AssetBundleDownloadOperation[] ErrorRetry()
			{
				var operations = new List<AssetBundleDownloadOperation>();
				while (m_DownloadingErrors.Count > 0){
					// Takes one entry at a time and removes it before retrying, so a retry that
					// fails again is recorded afresh by a later Update.
					var key = m_DownloadingErrors.Keys.ToArray().First();
					var vo = m_DownloadingErrors.Values.ToArray().First();
					m_DownloadingErrors.Remove(key);
					// A null VO marks the manifest, whose container carries no VO.
					operations.Add(vo == null ? DownloadAssetBundleManifestAsync() : DownloadAssetBundleAsync(vo));
				}
				return operations.ToArray();
			}

			public static void Update()
			{
				var start = UnityEngine.Time.realtimeSinceStartup;
				
				var finishedList = new List<string> ();
				foreach (var keyValue in m_Downloadings) 
				{
					var assetBundleName = keyValue.Key;
					var container = keyValue.Value;
					var download = container.downloadWWW;

					// A request that has made no progress for more than 30 seconds since its
					// container was created counts as timed out. Once bytes arrive, this check no
					// longer applies.
					if ( download.progress == 0.0f ) {
						var time = start - container.startTime;
						if (time > TIMEOUT_THRESHOLD) {
							// Disposes all downloads and clears m_Downloadings while it is being
							// enumerated. The return right after is what stops the foreach from
							// continuing over the modified dictionary.
							AssetBundleManager.ResetAssetBundleDownloader ();

							var confirmWindow = ConfirmWindow.Build("エラー", "タイムアウトが発生したため、\nダウンロードを中止してタイトル画面に戻ります。", delegate {
								TapStartSceneController.Load ();
							}, "閉じる");
							WindowManager.OpenWithModal(confirmWindow, true);
							return;
						}
					}
					
					if ( !string.IsNullOrEmpty (download.error) ) {
						if(App.Instance.IsDevelopmentBuild){
							UnityEngine.Debug.logger.LogError("Error", "Download Error : " + download.error);
							UnityEngine.Debug.logger.LogWarning("Warning", "URL : " + download.url);
							UnityEngine.Debug.logger.LogWarning("Warning", "AssetBundleName : " + keyValue.Key);
						}
						// Add throws on a duplicate key. A name cannot be added twice while it is
						// downloading, because it leaves m_Downloadings in the second pass below.
						m_DownloadingErrors.Add (assetBundleName, container.assetBundleVO);
						finishedList.Add (assetBundleName);
					}
					else if (download.isDone) {
						if(App.Instance.IsDevelopmentBuild){
							UnityEngine.Debug.Log("Downloading AssetBundle '" + assetBundleName + "' is done at frame " + UnityEngine.Time.frameCount);
						}
						// The container is kept after download, but its WWW reference is cleared
						// below.
						m_DownloadCompletes[assetBundleName] = container;
						finishedList.Add (assetBundleName);
					}
				}

				// Removal happens in a second pass because a dictionary cannot be changed while
				// its foreach is running.
				foreach (var assetBundleName in finishedList) 
				{
					var container = m_Downloadings[assetBundleName];
					var download = container.downloadWWW;

					if ( download.error == null ) {
						if (container.isManifest) {
							// Kept for the manifest operation's getter, which unloads it once the
							// manifest has been read.
							ManifestAssetBundle = download.assetBundle;
						} else {
							// Ordinary bundles are only wanted in the cache, so they are released
							// at once. AssetBundleLoader later opens them with the same URL, hash
							// and CRC.
							download.assetBundle.Unload(false);
						}
					}
					download.Dispose();

					m_Downloadings.Remove(assetBundleName);
					container.downloadWWW = null;
				}

				int i = 0;
				// Index-based loop so entries can be removed in place: i advances only when
				// nothing was removed.
				while( i < m_InProgressOperations.Count )
				{
					if( !m_InProgressOperations[i].Update() )
					{
						m_InProgressOperations.RemoveAt( i );
					}
					else
						i++;
				}
			}

			class AssetBundleDownloadContainer
			{
				string m_AssetBundleName;
				AssetBundleVO m_AssetBundleVO;
				float m_StartTime;

				public AssetBundleDownloadContainer(AssetBundleVO assetBundleVO)
				{
					m_AssetBundleVO = assetBundleVO;
					m_StartTime = UnityEngine.Time.realtimeSinceStartup;
				}

				public AssetBundleDownloadContainer(string assetBundleName)
				{
					m_AssetBundleName = assetBundleName;
					m_StartTime = UnityEngine.Time.realtimeSinceStartup;
				}

				public AssetBundleVO assetBundleVO
				{
					get
					{
						return m_AssetBundleVO;
					}
				}
				
				public UnityEngine.WWW downloadWWW { get; set; }
				
				public float startTime
				{
					get
					{
						return m_StartTime;
					}
				}

				/// <summary>
				/// True only for a container built from a name, and only when that name equals the
				/// manifest name.
				/// </summary>
				public bool isManifest 
				{
					get{
						return m_AssetBundleVO == null && m_AssetBundleName == AssetBundleManager.AssetBundleManifestName;
					}
				}
			}
		}

		/// <summary>
		/// Opens bundles for asset loads. It keeps a reference count per loaded bundle, a
		/// dependency list for each bundle whose download it started, and an error table that is
		/// cleared after operations have seen it.
		/// </summary>
		class AssetBundleLoader
		{
			static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
			static Dictionary<string, UnityEngine.WWW> m_DownloadingWWWs = new Dictionary<string, UnityEngine.WWW>();
			static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
			static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
			static Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
			/// <summary>
			/// Stops repeated failures from opening more than one return-to-title window.
			/// </summary>
			static bool returnTitle = false;

			/// <summary>
			/// Returns null while the bundle or any recorded dependency is still missing, so the
			/// caller keeps waiting. When the bundle has a recorded error, it reports that error
			/// through OnError on every call and returns null.
			/// </summary>
			static LoadedAssetBundle GetLoadedAssetBundle (string assetBundleName, Action<string> OnError)
			{
				string error = string.Empty;
				if (m_DownloadingErrors.TryGetValue (assetBundleName, out error)) {
					if(OnError != null){
						OnError(error);
					}
					return null;
				}

				LoadedAssetBundle bundle = null;
				m_LoadedAssetBundles.TryGetValue (assetBundleName, out bundle);
				if (bundle == null)
				{
					return null;
				}
				
				// No dependencies are recorded, only the bundle itself is required.
				string[] dependencies = null;
				// Bundles whose download was not started by
				// LoadAssetBundleWithDependenciesIfPossible have no entry and are returned as soon
				// as they are present.
				if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies)) 
				{
					return bundle;
				}
				
				// Make sure all dependencies are loaded
				foreach (var dependency in dependencies)
				{
					if (m_DownloadingErrors.TryGetValue (assetBundleName, out error)) {
						return bundle;
					}
					
					// Wait all the dependent assetBundles being loaded.
					LoadedAssetBundle dependentBundle;
					m_LoadedAssetBundles.TryGetValue(dependency, out dependentBundle);
					if (dependentBundle == null)
					{
						return null;
					}
				}

				return bundle;
			}

			/// <summary>
			/// Follows the same branches as GetLoadedAssetBundle but returns a label for the branch
			/// taken: "case 1" for a recorded error, "case 2" for a bundle not yet loaded, "case 5"
			/// for a missing dependency, and "-1" when the bundle would be returned.
			/// </summary>
			static string CheckGetLoadedAssetBundleMethodReturnNull( string assetBundleName ) {
				string error = string.Empty;
				if (m_DownloadingErrors.TryGetValue (assetBundleName, out error)) {
					return "case 1";
				}
				
				LoadedAssetBundle bundle = null;
				m_LoadedAssetBundles.TryGetValue (assetBundleName, out bundle);
				if (bundle == null) 
				{
					return "case 2";
				}
				
				// No dependencies are recorded, only the bundle itself is required.
				string[] dependencies = null;
				if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies)) 
				{
					if(bundle == null) {
						// if a bundle is null at this point, it is an error.
						return "case 3";
					}

					return "-1";
				}
				
				// Make sure all dependencies are loaded
				foreach (var dependency in dependencies)
				{
					if (m_DownloadingErrors.TryGetValue (assetBundleName, out error)) {
						if(bundle == null) {
							// if a bundle is null at this point, it is an error.
							return "case 4";
						}

						return "-1";
					}
					
					// Wait all the dependent assetBundles being loaded.
					LoadedAssetBundle dependentBundle;
					m_LoadedAssetBundles.TryGetValue(dependency, out dependentBundle);
					if (dependentBundle == null)
					{
						return "case 5";
					}
				}

				if(bundle == null) {
					return "case 6";
				}

				return "-1";
			}

			public static AssetBundleLoadAssetOperation LoadAssetAsync (string assetBundleName, string assetName, Type type, Action<string> OnError)
			{
				// Remap the asset bundle name if it is a variant, so that the lookup uses the stored name.
				assetBundleName = RemapVariantName(assetBundleName);

				// Call this method if a dependent file has to be loaded. For example, in the case of prefab.
				LoadAssetBundleWithDependenciesIfPossible(assetBundleName);

				// The getter is polled by the operation and keeps returning null until the bundle
				// and its dependencies are loaded.
				var operation = new AssetBundleLoadAssetOperationFull(
					assetBundleName, 
					assetName, 
					type,
					() => {
						// OnError is forwarded, so the caller's error callback fires whenever the
						// getter runs while the bundle has a recorded error.
						LoadedAssetBundle bundle = GetLoadedAssetBundle (assetBundleName, OnError);
						if (bundle != null) {
							return bundle.m_AssetBundle;
						} else {
							return null;
						}
					},
					() => {
						return CheckGetLoadedAssetBundleMethodReturnNull(assetBundleName);
					}
				);
				
				// Ticked by Update and removed once its own Update returns false.
				m_InProgressOperations.Add (operation);
				return operation;
			}

			static void LoadAssetBundleWithDependenciesIfPossible (string assetBundleName)
			{
				// Remap the asset bundle name if it is a variant.
				assetBundleName = RemapVariantName(assetBundleName);

				// Check if the assetBundle has already been processed.
				bool usedInLocalFile = LoadAssetBundleInternal (assetBundleName);

				// Load dependencies. It must call only when assetBundleName is added in LoadAssetBundleInternal.
				if(!usedInLocalFile){
					// Dependencies are only recorded when this call started a new download. If the
					// bundle is already loaded or downloading, they are not fetched again.
					LoadDependencies (assetBundleName);
				}
			}

			static string RemapVariantName(string assetBundleName)
			{
				// Dereferences the manifest, so this throws until the manifest download has set
				// AssetBundleManifest.
				var bundlesWithVariant = AssetBundleManager.AssetBundleManifest.GetAllAssetBundlesWithVariant();

				// If the asset bundle doesn't have variant, simply return.
				if( System.Array.IndexOf(bundlesWithVariant, assetBundleName) < 0 )
					return assetBundleName;

				// Variant bundle names take the form base.variant; only the part before the first
				// dot is compared.
				var split = assetBundleName.Split('.');

				var bestFit = int.MaxValue;
				var bestFitIndex = -1;

				// For asset bundle variant name
				for (var i = 0; i < bundlesWithVariant.Length; i++)
				{
					var curSplit = bundlesWithVariant[i].Split('.');
					if (curSplit[0] != split[0])
						continue;

					// Picks the candidate whose variant has the lowest index in Variants. With
					// Variants {"hd","sd"} and bundles "ui.sd" and "ui.hd", a request for "ui.sd"
					// returns "ui.hd" (index 0). A candidate whose variant is not in Variants is
					// skipped.
					var found = System.Array.IndexOf(AssetBundleManager.Variants, curSplit[1]);

					if (found != -1 && found < bestFit)
					{
						bestFit = found;
						bestFitIndex = i;
					}
				}

				if (bestFitIndex != -1)
				{
					return bundlesWithVariant[bestFitIndex];
				}

				// No configured variant matched, so the name is left unchanged.
				return assetBundleName;
			}

			static bool LoadAssetBundleInternal (string assetBundleName)
			{
				// Already loaded or not.
				LoadedAssetBundle bundle = null;
				m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);

				// Load the file from the local file.
				if (bundle != null)
				{
					// An already loaded bundle gains a reference, and this must be matched by a
					// later UnloadAssetBundle.
					bundle.m_ReferencedCount++;
					return true;
				}

				// Downloading or not.
				if (m_DownloadingWWWs.ContainsKey(assetBundleName)) {
					// A download in progress is not counted again, and true tells the caller not
					// to load dependencies a second time.
					return true;
				}

				UnityEngine.WWW download = null;
				string url = AssetBundleManager.BaseDownloadingURL + "/" + assetBundleName;

				// Throws KeyNotFoundException when no VO is registered under this (possibly
				// remapped) name.
				var assetBundleVO = AssetBundleManager.AssetBundleVOs[assetBundleName];
				download = UnityEngine.WWW.LoadFromCacheOrDownload(url, assetBundleVO.hash, assetBundleVO.CRC);
				
				m_DownloadingWWWs.Add(assetBundleName, download);
				
				// False means a new download was started here.
				return false;
			}

			// Where we get all the dependencies and load them all.
			static void LoadDependencies (string assetBundleName)
			{
				if (AssetBundleManager.AssetBundleManifest == null) {
					UnityEngine.Debug.logger.LogError("Error", "Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
					return;
				}

				// Get dependecies from the AssetBundleManifest object..
				var dependencies = AssetBundleManager.AssetBundleManifest.GetAllDependencies(assetBundleName);

				if (dependencies.Length == 0)
					return;

				for (int i=0;i<dependencies.Length;i++) 
				{
					// Dependencies are remapped in place so that the recorded names match the keys
					// loaded bundles are stored under.
					dependencies[i] = RemapVariantName(dependencies[i]);
				}
				
				// Record and load all dependencies.
				m_Dependencies.Add(assetBundleName, dependencies);
				for (int i = 0; i < dependencies.Length; i++)
					LoadAssetBundleInternal(dependencies[i]);
			}

			public static void UnloadAssetBundle (string assetBundleName)
			{
				UnloadAssetBundleInternal(assetBundleName);
				// Releases the bundle itself first, then one reference on each recorded
				// dependency, and drops the dependency record.
				UnloadDependencies(assetBundleName);
			}

			static void UnloadDependencies(string assetBundleName)
			{
				// With dependencies
				string[] dependencies = null;
				if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies)) 
					return;
				
				foreach(var dependency in dependencies)
				{
					UnloadAssetBundleInternal(dependency);
				}
				
				m_Dependencies.Remove(assetBundleName);
			}

			static void UnloadAssetBundleInternal (string assetBundleName)
			{
				var assetName = assetBundleName;
				// Passing an empty handler suppresses error reporting. Because
				// GetLoadedAssetBundle returns null while dependencies are still loading, nothing
				// is decremented in that case.
				var bundle = GetLoadedAssetBundle (assetName, delegate(string error) {});
				if (bundle == null) {
					return;
				}

				if (--bundle.m_ReferencedCount == 0)
				{
					// Unload(false) frees the bundle but leaves assets already taken from it
					// alive.
					bundle.m_AssetBundle.Unload(false);
					m_LoadedAssetBundles.Remove(assetBundleName);
				}
			}

			public static void ErrorRetry()
			{
				// Called from Update after operations were ticked, so they have already seen the
				// error through GetLoadedAssetBundle before it is cleared here.
				m_DownloadingErrors.Clear();
				if (!returnTitle) 
				{
					returnTitle = true;
					
					var confirmWindow = ConfirmWindow.Build("エラー", "ダウンロードに失敗しました、\nタイトル画面に戻ります。", delegate {
						returnTitle = false;
						// Cleared again when the window closes, in case new failures were recorded
						// while it was open.
						m_DownloadingErrors.Clear();

						// upon window close will return the the title screen.
						App.proxy.fayeProxy.ReturnToTitle();
					}, "閉じる");
					WindowManager.OpenWithModal(confirmWindow, true);
				}
			}

			public static void Update ()
			{

				var finishedList = new List<string> ();
				foreach (var keyValue in m_DownloadingWWWs)
				{
					var download = keyValue.Value;

					if( download.error != null )
					{
						UnityEngine.Debug.logger.LogWarning("Warning", "Download Error : " + download.error);
						// Add throws on a duplicate key. That cannot happen while the name is
						// downloading, because the finished entry leaves m_DownloadingWWWs below.
						m_DownloadingErrors.Add(keyValue.Key, download.error);
						finishedList.Add (keyValue.Key);
						
					}else if (download.isDone)
					{
						// The new LoadedAssetBundle starts with whatever reference count its
						// constructor sets; LoadAssetBundleInternal adds one for each later
						// request.
						m_LoadedAssetBundles.Add (keyValue.Key, new LoadedAssetBundle(download.assetBundle));
						finishedList.Add (keyValue.Key);
					}
				}

				foreach( var key in finishedList )
				{
					var download = m_DownloadingWWWs[key];
					m_DownloadingWWWs.Remove (key);
					// Removed and disposed outside the foreach, since the dictionary cannot change
					// during enumeration.
					download.Dispose();
				}
				
				// Update all in progress operations
				int i = 0;
				while( i < m_InProgressOperations.Count )
				{
					if( !m_InProgressOperations[i].Update() )
					{
						m_InProgressOperations.RemoveAt( i );
					}
					else
						i++;
				}
				
				// Errors found this frame are shown once the operations have had a chance to
				// report them.
				if(m_DownloadingErrors.Count > 0){
					ErrorRetry ();
				}
			}
		}
	}

	/// <summary>
	/// AssetBundleHandler
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current {
			get{
				return null;
			}
		}
		
		public bool MoveNext()
		{
			// True while the operation is unfinished, which keeps a waiting coroutine suspended.
			return !IsDone ();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// Return value tells the owning engine whether to keep ticking this operation; false
		/// removes it from the in-progress list.
		/// </summary>
		public abstract bool Update();
		
		public abstract bool IsDone();
	}

	/// <summary>
	/// AssetBundle download
	/// </summary>
	public class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		/// <summary>
		/// The done and error checks are supplied by the creator and read the downloader's tables,
		/// so this class holds no state of its own.
		/// </summary>
		protected string m_AssetBundleName;
		protected Func<bool> m_IsDoneFunc;
		protected Func<bool> m_IsErrorFunc;

		public AssetBundleDownloadOperation (string assetBundleName, Func<bool> IsDoneFunc, Func<bool> IsErrorFunc)
		{
			m_AssetBundleName = assetBundleName;
			m_IsDoneFunc = IsDoneFunc;
			m_IsErrorFunc = IsErrorFunc;
		}

		public string assetBundleName
		{
			get { return m_AssetBundleName; }
		}

		public override bool Update()
		{
			// Either outcome ends tracking. A failed download stops being ticked, but IsDone stays
			// false, so a coroutine waiting on it keeps waiting.
			if (IsDone () || IsError ()) {
				return false;
			}

			return true;
		}

		public override bool IsDone()
		{
			return m_IsDoneFunc();
		}

		public virtual bool IsError()
		{
			return m_IsErrorFunc ();
		}
	}
}
