using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Solo
{
	/// <summary>
	/// Moves its RectTransform along a route of anchored positions at a fixed speed, and reports
	/// every point it reaches through OnArrived.
	/// </summary>
	public class PointMove : MonoBehaviour
	{
		/// <summary>
		/// Anchored units per second.
		/// </summary>
		[SerializeField]
		private float _speed = 300f;

		public Action<Vector2> OnArrived;

		private List<Vector2> _route = new List<Vector2>();

		public bool isMoving { get { return _route.Count > 0; } }

		/// <summary>
		/// Replaces any route still being walked.
		/// </summary>
		public void Move(List<Vector2> pointList)
		{
			_route = new List<Vector2>(pointList);
		}

		/// <summary>
		/// Stops where the unit stands; the remaining points are dropped without arrival reports.
		/// </summary>
		public void Stop()
		{
			_route.Clear();
		}

		private void Update()
		{
			if (_route.Count == 0) return;

			var rectTransform = transform as RectTransform;
			Vector2 target = _route[0];
			float distance = Vector2.Distance(rectTransform.anchoredPosition, target);
			float step = _speed * Time.deltaTime;
			if (distance > step)
			{
				rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, target, step / distance);
				return;
			}
			// The point is reached exactly, so the map can look its cell up by this position.
			rectTransform.anchoredPosition = target;
			_route.RemoveAt(0);
			if (OnArrived != null) OnArrived(target);
		}
	}
}
