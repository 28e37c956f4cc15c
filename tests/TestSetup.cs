// Shared test setup: one game at a time (the engine stand-in and the scripts keep static state),
// each test on a fresh prefs file with the scripts' static state at its declared defaults.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		Restart();
	}

	public void Dispose()
	{
		Engine.Output = Console.Out;
		File.Delete(PlayerPrefs.path);
	}

	/// <summary>Launches the game again (Intro first) on the same prefs file.</summary>
	protected static void Restart()
	{
		RaceLoader.numberOfRace = 8; RaceLoader.totalLap = 2; RaceLoader.opponent = 0; RaceLoader.difficulty = 0;
		RaceLoader.raceDirection = RaceManager.RD.ReverseDirection; RaceLoader.raceType = RaceManager.RaceType.NormalRace;
		ControllerManager.gas = ControllerManager.brake = ControllerManager.steering = 0; ControllerManager.mute = false;
		SetupsManager.controlType = 0; SetupsManager.controllerOn = false; SetupsManager.brakePower = 500f; SetupsManager.steeringSens = 1f;
		SetupsManager.brakeAssist = SetupsManager.gasAssist = 1f;
		SetupsManager.AiControl = SetupsManager.AutoAccelerate = SetupsManager.driveAssist = false;
		SetupsManager.musicVol = SetupsManager.sfxVol = 1f; SetupsManager.skidmarkMode = SetupsManager.speedType = 0;
		QualitySettings.antiAliasing = 0;
		Time.timeScale = 1;
		Program.Start();
	}

	protected static void Do(params string[] commands) { foreach (string c in commands) Program.Execute(c); }
	/// <summary>An active object of that name is on screen.</summary>
	protected static bool On(string name) { return Program.OnScreen(GameObject.Find(name)); }
	protected static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
	protected static float Value(string slider) { return Get<Slider>(slider).value; }
}
