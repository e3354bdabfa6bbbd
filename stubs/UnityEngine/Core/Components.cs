// Stand-in for Unity's engine: built-in components (Renderer, Camera, Animator, AudioSource, Canvas, CanvasGroup,
// CanvasRenderer, NavMeshAgent, Collider, Light), physics queries, and the script attributes. Nothing is drawn:
// components keep their values; Animator states advance in time and feed their StateMachineBehaviours.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
	// Engine components that advance each frame (called after Update when enabled and active).
	internal interface ITick { void Tick (); }

	public class Renderer : Component {
		Material shared, instance;
		public bool enabled { get; set; } = true;
		// An open renderer (absent prefab) has the material its prefab would have assigned: a blank one.
		public Material sharedMaterial { get { return shared ?? (gameObject.isOpen ? shared = new Material((Shader)null) : null); } set { shared = value; instance = null; } }
		public Material material {
			get { return instance ?? (instance = shared != null ? new Material(shared) : new Material((Shader)null)); }
			set { shared = instance = value; }
		}
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component {
		Mesh m;
		// As Unity's: reading mesh with none assigned creates one.
		public Mesh mesh { get { return m ?? (m = new Mesh()); } set { m = value; } }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}
	public sealed class BoxCollider : Collider {
	}
	public sealed class MeshCollider : Collider {
	}

	public sealed class Light : Behaviour { }

	public struct Ray {
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit {
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	// No colliders are simulated: rays hit nothing.
	public static class Physics {
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo); }
	}

	public sealed class Camera : Behaviour {
		public float nearClipPlane { get; set; } = 0.3f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// Both sizes come from the whole screen here, ignoring rect; in Unity a viewport rect
		/// smaller than the screen shrinks them.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The first enabled camera tagged MainCamera; while a scene is loaded the scene is taken to hold one
		// (an open "Main Camera" root is made when none is left).
		public static Camera main {
			get {
				foreach (Object o in Engine.FindObjects(typeof(Camera))) { Camera c = (Camera)o; if (c.enabled && c.gameObject.tag == "MainCamera") return c; }
				// Unity gives null when no enabled camera is tagged MainCamera, whereas this stub
				// makes one whenever a scene is active.
				if (Engine.activeScene == "") return null;
				GameObject go = Open.NewOpenObject("Main Camera", null);
				go.tag = "MainCamera";
				return go.AddComponent<Camera>();
			}
		}
		public static Camera[] allCameras {
			get { List<Camera> l = new List<Camera>(); foreach (Object o in Engine.FindObjects(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o); return l.ToArray(); }
		}

		// Orthographic-style mapping: one world unit per pixel around the camera's position, screen centre at the camera.
		public Vector3 WorldToScreenPoint (Vector3 p) { Vector3 l = p - transform.position; return new Vector3(l.x + pixelWidth / 2f, l.y + pixelHeight / 2f, l.z); }
		public Vector3 ScreenToWorldPoint (Vector3 p) { return transform.position + new Vector3(p.x - pixelWidth / 2f, p.y - pixelHeight / 2f, p.z); }
		public Vector3 WorldToViewportPoint (Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Ray ScreenPointToRay (Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
	}

	public struct AnimatorStateInfo {
		internal string stateName;
		internal float time;
		public float normalizedTime { get { return time; } }
		public bool IsName (string name) { return name == stateName || name == "Base Layer." + stateName; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	// No controller asset: a played state runs for StateLength seconds of normalized time 0..1 (and on), and the
	// state machine behaviours get OnStateEnter/OnStateUpdate/OnStateExit. On an open object (absent prefab)
	// GetBehaviour<T> gives the behaviour the controller would have held; the states the host gives for the prefab
	// (Engine.SetAnimatorStates) follow one another as its transitions would, and a clip's event
	// (Engine.SetAnimatorEvent) calls its function when the state has played once.
	public sealed class Animator : Behaviour, ITick {
		internal const float StateLength = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		internal static readonly Dictionary<string, (string start, string[] states)> controllers = new Dictionary<string, (string, string[])>();
		internal static readonly Dictionary<(string, string), (string function, string argument)> events = new Dictionary<(string, string), (string, string)>();
		(string start, string[] states)? controller;
		string prefab;
		bool eventSent;
		string state = "";
		float stateTime;
		bool entered;

		public float speed { get; set; } = 1f;

		public T GetBehaviour<T> () where T : StateMachineBehaviour {
			foreach (StateMachineBehaviour b in behaviours) if (b is T t) return t;
			if (!gameObject.isOpen || typeof(T).IsAbstract) return null;
			T n = ScriptableObject.CreateInstance<T>();
			behaviours.Add(n);
			return n;
		}

		AnimatorStateInfo Info () { return new AnimatorStateInfo { stateName = state, time = stateTime / StateLength }; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) { return Info(); }

		public void Play (string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		// Without a controller the hash names no other state: the current state plays again from the start.
		public void Play (int stateNameHash) { Play(state, -1, 0f); }
		public void Play (string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play (string stateName, int layer, float normalizedTime) {
			if (entered && state != stateName) foreach (StateMachineBehaviour b in behaviours.ToArray()) Call(() => b.OnStateExit(this, Info(), 0));
			if (state != stateName || !float.IsNegativeInfinity(normalizedTime)) stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
			if (state != stateName) entered = eventSent = false;
			state = stateName;
		}
		public void Stop () { enabled = false; }
		public void SetTime (double time) { stateTime = (float)time; }

		public void SetBool (string name, bool value) { parameters[name] = value; }
		public void SetInteger (string name, int value) { parameters[name] = value; }

		static void Call (Action a) { try { a(); } catch (Exception e) { Engine.LogException(e); } }

		void Transit () {
			if (controller == null) {
				(string start, string[] states) c;
				prefab = gameObject.name.Replace("(Clone)", "").TrimEnd("0123456789".ToCharArray());
				if (!controllers.TryGetValue(prefab, out c)) c = ("", new string[0]);
				controller = c;
				if (state == "" && c.states.Length > 0) Play(c.states[0]);
			}
			(string function, string argument) e;
			if (!eventSent && stateTime >= StateLength && events.TryGetValue((prefab, state), out e)) {
				eventSent = true;
				foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>()) Engine.CallMethod(mb, e.function, e.argument, true);
			}
			string[] states = controller.Value.states;
			int i = Array.IndexOf(states, state);
			object started;
			if (i < 0 || i == states.Length - 1) return;
			if (i == 0 ? parameters.TryGetValue(controller.Value.start, out started) && started is true : stateTime >= StateLength) Play(states[i + 1]);
		}

		void Advance (float dt) {
			Transit();
			if (!entered) {
				entered = true;
				foreach (StateMachineBehaviour b in behaviours.ToArray()) Call(() => b.OnStateEnter(this, Info(), 0));
			} else {
				stateTime += dt * speed;
			}
			foreach (StateMachineBehaviour b in behaviours.ToArray()) Call(() => b.OnStateUpdate(this, Info(), 0));
		}
		void ITick.Tick () { Advance(Time.deltaTime); }
	}

	// Plays nothing; isPlaying holds for the clip's length (forever when looping).
	public sealed class AudioSource : Behaviour {
		float startTime = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float time { get { return isPlaying ? Time.time - startTime : 0f; } set { if (startTime >= 0f) startTime = Time.time - value; } }
		public int timeSamples { get { return (int)(time * (clip != null ? clip.frequency : 44100)); } set { time = value / (float)(clip != null ? clip.frequency : 44100); } }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return startTime >= 0f && clip != null && (loop || Time.time - startTime < clip.length); } }
		public void Play () { startTime = Time.time; }
		public void Stop () { startTime = -1f; }
		/// <summary>
		/// Does nothing in this stub, so isPlaying and time carry on, whereas Unity halts playback
		/// and isPlaying turns false.
		/// </summary>
		public void Pause () { }
	}

	public sealed class Canvas : Behaviour {
		public float scaleFactor { get; set; } = 1f;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public sealed class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component {
		float a = 1f;
		Color col = Color.white;
		internal readonly List<UIVertex> vertices = new List<UIVertex>();
		public void SetAlpha (float alpha) { a = alpha; }
		public void SetVertices (List<UIVertex> v) { vertices.Clear(); vertices.AddRange(v); }
	}

	public struct UIVertex {
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
		public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero };
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath {
		internal Vector3[] points = new Vector3[0];
		public Vector3[] corners { get { return points; } }
		public NavMeshPathStatus status { get; internal set; }
	}

	// No navigation mesh: a destination is reached along a straight line, at speed, when updatePosition is on.
	public sealed class NavMeshAgent : Behaviour, ITick {
		NavMeshPath current = new NavMeshPath();
		bool stopped, hasPath;
		public float speed { get; set; } = 3.5f;
		public bool updatePosition { get; set; } = true;
		/// <summary>
		/// Stored but never used by Tick, which moves the agent without turning it; Unity turns the
		/// agent to face its movement when this is on.
		/// </summary>
		public bool updateRotation { get; set; } = true;
		public Vector3 velocity { get; set; }
		public Vector3 destination { get; set; }
		/// <summary>
		/// Always false in this stub because paths are ready at once; Unity reports true while a
		/// requested path is still being computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return current.status; } }
		public NavMeshPath path { get { return current; } set { current = value; } }

		public bool SetDestination (Vector3 target) {
			destination = target;
			current = new NavMeshPath { points = new[] { transform.position, target }, status = NavMeshPathStatus.PathComplete };
			hasPath = true;
			// Always true in this stub, while Unity returns false when the destination cannot be
			// requested, for instance when the agent is not on a navigation mesh.
			return true;
		}
		public void ResetPath () { hasPath = false; current = new NavMeshPath(); velocity = Vector3.zero; }
		public void Stop () { stopped = true; velocity = Vector3.zero; }
		public void Resume () { stopped = false; }

		void ITick.Tick () {
			if (!hasPath || stopped) return;
			Vector3 d = destination - transform.position;
			float step = speed * Time.deltaTime;
			if (d.magnitude <= step) { velocity = Vector3.zero; if (updatePosition) transform.position = destination; hasPath = false; return; }
			velocity = d.normalized * speed;
			if (updatePosition) transform.position += velocity * Time.deltaTime;
		}
	}

	// ---- attributes ----

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent (Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent (Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	public sealed class HeaderAttribute : PropertyAttribute {
		public readonly string header;
		public HeaderAttribute (string header) { this.header = header; }
	}

	public sealed class RangeAttribute : PropertyAttribute {
		public readonly float min, max;
		public RangeAttribute (float min, float max) { this.min = min; this.max = max; }
	}
}

namespace UnityEngine.Audio {
	// Stand-in for Unity's engine: audio mixer groups (no mixing here).
	public class AudioMixerGroup : UnityEngine.Object { }
}
