/*
 * Holds gas, brake, steering and mute as static fields, shared by every script without an
 * instance.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class ControllerManager
{
	public static float gas= 0;
	public static float brake;
	public static float steering;

	public static bool mute;
}
