/*
 * Drives the player's view camera and the minimap camera for a target car set from outside. On the
 * first FixedUpdate with a new target, it parents cameraPositions to the car and applies the saved
 * camera and map modes. In chase mode (0), FixedUpdate moves the rig over the car and eases its
 * rotation toward the car's heading, turning more slowly during fast spins. Update sets how far
 * the camera sits behind the rig from speed changes in modes 0 and 1, and pins it in mode 2. The
 * map camera follows the car and zooms out with speed, and MapIcon reads speedChangeVal.
 */
using UnityEngine;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

public class PlayerCameraManager : MonoBehaviour
{
	[HideInInspector]
	public Transform target;

	[HideInInspector]
	public CarController targetCarController;

	[SerializeField]
	Transform camTransform;

	[SerializeField]
	Transform cameraPositions;
	[SerializeField]
	Transform driverCamPos;
	[SerializeField]
	Transform bumperCamPos;

	[SerializeField]
	Camera mapCamera;
	[SerializeField]
	Transform mapCameraPivot;
	[SerializeField]
	Transform mapIconReference;

	[SerializeField]
	Transform mapIcon;

	[SerializeField]
	[Range (0.1f, 10f)]
	float followModeMoveSpeed = 3.0f;
	[SerializeField]
	[Range (0, 5f)]
	float followModeHeight = 3.0f;

	[SerializeField]
	[Range (0.1f, 2.5f)]
	float followModeMinDistance = 3.0f;
	[SerializeField]
	[Range (2, 10f)]
	float followModeMaxDistance = 3.0f;

	[SerializeField]
	[Range (0, 10f)]
	float followModeTurnSpeed = 1.0f;
	[SerializeField]
	float followModeRollSpeed = 0.2f;
	[SerializeField]
	float followModeSpinTurnLimit = 90;

	/// <summary>
	/// Heading from the previous step, used to measure the spin rate.
	/// </summary>
	float lastFlatAngle;
	float currentTurnAmount;
	float turnSpeedVelocityChange;
	float carSpeed;
	float oldCarSpeed;
	float carSpeedAmount;

	float targetHeight;
	float targetCamDistance;
	[Range (0, 2)]
	public int cameraMode = 0;
	float targetCamDistanceDrive;

	[SerializeField]
	string cameraTrigger;

	[SerializeField]
	[Range (0 , 40f)]
	float mapCameraHeight = 30.0f;
	int mapCamMode = 0;

	[HideInInspector]
	public float speedChangeVal;
	/// <summary>
	/// The up vector stays world up, so the chase camera never rolls with the car.
	/// </summary>
	Vector3 rollUp = Vector3.up;

	void Start ()
	{	
		// The map pivot and icon reference are detached so they move in world space and do not
		// inherit the car's rotation.
		mapIconReference.parent = null;
		mapIconReference.position = new Vector3(0 , 0 , 0 );

		mapIconReference.eulerAngles = new Vector3(0 , 0 , 0 );
		mapCameraPivot.parent = null;

		// A missing key reads as 0, which selects the chase view and a map that turns with the
		// car.
		cameraMode = PlayerPrefs.GetInt ("CameraMode");
		mapCamMode = PlayerPrefs.GetInt ("MapCameraMode");

		targetCamDistance = 2f;
		targetCamDistanceDrive = 0.25f;
	}

	void FixedUpdate ()
	{

		if (Time.deltaTime > 0 && target != null) {
			// For a new target, the first ChangeCameraMode and ChangeMapCameraMode calls only
			// apply the saved modes. The load flags keep them from advancing to the next mode.
			if (target != null && cameraPositions.parent != target) {
				cameraPositions.parent = target;
				cameraPositions.localPosition = Vector3.zero;
				cameraPositions.localEulerAngles = Vector3.zero;
				transform.position = new Vector3 (target.position.x, target.position.y + targetHeight, target.position.z);
				ChangeCameraMode ();
				ChangeMapCameraMode ();
			}

			if (cameraMode == 0) {
				// calculate the current amount that the rotation should be affected by the current spin of the object:
				Vector3 targetForward = target.forward;
				Vector3 upVector = target.up;

				// get the current heading / forward angle around the world y axis;
				float forwardAngle = Mathf.Atan2 (targetForward.x, targetForward.z) * Mathf.Rad2Deg;

				// work out the difference to the previous frame:
				if (followModeSpinTurnLimit > 0) {
					// For example, a heading change of 3 degrees in a 0.02 s step is 150 degrees
					// per second. With a limit of 90, InverseLerp(90, 67.5, 150) gives 0, and any
					// rate at or below 67.5 gives 1.
					float spinSpeed = Mathf.Abs (Mathf.DeltaAngle (lastFlatAngle, forwardAngle)) / Time.deltaTime;
					float targetSpinSpeedAmount = Mathf.InverseLerp (followModeSpinTurnLimit,
						                              followModeSpinTurnLimit * .75f,
						                              spinSpeed);
					// we smoothly interpolate the current speed using SmoothDamp because the rate of spin can be quite
					// erratic which can cause the camera to jerk
					float maxChangeSpeed = currentTurnAmount > targetSpinSpeedAmount ? .1f : 1f;
					// A smoothing time of 0.1 when falling and 1 when rising makes the turn amount
					// drop quickly at the start of a spin and recover slowly.
					currentTurnAmount = Mathf.SmoothDamp (currentTurnAmount, targetSpinSpeedAmount,
						ref turnSpeedVelocityChange, maxChangeSpeed);
				} else {
					currentTurnAmount = 1;
				}

				// The clamp keeps the camera turning at no less than 60% of its rate, even in a
				// hard spin.
				currentTurnAmount = Mathf.Clamp (currentTurnAmount, 0.6f, 1);
				// record the current angle for next frame.
				lastFlatAngle = forwardAngle;

				// MoveTowards with deltaTime limits the climb or drop to 1 unit per second toward
				// the car's height plus followModeHeight.
				targetHeight = Mathf.MoveTowards (transform.position.y, target.position.y + followModeHeight,
					Time.deltaTime);

				// camera position moves towards target position:
				transform.position = new Vector3 (target.position.x, targetHeight, target.position.z);
				// camera's rotation is split into two parts, which can have independend speed settings:
				// rotating towards the target's forward direction (which encompasses its 'yaw' and 'pitch')
				var targetRot = Quaternion.LookRotation (targetForward, rollUp);
				// With a turn speed of 1, a full turn amount and a 0.02 s step, the rig closes 2%
				// of the gap to the car's heading each step.
				transform.rotation = Quaternion.Lerp (transform.rotation, targetRot,
					followModeTurnSpeed * currentTurnAmount * Time.deltaTime);
			}

			// MAP CAMERA

			if (mapCamMode == 0) {
				// In map mode 0 the pivot turns with the car's yaw, so the map rotates and the
				// icon stays fixed.
				mapCameraPivot.position = new Vector3 (target.position.x, mapCameraHeight, target.position.z);
				mapCameraPivot.rotation = Quaternion.LookRotation (target.forward , Vector3.up);
				mapCameraPivot.eulerAngles = new Vector3 (0 , mapCameraPivot.eulerAngles.y , 0);
			} else {
				// In map mode 1 the pivot keeps the rotation set by ChangeMapCameraMode. The icon
				// instead takes the car's yaw around its local z axis, with the sign inverted.
				mapCameraPivot.position = new Vector3 (target.position.x , mapCameraHeight , target.position.z);
				mapIconReference.position = target.position;
				mapIconReference.rotation = Quaternion.LookRotation (target.forward , Vector3.up);
				mapIconReference.eulerAngles = new Vector3 (0 , mapIconReference.eulerAngles.y , 0 );
				mapIcon.localEulerAngles = new Vector3(0 , 0 , -mapIconReference.eulerAngles.y);
			}


			// For example, a car at 75 with a MaxSpeed of 150 gives 0.5, which maps to an
			// orthographic size of 97.5. The size then moves toward that value by at most 50 units
			// per second.
			speedChangeVal = Mathf.Clamp(targetCarController.carSpeed / targetCarController.MaxSpeed , 0 , 1);
			mapCamOrtSize = Mathf.Lerp(65 , 130 , speedChangeVal);
			mapCamera.orthographicSize = Mathf.MoveTowards(mapCamera.orthographicSize , mapCamOrtSize , Time.deltaTime * 50);
		}
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.C) || Input.GetButtonDown(cameraTrigger)) {
			ChangeCameraMode ();
		}

		if (cameraMode == 0) {
			// Seeding from the current speed stops the first frame from adding the whole speed as
			// a change.
			if (oldCarSpeed == 0) {			
				oldCarSpeed = targetCarController.carSpeed;
			}
			carSpeed = targetCarController.carSpeed;
			// The distance builds up from speed changes, so accelerating moves the camera back and
			// braking pulls it in. For example, going from 80 to 82 adds 2, and the result is then
			// held between the min and max distances.
			carSpeedAmount += (carSpeed - oldCarSpeed);
			carSpeedAmount = Mathf.Clamp (carSpeedAmount, followModeMinDistance, followModeMaxDistance);
			// The actual distance eases toward the built-up value at followModeMoveSpeed units per
			// second.
			targetCamDistance = Mathf.MoveTowards(targetCamDistance , carSpeedAmount , Time.deltaTime * followModeMoveSpeed);
			camTransform.localPosition = new Vector3 (0, 0, -targetCamDistance);
			oldCarSpeed = carSpeed;
		}

		if (cameraMode == 1) {
			if (oldCarSpeed == 0) {			
				oldCarSpeed = targetCarController.carSpeed;
			}
			carSpeed = targetCarController.carSpeed;
			// The driver view uses a fifth of each speed change, keeps the result between 0.25 and
			// 0.3, and eases toward it at 1/3 unit per second.
			carSpeedAmount += ((carSpeed - oldCarSpeed) / 5);
			carSpeedAmount = Mathf.Clamp (carSpeedAmount, 0.25f, 0.3f);
			targetCamDistanceDrive = Mathf.MoveTowards(targetCamDistanceDrive , carSpeedAmount , Time.deltaTime / 3);
			// The local y is kept, so only the backward offset follows speed.
			camTransform.localPosition = new Vector3 (0, camTransform.localPosition.y, -targetCamDistanceDrive);
			camTransform.localEulerAngles = Vector3.zero;
			oldCarSpeed = carSpeed;
		}

		if (cameraMode == 2) {
			// In the bumper view the camera sits exactly on its parent every frame.
			camTransform.localPosition = Vector3.zero;
			camTransform.localEulerAngles = Vector3.zero;
		}
	}

	bool loadMapCameraPreference = true;

	float mapCamOrtSize = 65;

	public void ChangeMapCameraMode ()
	{
		// Cycles between modes 0 and 1 and saves the choice for later sessions.
		if (!loadMapCameraPreference) {
			mapCamMode++;
			if (mapCamMode > 1) {
				mapCamMode = 0;
			}
			PlayerPrefs.SetInt ("MapCameraMode", mapCamMode);
		}

		loadMapCameraPreference = false;

		if (mapCamMode == 0) {
			// Clears any rotation on the icon from mode 1, because the map pivot now does the
			// turning.
			mapIcon.eulerAngles = Vector3.zero;
		}

		if (mapCamMode == 1) {
			// Clears the pivot's rotation so the map stays fixed while the icon turns.
			mapCameraPivot.eulerAngles = Vector3.zero;
		}
	}

	bool loadCameraPreference = true;

	public void ChangeCameraMode ()
	{
		// Cycles through modes 0, 1 and 2 and saves the choice.
		if (!loadCameraPreference) {
			cameraMode++;
			if (cameraMode > 2) {
				cameraMode = 0;
			}
			PlayerPrefs.SetInt ("CameraMode", cameraMode);
		}

		loadCameraPreference = false;

		if (cameraMode == 0) {
			// The chase view puts the camera under this rig, moves the rig above the car with the
			// car's rotation, and places the camera followModeMinDistance behind it.
			camTransform.parent = transform;
			transform.position = new Vector3 (target.position.x, target.position.y + followModeHeight, target.position.z);
			transform.rotation = target.rotation;
			camTransform.localPosition = new Vector3 (0, 0, -followModeMinDistance);
			camTransform.localEulerAngles = Vector3.zero;
		}
		if (cameraMode == 1) {
			camTransform.parent = driverCamPos;
			camTransform.localPosition = new Vector3 (0, 0, -0.25f);
			camTransform.localEulerAngles = Vector3.zero;
		}

		if (cameraMode == 2) {
			// Update then sets the camera's local position and rotation to zero each frame in this
			// mode.
			camTransform.parent = bumperCamPos;
			camTransform.localPosition = Vector3.zero;
			camTransform.localEulerAngles = Vector3.zero;
		}
	}
}
