/*
 * A floating level-up effect that destroys itself one second after Awake. Each frame it sets the
 * image alpha to 1 minus the elapsed seconds, then adds the frame time and moves the RectTransform
 * up 100 units per second. So it rises about 100 units while fading to transparent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Scenes.ExpeditionMenu.Result
{
	public class LevelUpEffect : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		private float _sec;

		private void Awake()
		{
			UnityEngine.Object.Destroy(base.gameObject, 1f);
			base.transform.UpdateAsObservable().Subscribe(delegate(UniRx.Unit _)
			{
                // Alpha is set before _sec advances, so the first frame is fully opaque.
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 1f - this._sec);
				this._sec += Time.deltaTime;
				RectTransform rectTransform = base.transform as RectTransform;
				rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y + 100f * Time.deltaTime);
			});
		}
	}
}
