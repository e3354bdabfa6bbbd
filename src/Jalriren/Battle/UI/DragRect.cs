/*
 * Turns drags on this UI rect into main-camera rotation, tracking total angles so horizontal stays
 * within -150..150 and vertical within 30..120.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace Jalriren.Battle.UI {
	public class DragRect : MonoBehaviour, IDragHandler {
		float angleX = 0;
		float angleY = 30;
		
		void Start() {}

		void Update() {}

		public void OnDrag(PointerEventData data) {
			if (data.delta.magnitude < 1e-05f) return;

			float sensityX = data.delta.x;
			// A step that would cross a limit is dropped entirely: angleY 110 plus 15 exceeds 120,
			// so sensityY becomes 0.
			if (angleX + sensityX <= 150 && angleX + sensityX >= -150) angleX += sensityX;
			else sensityX = 0;

			float sensityY = data.delta.y;
			if (angleY + sensityY <= 120 && angleY + sensityY >= 30) angleY += sensityY;
			else sensityY = 0;

			var cameraController = Camera.main.GetComponent<CameraController>();
			cameraController.CameraRotate(new Vector3(sensityY / 2, sensityX, 0f));
		}
	}
}
