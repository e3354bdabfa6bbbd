/*
 * Declares an empty MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

namespace Jalriren.UI {

	public class RadarGraphPartsImage : MonoBehaviour {
	}

}
