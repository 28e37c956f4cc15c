/*
 * Writes ControllerManager's steering, gas and brake on every physics step. While controlOn is
 * set it reads the Horizontal and Vertical axes, where Vertical above zero is gas and below zero
 * is brake; when both axes rest it takes the touch buttons instead. Steering is scaled by the
 * steering sensitivity and brake by the brake power that DriveAdjustData hands over. With control
 * off all three values are zero.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class JoystickInputManager : MonoBehaviour
{
	[HideInInspector]
	public bool controlOn;
	[HideInInspector]
	public CarController myCarController;
	[HideInInspector]
	public AiController myAiController;

	[SerializeField] private float steeringSens = 1f;
	[SerializeField] private float brakePower = 1f;

	/// <summary>
	/// The scene's touch controls, or null in a scene without them.
	/// </summary>
	private TouchControlManager touchControl;

	void Start()
	{
		touchControl = FindObjectOfType<TouchControlManager>();
	}

	public void DriveAdjustData(float steeringSens, float brakePower)
	{
		this.steeringSens = steeringSens;
		this.brakePower = brakePower;
	}

	void FixedUpdate()
	{
		if (!controlOn)
		{
			ControllerManager.steering = 0;
			ControllerManager.gas = 0;
			ControllerManager.brake = 0;
			return;
		}

		float steering = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");
		float gas = Mathf.Max(vertical, 0);
		float brake = Mathf.Max(-vertical, 0);

		if (steering == 0 && vertical == 0 && touchControl != null)
		{
			steering = touchControl.steering;
			brake = Mathf.Abs(touchControl.brake);
			// In auto gas mode the gas is full except while the brake slider is held.
			if (touchControl.autoGas)
			{
				gas = touchControl.gasOff ? 0 : 1;
			}
			else
			{
				gas = touchControl.gas;
			}
		}

		ControllerManager.steering = Mathf.Clamp(steering * steeringSens, -1, 1);
		ControllerManager.gas = Mathf.Clamp01(gas);
		// Brake is handed on negative, as the car's footbrake takes it: half brake at a power of
		// 1.5 gives -0.75.
		ControllerManager.brake = -Mathf.Clamp01(brake * brakePower);
	}
}
