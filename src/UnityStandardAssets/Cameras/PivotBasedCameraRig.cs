/*
 * Takes the main camera at wake-up and uses its parent as the pivot, giving derived rigs the
 * camera and pivot transforms they move while following a target.
 */
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCameraRig : AbstractTargetFollower
    {
        // This script is designed to be placed on the root object of a camera rig,
        // comprising 3 gameobjects, each parented to the next:

        // 	Camera Rig
        // 		Pivot
        // 			Camera

        protected Transform m_Cam; // the transform of the camera
        protected Transform m_Pivot; // the point at which the camera pivots around
        protected Vector3 m_LastTargetPosition;


        protected virtual void Awake()
        {
            // use the main camera, its parent is the pivot
            m_Cam = Camera.main.transform;
            // The main camera must sit under the pivot; with no parent, m_Pivot is null.
            m_Pivot = m_Cam.parent;
        }
    }
}
