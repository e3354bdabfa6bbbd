// Stand-in for Unity's engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
// Lifecycle messages, destruction and coroutines are driven by Engine (Engine.cs); blanks for "open" objects
// (made for absent scenes and prefabs) come from Open (Open.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int lastId;
		internal int instanceId = ++lastId;
		internal static int NextId () { return ++lastId; }
		internal bool destroyed;
		string objName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName () { return objName; }
		internal virtual void SetName (string value) { objName = value ?? ""; }

		// Unity's "fake null": a destroyed object compares equal to null.
		static bool IsNull (Object o) { return (object)o == null || o.destroyed; }
		public static bool operator == (Object x, Object y) {
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator != (Object x, Object y) { return !(x == y); }
		public static implicit operator bool (Object o) { return !IsNull(o); }
		public override bool Equals (object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode () { return instanceId; }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy (Object obj) { Destroy(obj, 0f); }
		public static void Destroy (Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyObject (Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject (Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object Instantiate (Object original) { return Open.Instantiate(original, null, false); }
		public static Object Instantiate (Object original, Transform parent) { return Open.Instantiate(original, parent, false); }
		public static Object Instantiate (Object original, Transform parent, bool instantiateInWorldSpace) { return Open.Instantiate(original, parent, instantiateInWorldSpace); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation, Transform parent) {
			Object clone = Open.Instantiate(original, parent, false);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T> (T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T> (T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType (Type type) {
			foreach (Object o in Engine.FindObjects(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T> () where T : Object {
			List<T> l = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T))) l.Add((T)o);
			return l.ToArray();
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal bool activeFlag = true;
		internal bool dontDestroyOnLoad;
		internal bool isAsset;      // a prefab or asset-bundle object: not in any scene, never gets messages
		internal bool isOpen;       // made by the stand-in for an absent scene or prefab (see Open.cs)
		internal bool madeActive;   // loaded with its scene or instantiated active: the components its file holds woke then
		internal int openDepth;
		internal byte[] fileData;   // an asset-bundle prefab: its bundle's body (see Open.cs)

		public GameObject () : this("New Game Object") { }
		public GameObject (string name) : this(name, false) { }
		public GameObject (string name, params Type[] components) : this(name, false) {
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject (string name, bool asset) {
			this.name = name;
			isAsset = asset;
			tf = new RectTransform();
			tf.go = this;
			components.Add(tf);
			if (!asset) Engine.AddRoot(this);
		}

		internal void MarkAsset (bool asset) {
			isAsset = asset;
			foreach (Transform c in tf.children) c.go.MarkAsset(asset);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && !destroyed && (tf.parentTf != null ? tf.parentTf.go.activeInHierarchy : !isAsset); } }
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public void SetActive (bool value) {
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent (Type componentType) { return Engine.AddComponent(this, componentType, false); }

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			// With no match this gives whatever Open.BlankComponent gives, where Unity gives null.
			return Open.BlankComponent(this, type);
		}
		internal Component GetComponentNoBlank (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent (string type) {
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T> () { List<T> l = new List<T>(); Collect(this, typeof(T), false, true, l); return l.ToArray(); }
		public Component[] GetComponents (Type type) { List<Component> l = new List<Component>(); Collect(this, type, false, true, l); return l.ToArray(); }

		public T GetComponentInChildren<T> () { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T> (bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren (Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren (Type type, bool includeInactive) {
			List<Component> l = new List<Component>();
			Collect(this, type, true, includeInactive, l);
			if (l.Count > 0) return l[0];
			// A light sits on an object of its own (a child of a prefab that holds one): a blank light goes on a blank child.
			return Open.BlankComponent(type == typeof(Light) && isOpen ? Open.BlankChild(this, "Light").gameObject : this, type);
		}
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) {
			List<T> l = new List<T>();
			Collect(this, typeof(T), true, includeInactive, l);
			// Blanks are added only where nothing matched and the object has no children; Unity
			// would give an empty array.
			if (l.Count == 0 && tf.childCount == 0) foreach (Component blank in Open.BlankComponents(this, typeof(T))) if (blank is T t) l.Add(t);
			return l.ToArray();
		}
		public void GetComponentsInChildren<T> (bool includeInactive, List<T> result) { result.Clear(); Collect(this, typeof(T), true, includeInactive, result); }
		public Component[] GetComponentsInChildren (Type type, bool includeInactive = false) { List<Component> l = new List<Component>(); Collect(this, type, true, includeInactive, l); return l.ToArray(); }

		public T GetComponentInParent<T> () { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent (Type type) {
			for (Transform t = tf; t != null; t = t.parentTf) {
				if (!t.go.activeInHierarchy && !isAsset) continue;
				foreach (Component c in t.go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T> (bool includeInactive = false) {
			List<T> l = new List<T>();
			for (Transform t = tf; t != null; t = t.parentTf) Collect(t.go, typeof(T), false, includeInactive, l);
			return l.ToArray();
		}

		// Depth-first, self first; inactive objects are skipped unless includeInactive.
		static void Collect<T> (GameObject go, Type type, bool deep, bool includeInactive, List<T> into) {
			if (!includeInactive && !go.activeInHierarchy && !go.isAsset) return;
			foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) into.Add((T)(object)c);
			if (deep) foreach (Transform child in go.tf.children.ToArray()) Collect(child.go, type, true, includeInactive, into);
		}

		public static GameObject Find (string name) { return Engine.FindGameObject(name); }

		public static GameObject CreatePrimitive (PrimitiveType type) {
			GameObject go = new GameObject(type.ToString());
			// The mesh is left empty, unlike Unity, which gives each primitive its shape's mesh.
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			// Sphere, Capsule and Cylinder get a BoxCollider here; Unity gives them a
			// SphereCollider or CapsuleCollider.
			if (type != PrimitiveType.Quad && type != PrimitiveType.Plane) go.AddComponent<BoxCollider>(); else go.AddComponent<MeshCollider>();
			return go;
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.tf; } }
		internal override string GetName () { return go != null ? go.name : base.GetName(); }
		internal override void SetName (string value) { if (go != null) go.name = value; else base.SetName(value); }

		public T GetComponent<T> () { return go.GetComponent<T>(); }
		public Component GetComponent (Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T> () { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren (Type t) { return go.GetComponentInChildren(t); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren (Type t, bool includeInactive = false) { return go.GetComponentsInChildren(t, includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				Engine.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabledCalled;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value) {
			object r = Engine.CallMethod(this, methodName, value, true);
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine (IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine (Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine (string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines () { Engine.StopCoroutines(this, c => true); }
	}
}
