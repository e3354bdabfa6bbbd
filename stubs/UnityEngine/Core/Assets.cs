// Stand-in for Unity's engine: assets (Texture, Sprite, Material, Shader, Font, AudioClip, TextAsset, Mesh,
// ScriptableObject), Resources and AssetBundle. There are no asset files: loads give blank assets of the asked kind
// (prefabs are "open", see Open.cs), the same object for the same path while the engine runs. A bundle keeps its
// downloaded body; a prefab loaded from it takes that body as its file (see Open.cs).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public class Texture : Object {
		internal int w = 2, h = 2;
		protected Texture () { }
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public sealed class Texture2D : Texture {
		internal Texture2D () { }
		public Texture2D (int width, int height) { w = width; h = height; }

		// Takes the size from a PNG or JPEG header when there is one.
		internal void Size (byte[] d) {
			if (d == null) return;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return;
			}
			for (int i = 2; d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length;) {
				if (d[i] != 0xFF) return;
				byte m = d[i + 1];
				if (m >= 0xC0 && m <= 0xC2) { h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8]; return; }
				i += 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
		}
	}

	public sealed class Sprite : Object {
		Texture2D tex;
		Rect r;
		Vector2 piv;
		float ppu = 100f;
		internal Sprite () { tex = new Texture2D(2, 2); r = new Rect(0f, 0f, 2f, 2f); piv = new Vector2(1f, 1f); }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			// pivot is given relative to the rect; Sprite.pivot is in pixels
			return new Sprite { tex = texture, r = rect, piv = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
		public Texture2D texture { get { return tex; } }
		public Rect rect { get { return r; } }
		public Rect textureRect { get { return r; } }
		public Vector2 pivot { get { return piv; } }
		public float pixelsPerUnit { get { return ppu; } }
	}

	public sealed class Shader : Object {
		internal Shader () { }
		/// <summary>
		/// Always returns a new shader with the given name here; Unity returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material () { }
		public Material (Shader shader) { this.shader = shader; }
		public Material (Material source) { shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor (string name, Color value) { props[name] = value; }
		public Color GetColor (string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetFloat (string name, float value) { props[name] = value; }
		public void SetTexture (string name, Texture value) { props[name] = value; }
		public Texture GetTexture (string name) { object v; return props.TryGetValue(name, out v) ? (Texture)v : null; }
	}

	public sealed class Font : Object {
		public Font () { }
		public Font (string name) { this.name = name; }
	}

	public sealed class AudioClip : Object {
		internal AudioClip () { }
		/// <summary>
		/// Every clip in this stub reports 44100 Hz and lasts one second, whereas Unity gives the
		/// actual clip's values.
		/// </summary>
		public int frequency { get { return 44100; } }
		public float length { get { return 1f; } }
	}

	public class TextAsset : Object {
		internal byte[] data = new byte[0];
		public TextAsset () { }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public sealed class Mesh : Object {
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
	}

	public class RuntimeAnimatorController : Object { }

	public class ScriptableObject : Object {
		protected ScriptableObject () { }
		public static ScriptableObject CreateInstance (Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T> () where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public struct Hash128 {
		readonly uint u0, u1, u2, u3;
		public Hash128 (uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }
		public static Hash128 Parse (string hashString) {
			uint[] p = new uint[4];
			for (int i = 0; i < 4 && hashString != null && i * 8 < hashString.Length; i++)
				p[i] = Convert.ToUInt32(hashString.Substring(i * 8, Math.Min(8, hashString.Length - i * 8)), 16);
			return new Hash128(p[0], p[1], p[2], p[3]);
		}
		public override string ToString () { return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u0, u1, u2, u3); }
	}

	public static class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Reset () { loaded.Clear(); }

		internal static Object Cached (string key, Type type, Func<Object> make) {
			Object o;
			string k = type.FullName + "|" + key;
			if (!loaded.TryGetValue(k, out o) || o == null) loaded[k] = o = make();
			return o;
		}

		public static Object Load (string path) { return Load(path, typeof(Object)); }
		public static T Load<T> (string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load (string path, Type systemTypeInstance) {
			string name = path.Substring(path.LastIndexOf('/') + 1);
			return Cached("Resources/" + path, systemTypeInstance, () => Open.BlankAsset(systemTypeInstance, name));
		}
		/// <summary>
		/// Frees nothing here; Unity unloads assets that nothing references anymore.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets () {
			AsyncOperation op = new AsyncOperation(null);
			Engine.AddOperation(op);
			return op;
		}
	}

	public sealed class AssetBundle : Object {
		internal string url = "";
		internal byte[] data;
		internal AssetBundle () { }

		public T LoadAsset<T> (string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset (string name, Type type) {
			string n = name.Substring(name.LastIndexOf('/') + 1);
			int dot = n.LastIndexOf('.');
			if (dot > 0) n = n.Substring(0, dot);
			return Resources.Cached(url + "#" + name, type, () => {
				Object o = Open.BlankAsset(type, n);
				if (o is GameObject go) { go.fileData = data; Open.FileComponents(go); }
				return o;
			});
		}
		public AssetBundleRequest LoadAssetAsync (string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T> (string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync (string name, Type type) {
			AssetBundleRequest r = new AssetBundleRequest(() => LoadAsset(name, type));
			Engine.AddOperation(r);
			return r;
		}
		/// <summary>
		/// Returns only the one asset named after the bundle itself, while Unity returns every
		/// asset in the bundle.
		/// </summary>
		public T[] LoadAllAssets<T> () where T : Object { return new[] { LoadAsset<T>(name) }; }
		/// <summary>
		/// The argument is ignored and the bundle is only marked destroyed; with true, Unity also
		/// destroys the objects loaded from it.
		/// </summary>
		public void Unload (bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public sealed class AssetBundleRequest : AsyncOperation {
		Object result;
		internal AssetBundleRequest (Func<Object> load) : base(null) { loader = load; }
		readonly Func<Object> loader;
		public Object asset { get { if (result == null && loader != null) result = loader(); return result; } }
	}

	public sealed class AssetBundleManifest : Object {
		internal AssetBundleManifest () { }
		/// <summary>
		/// Every query gives an empty array in this stub, unlike Unity, which lists the bundles and
		/// dependencies recorded in the manifest.
		/// </summary>
		public string[] GetAllAssetBundles () { return new string[0]; }
		public string[] GetAllAssetBundlesWithVariant () { return new string[0]; }
		public string[] GetAllDependencies (string assetBundleName) { return new string[0]; }
	}
}
