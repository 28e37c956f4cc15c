/*
 * Turns a mudguard about its local vertical axis so it follows the car's current steer angle, on
 * top of the rotation it had at start.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    // Special Mudguard script for mudgaurd rotation
    public class Mudguard : MonoBehaviour
    {
        
        public CarController carController;                 // Reference to actual car controller we are following
        private Quaternion m_OriginalRotation;
        
    // Use this for initialization
    void Start ()
        {
            m_OriginalRotation = transform.localRotation;
        }
        
        
        // Update is called once per frame
        void Update()
        {
            // The turn is rebuilt from the stored start rotation each frame, so it never builds
            // up; a steer angle of 20 gives the start pose turned by 20 degrees.
            transform.localRotation = m_OriginalRotation * Quaternion.Euler(0f, carController.CurrentSteerAngle, 0f);
        }
    }
}
