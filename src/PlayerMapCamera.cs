/*
 * Defines a component whose Start and Update are both empty.
 */
using UnityEngine;

public class PlayerMapCamera : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
