/*
 * Draws a radar chart from integer stats by keeping one cloned wedge per stat under this
 * transform. Wedge i spans the centre and the points of stats i and i+1, and its RadarGraphParts
 * animates to those points. Clones are reused while the stat count stays the same and are rebuilt
 * when it changes.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;

namespace Jalriren.UI {
	public class RadarGraph : MonoBehaviour {

		public const int STATUS_TYPE_BASE = 0;
		public const int STATUS_TYPE_OFFENSE_OR_DEFENSE = 1;
		public const int STATUS_TYPE_NONE = 2;

		public Transform _radarParts;
		private List<Transform> _radarPartsList = new List<Transform>();
		private static float GRAPH_RADIUS = 1.5f;

		public void UpdateRadarParts( int[] parameters, Color graphColor, Color outLineColor ){
			int num = parameters.Length;
			// A changed stat count destroys every wedge, so the loop below rebuilds the list from
			// empty.
			if( _radarPartsList.Count != num ){ RemoveAllParts(); }

			for(int i = 0; i < num; i++) {

				float maxValue1 = GetMaxValue(i);
				// The last stat pairs with stat 0 to close the polygon; with 5 stats, wedge 4
				// joins stat 4 and stat 0.
				float maxValue2 = (i != num - 1) ? GetMaxValue(i + 1) : GetMaxValue(0);

				int param1 = parameters[i];
				int param2 = (i != num - 1) ? parameters[i + 1] : parameters[0];

				// Stat 0 sits at 90 degrees, straight up, and each following stat is 360/num
				// further counterclockwise; with 6 stats, stat 1 is at 150 degrees.
				float radian1 = ((360.0f / num) * i + 90.0f) * Mathf.Deg2Rad;
				float radian2 = radian1 + (360.0f / num) * Mathf.Deg2Rad;

				// Each point lies on its axis at GRAPH_RADIUS scaled by value/max; a stat of 300
				// against 600 places the point 0.75 from the centre.
				float X1 = GRAPH_RADIUS * Mathf.Cos(radian1) * (param1 / maxValue1);
        		float Y1 = GRAPH_RADIUS * Mathf.Sin(radian1) * (param1 / maxValue1);
				float X2 = GRAPH_RADIUS * Mathf.Cos(radian2) * (param2 / maxValue2);
				float Y2 = GRAPH_RADIUS * Mathf.Sin(radian2) * (param2 / maxValue2);

				if( _radarPartsList.Count != num ){
					Transform partsClone = Instantiate(_radarParts) as Transform;
					RadarGraphParts partsComponent = partsClone.GetComponent<RadarGraphParts>();
					partsClone.SetParent(this.transform);
					partsClone.localPosition = Vector3.zero;
					_radarPartsList.Add(partsClone);

					partsComponent.SetParameters( X1, Y1, X2, Y2, graphColor, outLineColor );
				} else {
					RadarGraphParts partsComponent = _radarPartsList[i].GetComponent<RadarGraphParts>();
					partsComponent.SetParameters( X1, Y1, X2, Y2, graphColor, outLineColor );
				}

			}
		}

		public void RemoveAllParts(){
			for(int i = 0; i < _radarPartsList.Count; i++) {
				if(_radarPartsList[i].gameObject == null) continue;
				Destroy(_radarPartsList[i].gameObject);
			}
			_radarPartsList.Clear();
		}

		public void SetStatusType(int type) {
			GameObject objectBase = transform.FindDeep("StatusTypeBase", true);
			GameObject objectOffenseOrDefense = transform.FindDeep("StatusTypeOffenseOrDefense", true);
			if(objectBase == null || objectOffenseOrDefense == null) return;
			if(type == STATUS_TYPE_BASE) {
				objectBase.SetActive(true);
				objectOffenseOrDefense.SetActive(false);
			} else if(type == STATUS_TYPE_OFFENSE_OR_DEFENSE) {
				objectBase.SetActive(false);
				objectOffenseOrDefense.SetActive(true);
			} else {
				objectBase.SetActive(false);
				objectOffenseOrDefense.SetActive(false);
			}
		}

		/// <summary>
		/// Returns 600 for every index, so all axes share one scale.
		/// </summary>
		private float GetMaxValue(int index) {
			return (float)(200 * 3);
		}

	}

}
