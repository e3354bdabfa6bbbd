// Stand-in for Unity's engine: Transform and RectTransform (hierarchy, local values, world = parent chain).
// Every GameObject carries a RectTransform, so GetComponent<RectTransform>() works on any object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Keeps a parent link, a child list and local position, rotation and scale for each transform,
	/// and works out world values by walking up the parent chain. SetParent also keeps the engine's
	/// list of root objects and the asset flag in step with the new parent.
	/// </summary>
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localSc = Vector3.one;

		public Transform parent { get { return parentTf; } set { SetParent(value, true); } }
		public bool IsChildOf (Transform p) { for (Transform t = this; t != null; t = t.parentTf) if (t == p) return true; return false; }
		public Transform root { get { Transform t = this; while (t.parentTf != null) t = t.parentTf; return t; } }
		public int childCount { get { return children.Count; } }

		public void SetParent (Transform p) { SetParent(p, true); }
		public void SetParent (Transform p, bool worldPositionStays) {
			if (p == parentTf && (object)p == (object)parentTf) return;
			for (Transform t = p; t != null; t = t.parentTf) if (t == this) { Debug.LogError("Cannot make a transform its own child."); return; }
			Vector3 pos = position, sc = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			if (parentTf != null) parentTf.children.Remove(this); else Engine.RemoveRoot(go);
			parentTf = p;
			if (p != null) p.children.Add(this); else if (!go.isAsset) Engine.AddRoot(go);
			if (p != null && p.go.isAsset != go.isAsset) go.MarkAsset(p.go.isAsset);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localSc = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
			}
			Engine.ActiveChanged(go, was);
		}
		static float Div (float a, float b) { return b != 0f ? a / b : a; }

		public Transform GetChild (int index) {
			// An open object's scene file holds the children the code indexes: the named ones given for it (Engine.SetChildNames),
			// else blanks.
			if (index >= children.Count) Open.AddNamedChildren(go, index);
			while (index >= children.Count && index < 64 && Open.BlankChild(go, "Child" + children.Count) != null) { }
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		public IEnumerator GetEnumerator () { return children.ToArray().GetEnumerator(); }

		public void SetSiblingIndex (int index) {
			if (parentTf == null) { Engine.SetRootIndex(go, index); return; }
			List<Transform> l = parentTf.children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling () { SetSiblingIndex(0); }
		public void SetAsLastSibling () { SetSiblingIndex(int.MaxValue); }

		// "a/b/c": each part a direct child (inactive ones too). On open objects a missing part is made blank.
		public Transform Find (string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.name == part && !c.destroyed) { found = c; break; }
				if (found == null) found = Open.BlankChild(t.go, part);
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild (string name) { return Find(name); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localSc; } set { localSc = value; } }

		public Vector3 position {
			get { return parentTf != null ? parentTf.TransformPoint(localPos) : localPos; }
			set { localPos = parentTf != null ? parentTf.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation {
			get { return parentTf != null ? parentTf.rotation * localRot : localRot; }
			set { localRot = parentTf != null ? Quaternion.Inverse(parentTf.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTf != null ? Vector3.Scale(parentTf.lossyScale, localSc) : localSc; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint (Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint (Vector3 p) {
			Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public void Translate (Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate (Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : rotation * translation; }
		public void Translate (float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate (Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate (Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
		}
		public void Rotate (float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt (Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt (Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}

	public sealed class RectTransform : Transform {
		internal Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f);
		internal Vector2 sizeDeltaV = new Vector2(100f, 100f);

		public Vector2 anchorMin { get { return anchorMinV; } set { anchorMinV = value; } }
		public Vector2 anchorMax { get { return anchorMaxV; } set { anchorMaxV = value; } }
		public Vector2 pivot { get { return pivotV; } set { pivotV = value; } }
		public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; } }
		// The anchors' reference point is taken as the parent's pivot, so anchoredPosition is localPosition's x and y.
		public Vector2 anchoredPosition { get { return new Vector2(localPos.x, localPos.y); } set { localPos = new Vector3(value.x, value.y, localPos.z); } }
		public Vector3 anchoredPosition3D { get { return localPos; } set { localPos = value; } }

		Vector2 ParentSize () {
			RectTransform p = parentTf as RectTransform;
			if (p == null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		public Rect rect {
			get {
				Vector2 ps = ParentSize();
				float w = sizeDeltaV.x + (anchorMaxV.x - anchorMinV.x) * ps.x, h = sizeDeltaV.y + (anchorMaxV.y - anchorMinV.y) * ps.y;
				return new Rect(-pivotV.x * w, -pivotV.y * h, w, h);
			}
		}

		public void GetLocalCorners (Vector3[] fourCornersArray) {
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
	}

	public static class RectTransformUtility {
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			Vector3 world;
			bool ok = ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world);
			localPoint = ok ? (Vector2)rect.InverseTransformPoint(world) : Vector2.zero;
			return ok;
		}
		// Screen space is taken as the root canvas space, with (0,0) at the screen's centre.
		public static bool ScreenPointToWorldPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
			// This ignores cam and always returns true. Unity casts a ray from the camera (or uses
			// the point directly when cam is null) and returns false when it misses the
			// rectangle's plane.
			worldPoint = new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, rect.position.z);
			return true;
		}
	}

	public class UnityException : Exception {
		public UnityException () { }
		public UnityException (string message) : base(message) { }
	}
}
