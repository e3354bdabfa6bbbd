/*
 * Draws a colored UI line between two endpoint images, writing the images' local positions into
 * the Line's two ends. Each endpoint either follows an assigned target RectTransform every Update
 * or is placed by the world-position setters. Refresh pushes positions and color into the line. If
 * any part is missing, Refresh first rebuilds it through Reset, which finds or creates the child
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	/// <summary>
	/// ExecuteInEditMode lets Awake, Update and OnGUI run in the editor too, so the line tracks its
	/// endpoints while a scene is being edited.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public class ConnectLine : MonoBehaviour
	{
		private RectTransform _rectTransform;
		[SerializeField]
		private Line _line;
		[SerializeField]
		private Image _startingPointImage;
		[SerializeField]
		private Image _endPointImage;

		[SerializeField]
		private RectTransform[] _targets = new RectTransform[2]; //0:起点　1:終点

		[SerializeField]
		private Color _color = Color.black;

		private RectTransform rectTransform {
			get { return _rectTransform ?? (_rectTransform = transform as RectTransform); }
		}

		private Line line
		{
			get { return _line; }
			set { _line = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		private Image startingPointImage
		{
			get { return _startingPointImage; }
			set { _startingPointImage = value; }
		}

		private Image endPointImage
		{
			get { return _endPointImage; }
			set { _endPointImage = value; }
		}

		private void Awake()
		{
			Refresh();
		}

		/// <summary>
		/// Runs as Unity's Reset message and from Refresh when any sub-part is null. Each child
		/// found by name is reused and only missing ones are created, so repeated calls add no
		/// duplicates.
		/// </summary>
		private void Reset()
		{			
			#region 初期化
			rectTransform.anchoredPosition = new Vector2(1f, 1f);
			rectTransform.anchoredPosition = Vector2.zero;
			rectTransform.sizeDelta = Vector2.zero;
			#endregion

			#region サブパーツ
			var _lineGO = this.FindDeep("Line", true);
			if (_lineGO == null)
			{
				// SetParent with worldPositionStays false keeps the new child's local values, so
				// it starts at this object's origin.
				line = new GameObject("Line").AddComponent<Line>();
				line.transform.SetParent(transform, false);
			}
			else
			{
				line = _lineGO.GetComponent<Line>();
			}

			var _startingPointImageGO = this.FindDeep("StartingPointImage", true);
			if (_startingPointImageGO == null)
			{
				var startingPointImageGO = new GameObject("StartingPointImage");
				startingPointImageGO.transform.SetParent(transform, false);
				startingPointImage = startingPointImageGO.AddComponent<Image>();
				startingPointImage.rectTransform.sizeDelta = new Vector2(20f, 20f);
			}
			else
			{
				startingPointImage = _startingPointImageGO.GetComponent<Image>();
			}

			var _endPointImageGO = this.FindDeep("EndPointImage", true);
			if (_endPointImageGO == null)
			{
				var endPointImageGO = new GameObject("EndPointImage");
				endPointImageGO.transform.SetParent(transform, false);
				endPointImage = endPointImageGO.AddComponent<Image>();
				endPointImage.rectTransform.sizeDelta = new Vector2(20f, 20f);
			}
			else
			{
				endPointImage = _endPointImageGO.GetComponent<Image>();
			}
			#endregion
		}

		private void OnGUI()
		{
			Refresh();
		}

		private void Update()
		{
			// 追従
			if(_targets[0]) {
				startingPointImage.rectTransform.localPosition = WorldToLocalPosition(_targets[0].transform);
			}
			if(_targets[1]) {
				endPointImage.rectTransform.localPosition     = WorldToLocalPosition(_targets[1].transform);
			}
			Refresh();
		}

		public void SetStartingPointWorldPosition(Vector2 worldPosition)
		{
			// While a starting target is assigned, Update moves the image every frame and would
			// overwrite a manual position, so the call is ignored.
			if(_targets[0]) { return; }
			startingPointImage.rectTransform.localPosition = WorldToLocalPosition(worldPosition);
			Refresh();
		}

		public void SetEndPointWorldPosition(Vector2 worldPosition)
		{
			if(_targets[1]) { return; }
			endPointImage.rectTransform.localPosition = WorldToLocalPosition(worldPosition);
			Refresh();
		}

		private void Refresh()
		{
			if (line == null || startingPointImage == null || endPointImage == null)
			{
				Reset();
			}

			startingPointImage.color = color;
			endPointImage.color = color;

			line.startingPoint = (Vector2)startingPointImage.rectTransform.localPosition;
			line.endPoint = (Vector2)endPointImage.rectTransform.localPosition;
			line.color = color;
		}

		private Vector2 WorldToLocalPosition(Transform targetTransform)
		{
			return WorldToLocalPosition((Vector2)targetTransform.position);
		}

		/// <summary>
		/// Returns the point in this object's local space; the input point has z 0 and the result's
		/// z is dropped, as the line works in 2D.
		/// </summary>
		private Vector2 WorldToLocalPosition(Vector2 worldPosition)
		{
			return transform.InverseTransformPoint(worldPosition);
		}
	}
}
