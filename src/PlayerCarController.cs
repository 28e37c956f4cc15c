/*
 * Each physics step passes ControllerManager's static steering, gas and brake values to the
 * CarController found on this object.
 */
using UnityStandardAssets.Vehicles.Car;
using UnityEngine;

public class PlayerCarController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, before the first FixedUpdate uses it.
	/// </summary>
	private CarController controller;

	// Use this for initialization
	private void Start()
	{
		controller = GetComponent<CarController>(); //get the reference to the CarController class
	}
		
	public void FixedUpdate()
	{
		controller.Move(ControllerManager.steering, ControllerManager.gas, ControllerManager.brake, 0f); // control the car
	}
}
