/*
 * Moves this part each frame by the same local offset its wheel has moved from the wheel's
 * starting position, so the part tracks suspension travel.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    
    public class Suspension : MonoBehaviour
    {
	    public GameObject wheel;
	    private  Vector3 m_TargetOriginalPosition;
	    
	    
	    private  Vector3 m_Origin;
        // Use this for initialization
        private void Start()
        {
            m_TargetOriginalPosition = wheel.transform.localPosition;
            m_Origin = transform.localPosition;

        }
        
        // Update is called once per frame
        private void Update()
        {
	        // For example, if the wheel started at local y 0.3 and is now at 0.2, the offset is
	        // -0.1 and this part sits 0.1 below its own start.
	        transform.localPosition = m_Origin + (wheel.transform.localPosition - m_TargetOriginalPosition);
        }

    }
}
