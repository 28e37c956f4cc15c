/*
 * Each frame, moves the object tagged "GameMusic" to this object's position and rotation, so the
 * music follows it.
 */
using UnityEngine;

public class MusicParentManager : MonoBehaviour
{
	Transform musicTrans;

	void Start ()
	{
		musicTrans = GameObject.FindGameObjectWithTag ("GameMusic").transform;
	}

	void Update ()
	{
		musicTrans.position = transform.position;
		musicTrans.rotation = transform.rotation;
	}
}
