/*
 * Returns a sprite from an inspector-set array by index; an out-of-range type throws.
 */
using UnityEngine;

namespace Jalriren.UI {
	public class SerifPanelImages : MonoBehaviour {

		public Sprite[] serif_panel_list;

		public Sprite GetSerifPanelImage ( int type ) {
			return serif_panel_list[ type ];
		}
	}
	
}
