/*
 * Spins three child objects, Cherry1 to Cherry3, around Z at a fixed rate while the ButtonMain
 * button is interactable. Disabling through SetInterActive resets their rotation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	public class CherryButton : MonoBehaviour
	{
		const float ONE_ROTATE_SEC = 10.0f;
		GameObject[] _cherry = new GameObject[3];
		Button _button = null;

		void Awake()
		{
			_cherry[0] = transform.FindDeep("Cherry1");
			_cherry[1] = transform.FindDeep("Cherry2");
			_cherry[2] = transform.FindDeep("Cherry3");

			_button = transform.FindDeep("ButtonMain").GetComponent<Button>();
		}

		void Update()
		{
			if (!_button.interactable) {
				return;
			}

			// 360 / 10 gives 36 degrees per second, negated. At 60 fps that is about -0.6 degrees
			// per frame.
			var angle = (360f / ONE_ROTATE_SEC) * -1 * Time.deltaTime;
			for (int i = 0; i < 3; ++i)
			{
				_cherry[i].transform.Rotate(new Vector3(0, 0, angle));
			}
		}

		public void SetInterActive(bool interActive) {
			_button.interactable = interActive;
			for (int i = 0; i < 3; ++i)
			{
				// 回転をクリア
				if (!interActive) {
				// Rotation is reset only on disable. Re-enabling resumes spinning from zero.
				_cherry[i].transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );	
				}
			}
		}
	}
}
