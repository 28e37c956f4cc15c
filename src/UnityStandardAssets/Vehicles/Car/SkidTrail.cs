/*
 * Checks the trail once every frame, starting one frame after it is created. When its parent no
 * longer has a parent of its own, it schedules the trail's destruction m_PersistTime seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class SkidTrail : MonoBehaviour
    {
        // Component used to keep track of skidmarks on the ground
        [SerializeField] private float m_PersistTime;    // The time that the skidmarks will stay in the world

       
        // Use this for initialization
        private IEnumerator Start()
        {
            while (true)
            {
                // Yielding before the check means the first test runs on the frame after Start,
                // not during it.
                yield return null; // waits first
                if (transform.parent.parent == null)
                {
                    Destroy(gameObject, m_PersistTime);
                }
            }
        }
    }
}
