/*
 * Holds player settings as static fields, readable from any script without an instance.
 */
using UnityEngine;
public class SetupsManager
{ 
	//input system setups
	public static int controlType; //controller type choice
	public static bool controllerOn;

	public static float brakePower= 500f; //max amouth of brake
	public static float steeringSens= 1f; //steering sensitiveness

	public static float brakeAssist= 1f;
	public static float gasAssist= 1f;

	//others
	public static bool AiControl;
	public static bool AutoAccelerate;
	public static bool driveAssist;
	public static float musicVol= 1f;
	public static float sfxVol= 1.0f;
	/// <summary>
	/// WheelEffects draws a wheel's skidmarks only when that wheel's own mode is at most this
	/// value; a setting of 0 allows wheels set to -1 or 0.
	/// </summary>
	public static int skidmarkMode;// 0,-1,1  mode for skidmark 
	public static int speedType; // player speed type choice
}
