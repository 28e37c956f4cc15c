/*
 * Each LateUpdate, moves a minimap icon onto the car that holds myRaceDialogs. The icon grows
 * toward twice its x and y size as the player camera's speedChangeVal rises from 0 to 1. The
 * player's icon sits at height 3 and turns with the car's heading. Other icons keep zero rotation
 * and sit at a height set by their race position.
 */
using UnityEngine;

public class MapIcon : MonoBehaviour
{
	[SerializeField]
	RaceDialogs myRaceDialogs;
	[SerializeField]
	bool playerCar = false;

	[SerializeField]
	Transform iconTrans;
	PlayerCameraManager playerCam;

	Transform carTransform;

	Vector3 maxScale;
	float maxScaleVal = 2;

	Vector3 minScale = Vector3.one;

	void Start ()
	{
		minScale = iconTrans.localScale;
		// z is left unscaled, so only the flat dimensions of the icon grow.
		maxScale = new Vector3 (minScale.x * maxScaleVal, minScale.y * maxScaleVal, minScale.z);
		carTransform = myRaceDialogs.transform;
		playerCam = GameObject.Find ("PlayerCameraController").GetComponent<PlayerCameraManager> ();
	}


	void LateUpdate ()
	{
		if (playerCam) {
			iconTrans.localScale = Vector3.Lerp (minScale, maxScale, playerCam.speedChangeVal);
		}

		if (playerCar) {
			transform.position = new Vector3 (carTransform.position.x, 3.0f, carTransform.position.z);
			transform.rotation = Quaternion.LookRotation (carTransform.forward, transform.up);
			transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, 0);
		} else {
			// The height is 0.3 per race position, so the car in fourth place sits at 1.2 and
			// icons stack in race order.
			transform.position = new Vector3 (carTransform.position.x, 0.3f * myRaceDialogs.racePosition, carTransform.position.z);
			transform.eulerAngles = new Vector3 (0, 0, 0);
		}
	}
}
