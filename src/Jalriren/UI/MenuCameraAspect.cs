/*
 * At Start, sets this object's camera viewport to full width and to a height scaled by the screen
 * aspect divided by targetaspect. It does nothing when there is no Camera.
 */
using UnityEngine;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class MenuCameraAspect : MonoBehaviour {
	    public MenuCameraAspect() {
	    }

		void Start () {
			float targetaspect = 1.0666667f;

			float windowaspect = (float)Screen.width / (float)Screen.height;

			// On a 1920×1080 screen, 1.7778 / 1.0666667 ≈ 1.6667.
			float scaleheight = windowaspect / targetaspect;

			Camera camera = GetComponent<Camera>();

			if (camera == null) {
				return;
			}

			Utils.Log("windowaspect:" + windowaspect, Utils.LogLevel.INFO, false);
			Utils.Log("scaleheight:" + scaleheight, Utils.LogLevel.INFO, false);

			Rect rect = camera.rect;

			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			// For 1920×1080 this gives 0.5 − 1.3333 ≈ −0.8333.
			rect.y = 0.5f - 0.75f * windowaspect;

			camera.rect = rect;
		}
	}
}
