/*
 * Turns the object to face the camera every frame, using the main camera when none is assigned,
 * and can optionally pin the object just past that camera's near clip plane.
 */
using UnityEngine;
using System;

namespace Jalriren.Battle.UI
{
    public class CameraBillboard : MonoBehaviour
    {
        public Camera m_Camera;
        public bool PositionInFrontOfCamera = false;
        public float Offset = 0.001f;

        void Awake()
        {
            if (m_Camera == null)
            {
                m_Camera = Camera.main;
            }
        }

        void Start()
        {
        }

        void Update()
        {
            if (PositionInFrontOfCamera)
            {
                var ray = m_Camera.transform.forward;
                ray.Normalize();
                // Placing the object Offset beyond the near clip plane, 0.001 by default, keeps it
                // inside the visible range.
                transform.position = m_Camera.transform.position + (ray * (m_Camera.nearClipPlane + Offset));
            }

            // Looks along the camera's back direction with the camera's up, then turns 180 degrees
            // so the object's forward matches the camera's forward.
            transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.back, m_Camera.transform.rotation * Vector3.up);
            transform.Rotate(0, 180, 0);
        }

    }
}
