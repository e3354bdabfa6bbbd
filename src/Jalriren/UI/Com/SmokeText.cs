/*
 * Spawns a copy of the prefab text under the canvas and plays its SmokeText animation. When the
 * copy's EventRegister callback fires, onFinish runs and then the copy is destroyed. An error
 * sound plays optionally.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;

namespace Jalriren.UI.Com
{
	public class SmokeText : MonoBehaviour
	{
		public Canvas canvas;
		public GameObject prefabSmokeText;
		[SerializeField] SEContainer errorSE = null;

		public void Show(string text, System.Action onFinish = null, bool enableSE = true)
		{
			var textGO = Instantiate(prefabSmokeText);
			textGO.transform.SetParent(canvas.transform, false);
			textGO.GetComponent<Text>().text = text;
			// The callback's argument is ignored. Removal depends on the prefab raising this
			// event.
			textGO.GetComponent<EventRegister>().callback = (name) =>
			{
				if (onFinish != null)
				{
					onFinish();
				}
		
				if (textGO != null)
				{
					Destroy(textGO);
				}
			};
			textGO.GetComponent<Animator>().Play("SmokeText");
			if (enableSE && (errorSE != null))
			{
				errorSE.PlaySE();
			}
		}
	}
}
