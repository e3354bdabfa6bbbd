/*
 * Empty marker component; NVObjectManager collects these under the ground as place spots.
 */
using UnityEngine;

namespace Jalriren.SceneController
{
    public class NVPlaceSpot : MonoBehaviour
    {
    }
}
