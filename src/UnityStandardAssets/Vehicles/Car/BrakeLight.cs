/*
 * Shows this object's renderer only while the assigned car's BrakeInput is above zero, checked
 * every frame.
 */
using UnityEngine;
namespace UnityStandardAssets.Vehicles.Car
{
    public class BrakeLight : MonoBehaviour
    {

        public CarController car;
        private Renderer m_Renderer;
        // Use this for initialization
        void Start()
        {
            m_Renderer = GetComponent<Renderer>();
        }

        // Update is called once per frame
        void Update()
        {
            m_Renderer.enabled = car.BrakeInput > 0;
        }
    }
}
