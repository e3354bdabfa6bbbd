// Stand-in for Unity's engine: Application, Time, Screen, Input, SystemInfo, PlayerPrefs, Caching, Debug/ILogger,
// JsonUtility, Profiler and CrashReporting.
//
// Environment variables:
//   UNITY_DATA_DIR   folder for the player's data (default ./unity-data): PlayerPrefs.json, persistent/ (persistentDataPath),
//                    cache/ (temporaryCachePath). Read again on Engine.Reset(), so tests can isolate themselves.
//   UNITY_VERSION_NAME  Application.version (default "1.0.0").
//   UNITY_PLATFORM   Application.platform, a RuntimePlatform name (default Android).
//   UNITY_DEBUG_BUILD=1  Debug.isDebugBuild true (default false).
//   UNITY_LOG        see Engine.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application {
		static string Env (string name, string dflt) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? dflt : v; }

		internal static string DataDir { get { return Path.GetFullPath(Env("UNITY_DATA_DIR", "unity-data")); } }
		static string Dir (string sub) { string d = Path.Combine(DataDir, sub); Directory.CreateDirectory(d); return d; }

		public static string persistentDataPath { get { return Dir("persistent"); } }
		public static string temporaryCachePath { get { return Dir("cache"); } }
		public static string version { get { return Env("UNITY_VERSION_NAME", "1.0.0"); } }
		/// <summary>
		/// A fixed version string in this stub, while Unity reports the version of the engine that
		/// is running.
		/// </summary>
		public static string unityVersion { get { return "5.6.7f1"; } }
		public static RuntimePlatform platform {
			get { RuntimePlatform p; return Enum.TryParse(Env("UNITY_PLATFORM", "Android"), out p) ? p : RuntimePlatform.Android; }
		}
		/// <summary>
		/// Fixed at local network unless the host sets it; Unity's property is read-only and
		/// reports the device's actual connection state.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		// No browser here: the request is logged and kept for the host (Application.openedUrls).
		public static readonly List<string> openedUrls = new List<string>();
		public static void OpenURL (string url) { openedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only raises a flag for the host here; Unity closes the running player.
		/// </summary>
		public static void Quit () { Engine.QuitRequested = true; }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset () {
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Screen {
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// There is no keyboard, and the host drives UI through its components' events; the pointer is held, moved and let go
	// only by the host's drag (Engine.SetPointer), and GetMouseButtonUp tells the frame after it is let go.
	public static class Input {
		internal static Vector3 pointer;
		internal static bool held;
		internal static int releaseFrame = -1;
		public static Vector3 mousePosition { get { return pointer; } }
		/// <summary>
		/// No touches ever exist in this stub, unlike Unity, which reports the screen's current
		/// touches.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		/// <summary>
		/// Always false here, as is GetMouseButtonDown; Unity reports the key or button pressed
		/// during the current frame.
		/// </summary>
		public static bool GetKeyDown (KeyCode key) { return false; }
		public static bool GetMouseButton (int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown (int button) { return false; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && Time.frameCount == releaseFrame; }
	}

	public static class SystemInfo {
		/// <summary>
		/// Fixed device text here; Unity reports the model of the actual device.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string operatingSystem { get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS 10.3" : "Android OS 7.0 / API-24"; } }
		/// <summary>
		/// A fixed 2048 here, whereas Unity reports the device's memory in megabytes.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
	}

	// Kept in UNITY_DATA_DIR/PlayerPrefs.json, written on every change.
	public static class PlayerPrefs {
		static JsonObject data;

		static string FilePath { get { return Path.Combine(Application.DataDir, "PlayerPrefs.json"); } }
		static JsonObject Data {
			get {
				if (data == null) {
					try { data = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : null; }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
					if (data == null) data = new JsonObject();
				}
				return data;
			}
		}
		internal static void Reset () { data = null; }

		static void Set (string key, JsonNode value) { Data[key] = value; Save(); }
		public static void SetString (string key, string value) { Set(key, JsonValue.Create(value ?? "")); }
		public static void SetInt (string key, int value) { Set(key, JsonValue.Create(value)); }
		public static string GetString (string key) { return GetString(key, ""); }
		public static string GetString (string key, string defaultValue) {
			JsonNode n;
			return Data.TryGetPropertyValue(key, out n) && n is JsonValue v && v.TryGetValue(out string s) ? s : defaultValue;
		}
		public static int GetInt (string key) { return GetInt(key, 0); }
		public static int GetInt (string key, int defaultValue) {
			JsonNode n;
			return Data.TryGetPropertyValue(key, out n) && n is JsonValue v && v.TryGetValue(out int i) ? i : defaultValue;
		}
		public static bool HasKey (string key) { return Data.ContainsKey(key); }
		public static void DeleteKey (string key) { if (Data.Remove(key)) Save(); }
		public static void DeleteAll () { Data.Clear(); Save(); }
		public static void Save () {
			Directory.CreateDirectory(Application.DataDir);
			File.WriteAllText(FilePath, Data.ToJsonString());
		}
	}

	public static class Caching {
		public static bool enabled { get; set; } = true;
		/// <summary>
		/// Always ready in this stub; Unity reports whether the cache system has finished
		/// initializing.
		/// </summary>
		public static bool ready { get { return true; } }
		public static bool CleanCache () { WWW.ClearCache(); return true; }
	}

	public interface ILogger {
		LogType filterLogType { get; set; }
		void Log (LogType logType, object message);
		void Log (object message);
		void Log (string tag, object message);
		void LogWarning (string tag, object message);
		void LogError (string tag, object message);
		void LogException (Exception exception);
		void Log (string tag, object message, Object context);
		void LogWarning (string tag, object message, Object context);
		void LogError (string tag, object message, Object context);
	}

	public class Logger : ILogger {
		public LogType filterLogType { get; set; } = LogType.Log;

		// LogType order is Error, Assert, Warning, Log, Exception; Exception always passes.
		static string Text (object m) { return m == null ? "Null" : m.ToString(); }
		public void Log (LogType logType, object message) {
			if (logType == LogType.Exception || logType <= filterLogType) Engine.Log(logType, Text(message), logType <= LogType.Assert ? Environment.StackTrace : null);
		}
		public void Log (object message) { Log(LogType.Log, message); }
		public void Log (string tag, object message) { Log(LogType.Log, tag + ": " + Text(message)); }
		public void LogWarning (string tag, object message) { Log(LogType.Warning, tag + ": " + Text(message)); }
		public void LogError (string tag, object message) { Log(LogType.Error, tag + ": " + Text(message)); }
		public void LogException (Exception exception) { Engine.LogException(exception); }
		public void Log (string tag, object message, Object context) { Log(tag, message); }
		public void LogWarning (string tag, object message, Object context) { LogWarning(tag, message); }
		public void LogError (string tag, object message, Object context) { LogError(tag, message); }
	}

	public static class Debug {
		static readonly Logger defaultLogger = new Logger();

		public static ILogger logger { get { return defaultLogger; } }
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; } }

		public static void Log (object message) { logger.Log(LogType.Log, message); }
		public static void LogWarning (object message) { logger.Log(LogType.Warning, message); }
		public static void LogError (object message) { logger.Log(LogType.Error, message); }
	}

	public static class JsonUtility {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// System.Text.Json with IncludeFields fills public fields and public properties, but not
		/// private fields marked SerializeField, which Unity's JsonUtility does fill.
		/// </summary>
		public static T FromJson<T> (string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}

namespace UnityEngine.Profiling {
	using System;
	// Stand-in for Unity's engine: the profiler (no profiling here).
	public static class Profiler {
		/// <summary>
		/// Records nothing, like the other sample calls here, whereas Unity marks named profiler
		/// samples in development builds.
		/// </summary>
		public static void BeginSample (string name) { }
		public static void BeginSample (string name, UnityEngine.Object targetObject) { }
		public static void EndSample () { }
		/// <summary>
		/// Measures the managed heap through the garbage collector here, while Unity reports its
		/// own heap usage.
		/// </summary>
		public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }
	}
}

namespace UnityEngine.CrashLog {
	// Stand-in for Unity's engine: Unity Cloud crash reporting (nothing is sent anywhere).
	public static class CrashReporting {
		/// <summary>
		/// Does nothing in this stub; Unity starts sending crash reports to its cloud service.
		/// </summary>
		public static void Init (string cloudProjectId, string releaseVersion = "", string buildTime = "") { }
	}
}
