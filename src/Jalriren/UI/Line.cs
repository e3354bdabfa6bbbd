/*
 * Draws a straight UI line by placing, sizing and rotating this object's RectTransform between two
 * local points. Draw puts the rect at the midpoint, makes its width the thickness and its height
 * the distance, then turns it along the segment. It runs in edit mode as well, on Awake, on every
 * OnGUI call and whenever a point or the points array is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public class Line : MonoBehaviour
	{
		private RectTransform _rectTransform;
		private Image _image;

		[SerializeField]
		private float _thickness = 10f;
	    public float thickness
	    {
	        get
	        {
	            return _thickness;
	        }
	        set
	        {
	            // Zero or negative thickness becomes 10. Unlike the points, setting thickness does
	            // not redraw until the next Draw.
	            if (value <= 0) _thickness = 10;
	            else _thickness = value;
	        }
	    }

		[SerializeField] 
		private Vector2 _startingPoint = new Vector2(-50f, 0f);
		public Vector2 startingPoint
	    {
	        get
	        {
	            return _startingPoint;
	        }
	        set
	        {
	            _startingPoint = value;
	            Draw();
	        }
	    }

		[SerializeField] 
		private Vector2 _endPoint = new Vector2(50f, 0f);
		public Vector2 endPoint
	    {
	        get
	        {
	            return _endPoint;
	        }
	        set
	        {
	            _endPoint = value;
	            Draw();
	        }
	    }

	    public float length
	    {
	        get
	        {
	            return Vector2.Distance(startingPoint, endPoint);
	        }
	    }

	    /// <summary>
	    /// The setter reads elements 0 and 1, so it needs at least two. Each assignment redraws, so
	    /// Draw runs twice.
	    /// </summary>
	    public Vector2[] points
	    {
	        get
	        {
	            return new[] { startingPoint, endPoint };
	        }
	        set
	        {
	            startingPoint = value[0];
	            endPoint = value[1];
	        }
	    }

	    [SerializeField] 
		private Color _color = Color.black;
		public Color color
	    {
	        get
	        {
	            return _color;
	        }
	        set
	        {
	            _color = value;
	            image.color = _color;
	        }
	    }

	    /// <summary>
	    /// Fetched lazily, so it also works in edit mode before Awake has run.
	    /// </summary>
	    private Image image
	    {
	        get
	        {
	            return _image ?? (_image = GetComponent<Image>());
	        }
	    }

	    public RectTransform rectTransform
	    {
	        get
	        {
	            return _rectTransform ?? (_rectTransform = transform as RectTransform);
	        }
	    }

		void Awake() 
		{
			Draw();
		}

		void OnGUI()
		{
			Draw();
		}

	    /// <summary>
	    /// Example with the defaults: start (-50,0) and end (50,0) give position (0,0), size
	    /// (10,100), and an Atan2 of 180°, so the rotation is 90°.
	    /// </summary>
	    private void Draw()
	    {
	        Vector2 pos = (startingPoint + endPoint) / 2;
	        rectTransform.localPosition = pos;
	        rectTransform.sizeDelta = new Vector2(thickness, length);

	        float xDiff = startingPoint.x - endPoint.x;
	        float yDiff = startingPoint.y - endPoint.y;

	        // The rect's length lies along its local y axis while Atan2 measures from the x axis,
	        // hence the 90° subtracted below.
	        float angle = Mathf.Atan2(yDiff, xDiff) * Mathf.Rad2Deg;
	        rectTransform.eulerAngles = new Vector3(0, 0, angle - 90);

	        image.color = color;
	    }
	}
}
