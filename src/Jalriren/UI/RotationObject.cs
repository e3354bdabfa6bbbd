/*
 * Spins the object about Z at _rotationDegreePerSec scaled by frame time; the default of 90 turns
 * a quarter circle each second.
 */
using UnityEngine;

namespace Jalriren.UI {
    public class RotationObject : MonoBehaviour {
        [SerializeField] private float _rotationDegreePerSec = 90;

        void Update() {
            this.transform.Rotate(new Vector3(0, 0, _rotationDegreePerSec * Time.deltaTime));
        }
    }

}
