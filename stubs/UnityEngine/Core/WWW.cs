// Stand-in for Unity's engine: WWW (HTTP with System.Net.Http).
//
// Requests run on other threads; what the game sees (isDone, text, error, ...) changes only on the frame loop
// (Engine.Frame), as in Unity.
//
// UNITY_HOST_MAP maps the fixed server names the code uses to this machine, e.g.
//   UNITY_HOST_MAP="www.game.example=127.0.0.1:8080,staging-site.game.example=127.0.0.1:8081,*=127.0.0.1:8080"
// An entry matches the URL's host (or host:port); "*" matches any host. A mapped URL keeps its path and query and
// is sent over http to the given address. Hosts that no entry maps are contacted only when they are loopback
// (127.0.0.1, localhost, ::1); any other request fails with the error "Cannot resolve destination host".
// Redirects are followed, each location mapped the same way. file:// URLs are read from disk. LoadFromCacheOrDownload keeps bundles under UNITY_DATA_DIR/bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>
	/// Starts each request on a task in the constructor, or reads a cached bundle file at once. The
	/// frame loop's Poll copies the finished result over and, on success, writes the cache file if
	/// it is missing. The public properties read only that copied result, so they show nothing
	/// until Poll has seen the task complete.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable, IPending {
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false, UseProxy = false });

		class Result {
			public byte[] body;
			public string error;
			public int status;
			public Dictionary<string, string> headers = new Dictionary<string, string>();
		}

		readonly string requestUrl;
		readonly Task<Result> task;
		readonly string cacheFile;
		bool done;
		Result result;
		Texture2D tex;
		AssetBundle bundle;

		public WWW (string url) : this(url, (byte[])null, null) { }
		public WWW (string url, byte[] postData) : this(url, postData, null) { }
		public WWW (string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

		WWW (string url, byte[] postData, Dictionary<string, string> headers, string cacheFile) {
			requestUrl = url;
			this.cacheFile = cacheFile;
			if (cacheFile != null && File.Exists(cacheFile)) {
				task = Task.FromResult(new Result { body = File.ReadAllBytes(cacheFile) });
			} else {
				task = Task.Run(() => Send(url, postData, headers));
			}
			Engine.AddOperation(this);
		}

		public static WWW LoadFromCacheOrDownload (string url, Hash128 hash, uint crc) {
			// The crc argument is ignored, so the download is never checked against it. Unity
			// checks the CRC when it is not zero.
			return new WWW(url, null, null, Caching.enabled ? CacheFile(url, hash) : null);
		}

		static string CacheDir { get { return Path.Combine(Application.DataDir, "bundles"); } }
		static string CacheFile (string url, Hash128 hash) {
			string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
			return Path.Combine(CacheDir, key + "_" + hash);
		}
		internal static bool IsCached (string url, Hash128 hash) { return File.Exists(CacheFile(url, hash)); }
		internal static void ClearCache () { if (Directory.Exists(CacheDir)) Directory.Delete(CacheDir, true); }

		internal static string MapUrl (string url, out string error) {
			error = null;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { error = "<url> malformed"; return null; }
			if (uri.IsFile) return url;
			string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "";
			string target = null, star = null;
			foreach (string entry in map.Split(',')) {
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				string k = entry.Substring(0, eq).Trim(), v = entry.Substring(eq + 1).Trim();
				if (k == "*") star = v;
				else if (string.Equals(k, uri.Host, StringComparison.OrdinalIgnoreCase) || string.Equals(k, uri.Authority, StringComparison.OrdinalIgnoreCase)) target = v;
			}
			target = target ?? star;
			if (target != null) return "http://" + target + uri.PathAndQuery;
			if (uri.IsLoopback) return url;
			error = "Cannot resolve destination host";
			return null;
		}

		// Redirects are followed by hand, so that each new location goes through the host map too.
		static Result Send (string url, byte[] postData, Dictionary<string, string> headers) {
			Result r = null;
			try {
				for (int hops = 0; hops < 10; hops++) {
					string location;
					r = SendOnce(url, postData, headers, out location);
					if (location == null) break;
					url = new Uri(new Uri(url), location).ToString();
					if (r.status != 307 && r.status != 308) postData = null;
				}
			} finally {
				Engine.ioSignal.Set();
			}
			return r;
		}

		static Result SendOnce (string url, byte[] postData, Dictionary<string, string> headers, out string location) {
			Result r = new Result();
			location = null;
			try {
				string error;
				string mapped = MapUrl(url, out error);
				if (mapped == null) { r.error = error; return r; }
				Uri uri = new Uri(mapped);
				if (uri.IsFile) {
					if (File.Exists(uri.LocalPath)) r.body = File.ReadAllBytes(uri.LocalPath);
					else r.error = "Couldn't open file " + uri.LocalPath;
					return r;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null) foreach (KeyValuePair<string, string> h in headers) {
					if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) {
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					} else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage res = client.Send(req)) {
					r.body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					string status = ((int)res.StatusCode) + " " + res.ReasonPhrase;
					r.headers["STATUS"] = "HTTP/" + res.Version.ToString(2) + " " + status;
					foreach (var h in res.Headers.Concat(res.Content.Headers)) r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					r.status = (int)res.StatusCode;
					if (r.status >= 400) r.error = status;
					if (r.status >= 300 && r.status < 400 && res.Headers.Location != null) location = res.Headers.Location.ToString();
				}
			} catch (HttpRequestException e) {
				r.error = "Cannot connect to destination host (" + e.Message + ")";
			} catch (Exception e) {
				r.error = e.Message;
			}
			return r;
		}

		bool IPending.InFlight { get { return !done; } }
		bool IPending.Poll () {
			if (done) return true;
			if (!task.IsCompleted) return false;
			result = task.Result;
			if (cacheFile != null && result.error == null && !File.Exists(cacheFile)) {
				Directory.CreateDirectory(CacheDir);
				File.WriteAllBytes(cacheFile, result.body ?? new byte[0]);
			}
			done = true;
			return true;
		}

		public override bool keepWaiting { get { return !done; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here, while Unity reports partial download progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string url { get { return requestUrl; } }
		public string error { get { return done ? result.error : null; } }
		public byte[] bytes { get { return done && result.body != null ? result.body : new byte[0]; } }
		public string text { get { return done && result.body != null ? Encoding.UTF8.GetString(result.body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? new Dictionary<string, string>(result.headers) : new Dictionary<string, string>(); } }
		public Texture2D texture {
			get {
				if (tex == null) { tex = new Texture2D(8, 8); tex.Size(bytes); }
				return tex;
			}
		}
		public AssetBundle assetBundle {
			get {
				if (!done || result.error != null) return null;
				if (bundle == null) {
					string path = new Uri(requestUrl, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(requestUrl).AbsolutePath : requestUrl;
					bundle = new AssetBundle { url = requestUrl, name = Path.GetFileName(path), data = bytes };
				}
				return bundle;
			}
		}

		/// <summary>
		/// Does nothing here, so the request keeps running. Unity's Dispose aborts the request and
		/// frees its data.
		/// </summary>
		public void Dispose () { }

		public static string EscapeURL (string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL (string s, Encoding e) {
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s)) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
