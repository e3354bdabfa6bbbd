/*
 * Animates and draws one radar wedge. SetParameters stores the target corners and colours, and
 * Update moves both outer corners linearly toward them over 0.13 s, rebuilding the triangle mesh
 * and the outline each frame. When the time runs out, the corners snap to their targets and Update
 * stops drawing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.UI {
	public class RadarGraphParts : MonoBehaviour {

		const float TRANSFORM_SEC = 0.13f;

		private Color _graphColor = Color.clear;
        private Color _outLineColor = Color.clear;

		private CanvasRenderer _canvasRenderer;
        private Line _outLine;

        /// <summary>
        /// Looked up once from the child named Triangle and then cached.
        /// </summary>
        CanvasRenderer canvasRenderer{
			get{
				if(_canvasRenderer == null){ _canvasRenderer = transform.FindDeep("Triangle").GetComponent<CanvasRenderer>(); }
				return _canvasRenderer;
			}
		}

        Line outLine{
			get{
				if(_outLine == null){ _outLine = transform.FindDeep("Line").GetComponent<Line>(); }
				return _outLine;
			}
		}

		private float _x1,  _vx1, _y1, _vy1;
		private float _x2,  _vx2, _y2, _vy2;
		private float _endX1, _endY1, _endX2, _endY2;
		private float _countTime = 0; 

		public void SetParameters( float X1, float Y1, float X2, float Y2, Color graphColor, Color outlineColor ){
			_endX1 = X1; 
			_endY1 = Y1; 
			_endX2 = X2; 
			_endY2 = Y2;
			_graphColor = graphColor;
			_outLineColor = outlineColor;
			_countTime = 0;

			// Speeds are measured from the current corner, so a retarget during an animation
			// starts from where the corner is; moving x from 0 to 0.26 gives 2 units per second.
			_vx1 = ( X1 - _x1 ) / TRANSFORM_SEC;
			_vy1 = ( Y1 - _y1 ) / TRANSFORM_SEC;
			_vx2 = ( X2 - _x2 ) / TRANSFORM_SEC;
			_vy2 = ( Y2 - _y2 ) / TRANSFORM_SEC;
		}

		void Update () {
			if( _countTime < TRANSFORM_SEC ){

				_x1 += _vx1 * Time.deltaTime;
				_y1 += _vy1 * Time.deltaTime;

				_x2 += _vx2 * Time.deltaTime;
				_y2 += _vy2 * Time.deltaTime;

				_countTime += Time.deltaTime;
				// The last frame's step can overshoot, so the corners are set exactly to their
				// targets.
				if( _countTime >= TRANSFORM_SEC ){
					_x1 = _endX1;
					_y1 = _endY1;
					_x2 = _endX2;
					_y2 = _endY2;
				}
			} else {
				return;
			}

			// Two of the four vertices sit at the origin, so the quad collapses into a triangle
			// from the centre to both corners; every UV is zero.
			var vertices1 = new List<UIVertex>();
			UIVertex uiVertex = UIVertex.simpleVert;
			uiVertex.color = _graphColor;

			Vector4 uv = Vector4.zero;
			uiVertex.position = new Vector3(0, 0, 0);
			uiVertex.uv0 = new Vector2(uv.x, uv.y);
			uiVertex.color = _graphColor;
			vertices1.Add(uiVertex);

			uiVertex.position = new Vector3(0, 0, 0);
			uiVertex.uv0 = new Vector2(uv.x, uv.w);
			uiVertex.color = _graphColor;
			vertices1.Add(uiVertex);

			uiVertex.position = new Vector3(_x1, _y1, 0);
			uiVertex.uv0 = new Vector2(uv.z, uv.w);
			uiVertex.color = _graphColor;
			vertices1.Add(uiVertex);

			uiVertex.position = new Vector3(_x2, _y2, 0);
			uiVertex.uv0 = new Vector2(uv.z, uv.y);
			uiVertex.color = _graphColor;
			vertices1.Add(uiVertex);

			canvasRenderer.SetAlpha(0.5f);
			canvasRenderer.SetVertices(vertices1);

			outLine.color = _outLineColor;
            outLine.startingPoint = new Vector2(_x1, _y1);
            outLine.endPoint = new Vector2(_x2, _y2);
		}

	}

}
