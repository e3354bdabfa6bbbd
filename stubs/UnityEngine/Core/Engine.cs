// Stand-in for Unity's engine: the player loop. Unity's native side (scene loading, message dispatch,
// coroutine scheduling, deferred destruction, logging) is played here; there is no rendering.
//
// HOST API (UnityEngine.Engine, used by stubs/UnityPlayer and tests; everything runs on the caller's thread):
//   Engine.RegisterScene(string sceneName, Type controllerType)   the scene table: SceneManager.LoadSceneAsync(name)
//        makes root "Canvas" holding child `name` with a controllerType component (plus its [RequireComponent]s),
//        and a root "EventSystem" when none is left.
//   Engine.LoadScene(string sceneName)       loads the first scene at once (as the player does at launch).
//   Engine.Frame()                           runs one frame: Time advances by Engine.FrameStep (default 1/30 s).
//   Engine.RunUntilIdle(float maxSeconds, Func<bool> stop = null)   runs frames until Idle held for Engine.SettleFrames
//        frames in a row (default 30, so `yield return null` loops get to finish) or stop() holds after a frame (true),
//        or maxSeconds of game or real time passed (false). While HTTP is in flight it waits for it, at most one
//        FrameStep of real time per frame.
//   Engine.Idle                              nothing pending: no unfinished WWW/AsyncOperation, no coroutine waiting
//        on time or on those, no pending Start/timed Destroy, no busy check (AddBusyCheck) saying busy.
//        A coroutine past its 10th WaitForSeconds is taken as a repeating timer and does not count as pending; while
//        Time.timeScale is 0 (the game stopped its time), no wait on game time does.
//   Engine.AddSceneObject(string name, params Type[] components)   a root object of the loaded scene that the code
//        finds by name (e.g. "App"): it is open (see Open.cs) like the objects made for scenes; returns it.
//   Engine.AddBusyCheck(Func<bool>)          lets a plug-in stand-in (tweens) hold Idle off while it runs.
//   Engine.SetPointer(Vector2 position, bool held)   the pointer (Input.mousePosition) at a screen point, held or let go.
//   Engine.SetArrayLength(Type, string field, int length)   what scene and prefab files hold for a serialized array or list
//        field of Type that the code indexes (e.g. one disc per party): open objects get that many blanks there.
//   Engine.SetChildCount(string name, Type component, int count)   what scene files hold under an object of that name
//        whose children the code gathers by component (e.g. a carousel's pages): that many blank children.
//   Engine.SetChildNames(string sceneName, string objectName, params string[] names)   the children a scene file
//        gives an object that the code takes by position (GetChild, e.g. tabs): open, named in that order; for the
//        scene's own object (objectName = sceneName) or the object of a serialized field (objectName = the field's
//        name), made with it (objects the code finds with GameObject.Find, or counts with childCount).
//   Engine.SetChildNames(string sceneName, string objectName, Type component, params string[] names)   the same, each
//        child carrying a component (e.g. the toggles of a toggle group, gathered with GetComponentsInChildren).
//   Engine.SetFieldValue(string fieldName, Type type, string field = null, object value = null)   what a scene or
//        prefab file holds on the object a serialized field of that name (or "OwnerType.field") refers to: a Type
//        component (with that value, e.g. a page count), put on the blank made for the field (and so on its clones).
//   Engine.SetArrayAssets(Type, string field, params string[] names)   the assets a serialized array field of Type
//        names (e.g. the sound prefabs of a sound container): blank assets of those names (their clips named so too).
//   Engine.SetAnimatorStates(string prefab, string startBool, params string[] states)   what the animator controller
//        of a prefab (named after its field; an array's elements too) holds: an Animator on it or its clones plays
//        states[0] until the bool startBool is set, then each next state for one state length; the last one holds.
//   Engine.SetAnimatorEvent(string prefab, string state, string function, string argument)   an animation event of
//        that state's clip: when the state has played one state length, function(argument) of the object's scripts.
//   Engine.SetStartsInactive(Type owner, string field)   a serialized field's object that the scene file holds inactive.
//   Engine.SetFieldPath(Type owner, string field, string path)   a serialized field that the scene file wires to an
//        object elsewhere in the scene: the one at that path of fields from the component ("a.b.1.c", 1 an element),
//        or the component of the field's type on that object.
//   Engine.SetComponentType(Type requested, string sceneName, Type given)   the subclass that the objects of a scene
//        carry where the code asks for a base (e.g. a list's row class): a blank component asked for there is a given.
//   Engine.Reset()                           destroys every object, coroutine and request; Time back to 0 (for tests);
//        registered scenes and busy checks stay.
//   Engine.Roots                             the live root GameObjects (scene and DontDestroyOnLoad ones), in order;
//        walk them with transform.childCount/GetChild(i), activeSelf/activeInHierarchy, GetComponents<Component>().
//   Engine.LogMessage                        event (LogType type, string message, string stackTrace) for every Debug log
//        and every exception caught in a message, coroutine or callback (caught like Unity does).
//   Engine.Errors                            messages of the errors and exceptions logged since Reset.
//   Engine.Pause(bool) / Engine.Quit()       send OnApplicationPause / OnApplicationQuit; QuitRequested tells
//        whether the game called Application.Quit().
// Errors and exceptions are printed to stderr; UNITY_LOG=all prints every log line (UNITY_LOG=warning: warnings too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Engine {
		public static float FrameStep = 1f / 30f;
		public static int SettleFrames = 30;
		public static event Action<LogType, string, string> LogMessage;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested { get; internal set; }

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<IPending> operations = new List<IPending>();
		static readonly List<Func<bool>> busyChecks = new List<Func<bool>>();
		static readonly Dictionary<string, Type> scenes = new Dictionary<string, Type>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static readonly AutoResetEvent ioSignal = new AutoResetEvent(false);
		internal static string activeScene = "";
		static int building;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		// ---- host API ----

		public static void RegisterScene (string sceneName, Type controllerType) {
			if (!scenes.ContainsKey(sceneName)) sceneOrder.Add(sceneName);
			scenes[sceneName] = controllerType;
		}

		public static void LoadScene (string sceneName) { MakeScene(sceneName, false); }

		public static GameObject[] Roots { get { return roots.FindAll(g => !g.destroyed).ToArray(); } }

		public static void AddBusyCheck (Func<bool> busy) { busyChecks.Add(busy); }

		public static void SetArrayLength (Type type, string field, int length) { Open.arrayLengths[(type, field)] = length; }
		public static void SetAbsentComponent (Type component) { Open.absent.Add(component); }
		public static void SetStartsInactive (Type component) { Open.startsInactive.Add(component); }
		public static void SetStartsInactive (Type owner, string field) { Open.inactiveFields.Add(owner.Name + "." + field); }
		public static void SetFieldPath (Type owner, string field, string path) { Open.fieldPaths[(owner, field)] = path; }
		public static void SetPrefabComponents (Type type, string field, params Type[] components) { Open.prefabComponents[(type, field)] = components; }

		public static void SetPointer (Vector2 position, bool held) {
			if (Input.held && !held) Input.releaseFrame = Time.frameCount + 1;
			Input.pointer = position;
			Input.held = held;
		}
		public static void SetChildCount (string objectName, Type component, int count) { Open.childCounts[(objectName, component)] = count; }

		public static void SetChildNames (string sceneName, string objectName, params string[] names) { Open.childNames[(sceneName, objectName)] = names; }
		public static void SetChildNames (string sceneName, string objectName, Type component, params string[] names) {
			SetChildNames(sceneName, objectName, names);
			Open.childComponents[(sceneName, objectName)] = component;
		}

		public static void SetFieldValue (string fieldName, Type type, string field = null, object value = null) { Open.fieldValues[(fieldName, type, field)] = value; }

		public static void SetArrayAssets (Type type, string field, params string[] names) { Open.arrayAssets[(type, field)] = names; }

		public static void SetAnimatorStates (string prefab, string startBool, params string[] states) { Animator.controllers[prefab] = (startBool, states); }

		public static void SetAnimatorEvent (string prefab, string state, string function, string argument) { Animator.events[(prefab, state)] = (function, argument); }

		public static void SetComponentType (Type requested, string sceneName, Type given) { Open.givenTypes[(requested, sceneName)] = given; }

		public static GameObject AddSceneObject (string name, params Type[] components) {
			GameObject go;
			BeginBuild();
			try {
				go = Open.NewOpenObject(name, null);
				go.madeActive = true;
				foreach (Type t in components) AddComponent(go, t, true);
			} finally { EndBuild(); }
			return go;
		}

		public static bool Idle {
			get {
				if (operations.Count > 0 || destroyQueue.Count > 0) return false;
				foreach (MonoBehaviour mb in pendingStart) if (mb.isActiveAndEnabled && !mb.started) return false;
				foreach (Coroutine c in coroutines) if ((c.wait is WaitForSeconds && c.timeWaits <= 10 && Time.timeScale > 0) || c.wait is AsyncOperation || c.wait is WWW) return false;
				foreach (Func<bool> b in busyChecks) if (Safe(b)) return false;
				return true;
			}
		}

		static bool Safe (Func<bool> f) { try { return f(); } catch (Exception e) { LogException(e); return false; } }

		public static void Frame () {
			Time.frameCount++;
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += FrameStep;

			foreach (IPending op in operations.ToArray()) {
				bool done = false;
				try { done = op.Poll(); } catch (Exception e) { LogException(e); done = true; }
				if (done) operations.Remove(op);
			}
			RunStarts();
			Broadcast("FixedUpdate");
			Broadcast("Update");
			StepCoroutines(false);
			Broadcast("LateUpdate");
			ProcessDestroys();
			StepCoroutines(true);
			ProcessDestroys();
		}

		public static bool RunUntilIdle (float maxSeconds, Func<bool> stop = null) {
			float start = Time.time;
			Stopwatch sw = Stopwatch.StartNew();
			int idleFrames = 0;
			while (true) {
				Frame();
				idleFrames = Idle ? idleFrames + 1 : 0;
				if (idleFrames >= SettleFrames || (stop != null && stop())) return true;
				if (Time.time - start >= maxSeconds || sw.Elapsed.TotalSeconds >= maxSeconds) return false;
				bool io = false;
				foreach (IPending op in operations) io |= op.InFlight;
				if (io) ioSignal.WaitOne(TimeSpan.FromSeconds(FrameStep));
			}
		}

		public static void Reset () {
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			pendingStart.Clear(); pendingAwake.Clear(); destroyQueue.Clear(); coroutines.Clear();
			operations.Clear(); Errors.Clear();
			Application.openedUrls.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			building = 0;
			activeScene = "";
			QuitRequested = false;
			Time.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
		}

		public static void Pause (bool paused) { BroadcastAll("OnApplicationPause", paused); }
		public static void Quit () { BroadcastAll("OnApplicationQuit", null); }

		// ---- logging ----

		internal static void Log (LogType type, string message, string stackTrace) {
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(message);
			string level = Environment.GetEnvironmentVariable("UNITY_LOG") ?? "";
			bool print = type == LogType.Error || type == LogType.Exception || type == LogType.Assert || level == "all"
				|| (level == "warning" && type == LogType.Warning);
			if (print) Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception && stackTrace != null ? "\n" + stackTrace : ""));
			Action<LogType, string, string> h = LogMessage;
			if (h != null) try { h(type, message, stackTrace ?? ""); } catch (Exception e) { Console.Error.WriteLine("log handler failed: " + e); }
		}

		internal static void LogException (Exception e) {
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Log(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
		}

		// ---- scenes ----

		internal static bool IsSceneName (string name) { return scenes.ContainsKey(name); }
		internal static bool IsSceneType (Type t) {
			if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)) return false;
			foreach (Type c in scenes.Values) if (t.IsAssignableFrom(c)) return true;
			return false;
		}
		internal static int SceneIndex (string name) { return sceneOrder.IndexOf(name); }
		internal static int SceneCount { get { return sceneOrder.Count; } }

		internal static AsyncOperation LoadSceneAsync (string sceneName, bool additive) {
			if (!scenes.ContainsKey(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			AsyncOperation op = new AsyncOperation(() => MakeScene(sceneName, additive));
			operations.Add(op);
			return op;
		}

		static void MakeScene (string sceneName, bool additive) {
			Type controller;
			if (!scenes.TryGetValue(sceneName, out controller)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive) foreach (GameObject go in roots.ToArray()) if (!go.dontDestroyOnLoad) DestroyNow(go);
			activeScene = sceneName;
			BeginBuild();
			try {
				GameObject canvas = Open.NewOpenObject("Canvas", null);
				canvas.AddComponent<Canvas>();
				RectTransform crt = (RectTransform)canvas.transform;
				crt.sizeDelta = new Vector2(Screen.width, Screen.height);
				GameObject main = Open.NewOpenObject(sceneName, canvas);
				main.madeActive = true;
				RectTransform rt = (RectTransform)main.transform;
				rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
				if (Object.FindObjectOfType<EventSystems.EventSystem>() == null) AddComponent(Open.NewOpenObject("EventSystem", null), typeof(EventSystems.EventSystem), true);
				Open.AddNamedChildren(main, int.MaxValue);
				AddComponent(main, controller, true);
			} finally { EndBuild(); }
			BroadcastAll("OnLevelWasLoaded", SceneIndex(sceneName));
		}

		// ---- object registry ----

		internal static void AddRoot (GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot (GameObject go) { roots.Remove(go); }
		internal static void SetRootIndex (GameObject go, int index) {
			roots.Remove(go);
			roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
		}

		static IEnumerable<GameObject> Walk (GameObject go, bool activeOnly) {
			if (go.destroyed || (activeOnly && !go.activeFlag)) yield break;
			yield return go;
			foreach (Transform c in go.tf.children.ToArray()) foreach (GameObject g in Walk(c.go, activeOnly)) yield return g;
		}

		static IEnumerable<GameObject> AllObjects (bool activeOnly) {
			foreach (GameObject r in roots.ToArray()) foreach (GameObject g in Walk(r, activeOnly)) yield return g;
		}

		internal static IEnumerable<Object> FindObjects (Type type) {
			foreach (GameObject g in AllObjects(true)) {
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		// "/Root/child" from a root; "a/b" below any active object named a; "name" any active object.
		internal static GameObject FindGameObject (string name) {
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name[0] == '/';
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			IEnumerable<GameObject> candidates = fromRoot ? (IEnumerable<GameObject>)roots.ToArray() : AllObjects(true);
			foreach (GameObject g in candidates) {
				if (g.destroyed || !g.activeInHierarchy || g.name != first) continue;
				if (slash < 0) return g;
				Transform t = g.transform.Find(path.Substring(slash + 1));
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			if (!fromRoot && slash < 0 && messageObject != null && !messageObject.destroyed) {
				Transform blank = Open.BlankChild(messageObject, name);
				if (blank != null) return blank.go;
			}
			return null;
		}

		// ---- components and lifecycle ----

		internal static void BeginBuild () { building++; }
		internal static void EndBuild () {
			if (--building > 0) return;
			while (pendingAwake.Count > 0) {
				MonoBehaviour[] list = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (MonoBehaviour mb in list) if (!mb.destroyed && mb.go.activeInHierarchy) Activate(mb);
			}
		}

		internal static Component AddComponent (GameObject go, Type type, bool blank) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return go.tf;
			if (type.IsDefined(typeof(DisallowMultipleComponent), true))
				foreach (Component e in go.components) if (e.GetType() == type && !e.destroyed) return null;
			BeginBuild();
			try {
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
						if (req != null && go.GetComponentNoBlank(req) == null) AddComponent(go, req, blank);
				Component c = (Component)Activator.CreateInstance(type, true);
				c.go = go;
				go.components.Add(c);
				if (go.isOpen && blank) Open.Fill(c);
				// A blank stands for a component the scene file held, awoken when the scene loaded even if the code has
				// since deactivated its object.
				if (c is MonoBehaviour mb && !go.isAsset) {
					if (blank && !go.activeInHierarchy) { mb.awoken = true; CallMessage(mb, "Awake"); } else pendingAwake.Add(mb);
				}
				return c;
			} finally { EndBuild(); }
		}

		internal static void QueueAwake (MonoBehaviour mb) { if (!mb.go.isAsset) pendingAwake.Add(mb); }

		internal static void Awaken (MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				CallMessage(mb, "Awake");
			}
		}

		static void Activate (MonoBehaviour mb) {
			Awaken(mb);
			if (mb.enabledFlag && !mb.onEnabledCalled && !mb.destroyed && mb.go.activeInHierarchy) {
				mb.onEnabledCalled = true;
				CallMessage(mb, "OnEnable");
				if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
			}
		}

		static void Deactivate (MonoBehaviour mb) {
			if (!mb.onEnabledCalled) return;
			mb.onEnabledCalled = false;
			CallMessage(mb, "OnDisable");
		}

		internal static void ActiveChanged (GameObject go, bool wasActive) {
			bool now = go.activeInHierarchy;
			if (now == wasActive || go.isAsset) return;
			if (now) {
				if (building > 0) { foreach (GameObject g in Walk(go, true)) foreach (Component c in g.components) if (c is MonoBehaviour mb) pendingAwake.Add(mb); return; }
				foreach (GameObject g in Walk(go, true))
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Activate(mb);
			} else {
				foreach (GameObject g in Walk(go, true))
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb) { Deactivate(mb); StopCoroutines(mb, x => true); }
			}
		}

		internal static void EnabledChanged (Behaviour b) {
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.go == null || !mb.go.activeInHierarchy || !mb.awoken) return;
			if (mb.enabledFlag) Activate(mb); else Deactivate(mb);
		}

		internal static void ScheduleDestroy (Object obj, float t) {
			foreach (KeyValuePair<Object, float> e in destroyQueue) if (ReferenceEquals(e.Key, obj)) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void ProcessDestroys () {
			foreach (KeyValuePair<Object, float> e in destroyQueue.ToArray()) {
				if (e.Value > Time.time) continue;
				destroyQueue.Remove(e);
				if (!e.Key.destroyed) DestroyNow(e.Key);
			}
		}

		internal static void DestroyNow (Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) {
					go.activeFlag = false;
					ActiveChanged(go, true);
				}
				DestroyTree(go);
				if (go.tf.parentTf != null) go.tf.parentTf.children.Remove(go.tf);
				go.tf.parentTf = null;
				roots.Remove(go);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) {
					Deactivate(mb);
					if (mb.awoken) CallMessage(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
				}
				c.destroyed = true;
				c.go?.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyTree (GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb) {
					if (mb.awoken) CallMessage(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform child in go.tf.children.ToArray()) DestroyTree(child.go);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod (Type type, string name, int argCount) {
			var key = (type, name, argCount);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
				}
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}

		// Calls a message method if the behaviour has one; exceptions are logged. An IEnumerator result is started
		// as a coroutine (as Unity does for Start and friends).
		// The object whose message (Awake, Start, ...) runs now: a GameObject.Find from it that finds nothing looks in
		// its own (open) object, where its scene or prefab file would hold what it names.
		static GameObject messageObject;

		internal static void CallMessage (MonoBehaviour mb, string name, params object[] args) {
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return;
			GameObject outer = messageObject;
			messageObject = mb.go;
			object r;
			try { r = Invoke(mb, m, args); } finally { messageObject = outer; }
			if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, name);
		}

		static object Invoke (MonoBehaviour mb, MethodInfo m, object[] args) {
			try { return m.Invoke(mb, args); }
			catch (Exception e) { LogException(e); return null; }
		}

		internal static object CallMethod (MonoBehaviour mb, string name, object value, bool optionalArg) {
			MethodInfo m = FindMethod(mb.GetType(), name, 1);
			if (m != null) return Invoke(mb, m, new[] { value });
			m = FindMethod(mb.GetType(), name, 0);
			if (m != null) return Invoke(mb, m, new object[0]);
			return null;
		}

		static void Broadcast (string message) {
			foreach (GameObject g in AllObjects(true)) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) {
					// Start comes before the first Update, however the behaviour got active and enabled.
					if (c is MonoBehaviour sb && !sb.started && sb.onEnabledCalled && sb.enabledFlag && !sb.destroyed && message == "Update") { sb.started = true; CallMessage(sb, "Start"); }
					if (c is MonoBehaviour mb && mb.started && mb.enabledFlag && !mb.destroyed && g.activeInHierarchy) CallMessage(mb, message);
					else if (c is ITick t && message == "Update" && !c.destroyed && (!(c is Behaviour b) || b.enabledFlag)) {
						try { t.Tick(); } catch (Exception e) { LogException(e); }
					}
				}
			}
		}

		static void BroadcastAll (string message, object arg) {
			foreach (GameObject g in AllObjects(true)) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) {
						if (arg == null) CallMessage(mb, message); else CallMessage(mb, message, arg);
					}
			}
		}

		// Start runs before the first Update a behaviour gets while active and enabled: one inactive now waits.
		static void RunStarts () {
			List<MonoBehaviour> waiting = new List<MonoBehaviour>();
			while (pendingStart.Count > 0) {
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list) {
					if (mb.destroyed || mb.started) continue;
					if (!mb.isActiveAndEnabled) { waiting.Add(mb); continue; }
					mb.started = true;
					CallMessage(mb, "Start");
				}
			}
			pendingStart.AddRange(waiting);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine (MonoBehaviour mb, IEnumerator routine, string methodName) {
			if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
			if (mb.destroyed || !mb.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines (MonoBehaviour mb, Predicate<Coroutine> which) {
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == mb && which(c)) { c.finished = true; coroutines.Remove(c); }
		}

		static void Step (Coroutine co) {
			while (!co.finished) {
				object cur;
				try {
					if (!co.routine.MoveNext()) { Finish(co); return; }
					cur = co.routine.Current;
				} catch (Exception e) {
					LogException(e);
					Finish(co);
					return;
				}
				if (co.finished) return;
				if (cur is IEnumerator nested) {
					if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); return; }
					Coroutine child = new Coroutine { owner = co.owner, routine = nested };
					coroutines.Add(child);
					child.waiters.Add(co);
					co.wait = child;
					Step(child);
					return;
				}
				if (cur is Coroutine other) {
					if (other.finished) continue;
					other.waiters.Add(co);
					co.wait = other;
					return;
				}
				co.wait = cur;
				co.yieldFrame = Time.frameCount;
				if (cur is WaitForSeconds ws) { co.until = Time.time + ws.seconds; co.timeWaits++; }
				return;
			}
		}

		static void Finish (Coroutine co) {
			co.finished = true;
			coroutines.Remove(co);
			foreach (Coroutine w in co.waiters.ToArray())
				if (!w.finished && w.wait == co) { w.wait = null; Step(w); }
		}

		static bool Ready (Coroutine co, bool endOfFrame) {
			object w = co.wait;
			if (w is Coroutine) return false;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is AsyncOperation op) return op.isDone;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			return Time.frameCount > co.yieldFrame;
		}

		static void StepCoroutines (bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.finished) continue;
				if (co.owner.destroyed) { co.finished = true; coroutines.Remove(co); continue; }
				bool ready;
				try { ready = Ready(co, endOfFrame); } catch (Exception e) { LogException(e); ready = true; }
				if (ready) { co.wait = null; Step(co); }
			}
		}

		// ---- requests ----

		internal static void AddOperation (IPending op) { if (!operations.Contains(op)) operations.Add(op); }
	}
}
