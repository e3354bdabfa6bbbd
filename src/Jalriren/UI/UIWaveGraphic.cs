/*
 * Animates this object's scale, and its color if a RawImage is present, from the From values to
 * the To values over CycleTime seconds, optionally restarting each cycle.
 */
using UnityEngine;

namespace Jalriren.UI
{
	public class UIWaveGraphic : MonoBehaviour
	{
		[SerializeField]
		public Vector2 FromScale = Vector2.zero;

		[SerializeField]
		public Vector2 ToScale = Vector2.one;

		[SerializeField]
		public Color FromColor = Color.white;

		[SerializeField]
		public Color ToColor = Color.clear;

		[SerializeField]
		public float CycleTime = 1f;

		[SerializeField]
		public bool IsLoop;

		private float _elapsedTime;
		private UnityEngine.UI.RawImage _image;

		void Awake()
		{
			_image = this.GetComponent<UnityEngine.UI.RawImage> ();
		}
		
		void Start ()
		{
			Initialize();
		}

		void Update()
		{
			_elapsedTime += Time.deltaTime;
			// Lerp clamps t to 0..1, so without IsLoop the values stay at ToScale and ToColor once
			// a cycle ends.
			float scale = _elapsedTime / CycleTime;
			this.transform.localScale = Vector2.Lerp(FromScale, ToScale, scale);
			if (_image != null)
			{
				_image.color = Color.Lerp(FromColor, ToColor, scale);
			}
			if (IsLoop && _elapsedTime >= CycleTime)
			{
				// The modulo keeps the overshoot, e.g. 1.02 s into a 1 s cycle restarts at 0.02 s.
				_elapsedTime %= CycleTime;
			}
		}

		public void Initialize()
		{
			this.transform.localScale = FromScale;
			if (_image != null)
			{
				_image.color = FromColor;
			}
			_elapsedTime = 0f;
		}
	}
}
