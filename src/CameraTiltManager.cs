/*
 * Rolls the race camera with the steering while camera tilt is on in the saved settings: full
 * steering to one side leans the camera maxTilt degrees the other way. The roll eases at tiltSpeed
 * and returns to level when tilt is turned off.
 */
using UnityEngine;

public class CameraTiltManager : MonoBehaviour
{
	[SerializeField] private float maxTilt = 10;
	[SerializeField] private float tiltSpeed = 5;

	private bool tiltOn;
	private float tilt;

	void Start()
	{
		CameraTiltMode();
	}

	public void CameraTiltMode()
	{
		tiltOn = PlayerPrefs.GetInt("CameraTilt") > 0;
	}

	void LateUpdate()
	{
		// Once tilt is off and the camera is level again, it is left alone.
		if (!tiltOn && tilt == 0)
		{
			return;
		}

		float target = tiltOn ? -ControllerManager.steering * maxTilt : 0;
		// At the defaults the roll moves up to 50 degrees a second, so a full lean takes 0.2 s.
		tilt = Mathf.MoveTowards(tilt, target, Time.deltaTime * tiltSpeed * maxTilt);
		Vector3 angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(angles.x, angles.y, tilt);
	}
}
