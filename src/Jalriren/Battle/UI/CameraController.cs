/*
 * Orbits the camera around a fixed focus point at (0, 0, -4). Input angles are scaled by 0.15, so
 * an input of 10 turns the camera 1.5 degrees, and the camera is re-aimed at the point after each
 * move.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.Battle.Unit;
using Jalriren.Battle;

namespace Jalriren.Battle.UI
{
    public class CameraController : MonoBehaviour
    {

        private Vector3 focusPos = new Vector3(0, 0, -4);
        private float _movementCoefficient = .15f;

        // Use this for initialization
        void Start()
        {
            this.transform.LookAt(focusPos);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void CameraRotate(Vector3 eulerAngle)
        {
            if (eulerAngle.y != 0)
            {
                // Yaw turns around world up, while pitch turns around the camera's own right axis
                // with x negated.
                this.transform.RotateAround(focusPos, Vector3.up, eulerAngle.y * _movementCoefficient);
            }

            if (eulerAngle.x != 0)
            {
                this.transform.RotateAround(focusPos, this.transform.right, -eulerAngle.x * _movementCoefficient);
            }
            this.transform.LookAt(focusPos);
        }
    }
}
