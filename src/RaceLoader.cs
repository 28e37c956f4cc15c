/*
 * Static race settings that outlive scene loads; RaceManager.Awake copies them into the race.
 */
using UnityEngine;

public class RaceLoader  {
	
	
	public static int numberOfRace = 8;
	public static int totalLap  = 2;

	public static int opponent;
	public static int difficulty;  //easy, medium hard

	public static RaceManager.RD raceDirection = RaceManager.RD.ReverseDirection;
	public static RaceManager.RaceType raceType=RaceManager.RaceType.NormalRace;
}
