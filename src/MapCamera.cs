/*
 * Keeps a top-down camera at a fixed height over the target each LateUpdate. When rotateCamera is
 * set it copies the target's yaw and roll, and otherwise it holds the rotation at zero.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
	public Transform target;
	[SerializeField]
	float height = 30.0f;

	public bool rotateCamera = true;

	void Start ()
	{
	
	}

	void LateUpdate ()
	{
		transform.position = new Vector3 (target.position.x, height, target.position.z);
		if (rotateCamera) {		
			transform.eulerAngles = new Vector3 (0, target.eulerAngles.y, target.eulerAngles.z);
		}

		if (transform.eulerAngles != Vector3.zero && !rotateCamera) {
			transform.eulerAngles = Vector3.zero;
		}
	}
}
