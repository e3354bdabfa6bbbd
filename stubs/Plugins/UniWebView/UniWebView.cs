// Stand-in for the UniWebView plug-in (a native web view over the game on iOS/Android). Nothing is drawn:
// Load fetches the page over HTTP through the engine's WWW (so the engine's host mapping applies) with the
// header fields set, then raises OnLoadComplete(view, success, errorMessage) on the frame loop; Show/Hide
// keep the visibility; while shown, the back key (Escape) asks OnWebViewShouldClose and the view is closed
// (removed) unless a handler answers false.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour {
	public event Action<UniWebView, bool, string> OnLoadComplete;
	public event Func<UniWebView, bool> OnWebViewShouldClose;

	public UniWebViewEdgeInsets insets { get; set; }

	private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
	private bool shown;

	public void SetHeaderField(string key, string value) {
		headers[key] = value;
	}

	public void Load(string url) {
		StartCoroutine(LoadPage(url));
	}

	private IEnumerator LoadPage(string url) {
		var www = new WWW(url, null, new Dictionary<string, string>(headers));
		yield return www;
		if (OnLoadComplete != null) {
			OnLoadComplete(this, string.IsNullOrEmpty(www.error), www.error);
		}
	}

	public void Show() {
		shown = true;
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f) {
		shown = false;
	}

	void Update() {
		if (shown && Input.GetKeyDown(KeyCode.Escape)) {
			if (OnWebViewShouldClose == null || OnWebViewShouldClose(this)) {
				Destroy(this);
			}
		}
	}
}

public class UniWebViewEdgeInsets {
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right) {
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

public enum UniWebViewTransitionEdge { None }

public static class UniWebViewHelper {
	/// <summary>The screen's height in pixels.</summary>
	public static int screenHeight {
		get { return Screen.height; }
	}
}
