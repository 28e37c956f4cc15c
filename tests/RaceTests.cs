// The race as a player meets it, on the SingleRace scene the example builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static RaceManager;
using Obj = UnityEngine.Object;

/// <summary>
/// Each fact drives the real game scripts one fixed step at a time through Engine and text commands
/// sent with Do. It then checks scene objects, HUD labels, static controller values and saved
/// prefs.
/// </summary>
public class RaceTests : GameTest
{
	/// <summary>
	/// These references are filled by Found and belong to one loaded scene. After any reload or
	/// restart, Found must run again, or the references keep pointing at the previous scene's
	/// objects.
	/// </summary>
	RaceManager rm;
	GameObject player;
	AiController pai;
	CarController pcar;
	RaceDialogs me;
	JoystickInputManager input;

	/// <summary>
	/// Starts a race straight from the loader's statics without going through the menu. The fixed
	/// seed keeps runs repeatable.
	/// </summary>
	void Race(int opponents, int laps, RD dir = RD.NormalDirection, RaceType type = RaceType.NormalRace)
	{
		UnityEngine.Random.InitState(7);
		// The loader statics must be set before LoadScene, because the scene reads them when it
		// loads.
		RaceLoader.numberOfRace = 1; RaceLoader.totalLap = laps; RaceLoader.opponent = opponents; RaceLoader.raceDirection = dir; RaceLoader.raceType = type;
		Engine.LoadScene("SingleRace");
		// One frame is stepped first so that Found looks in the newly loaded scene.
		Engine.Step();
		Found();
	}
	/// <summary>
	/// Caches the race manager, the player car and its components, and the input manager that sits
	/// on the race manager.
	/// </summary>
	void Found()
	{
		rm = Obj.FindObjectOfType<RaceManager>(); player = rm.playerCar;
		pai = player.GetComponent<AiController>(); pcar = player.GetComponent<CarController>();
		me = player.GetComponent<RaceDialogs>(); input = rm.GetComponent<JoystickInputManager>();
	}
	/// <summary>
	/// The player car also carries an AiController, which Steer uses, so it is filtered out to
	/// leave only the opponents.
	/// </summary>
	AiController[] Ais() { return Obj.FindObjectsOfType<AiController>().Where(a => a.gameObject != player).ToArray(); }
	// The player's own AI steering, gas and brake fed through the input axes.
	bool Steer() { Input.SetAxis("Horizontal", pai.steer); Input.SetAxis("Vertical", pai.gas - pai.brake); return true; }
	/// <summary>
	/// Each step, the player's AI output is copied to the input axes, and then the optional
	/// per-step check runs.
	/// </summary>
	void Drive(float seconds, Action each = null) { Run(seconds, () => { Steer(); each?.Invoke(); }); }
	/// <summary>
	/// Each step stands for 0.02 s, and Math.Round absorbs float error. For example, 1.6 s gives 80
	/// steps and 0.5 s gives 25.
	/// </summary>
	static void Run(float seconds, Action each) { for (int i = 0; i < Math.Round(seconds / 0.02f); i++) { Engine.Step(); each(); } }
	/// <summary>
	/// done is tested before every step, for at most seconds/0.02 steps, and once more at the end
	/// for the result. A done with side effects, such as Steer, therefore also acts on the frames
	/// it waits through. For example, 7 s allows up to 350 steps.
	/// </summary>
	static bool Until(Func<bool> done, float seconds) { for (int i = 0; i < seconds / 0.02f && !done(); i++) Engine.Step(); return done(); }
	/// <summary>
	/// DeltaAngle wraps around 360, so 359 against 1 counts as 2 degrees apart and passes.
	/// </summary>
	static void Ang(float angle, float other) { Assert.InRange(Mathf.DeltaAngle(angle, other), -2f, 2f); }
	/// <summary>
	/// Parses "mm:ss.ff" using the invariant culture, so '.' is always the decimal point. For
	/// example, "00:47.31" gives 0*60 + 47.31 = 47.31.
	/// </summary>
	static float Secs(string t) { return int.Parse(t.Substring(0, 2)) * 60 + float.Parse(t.Substring(3), System.Globalization.CultureInfo.InvariantCulture); }
	// On screen: active, and not parked below the screen by a menu group.
	static GameObject Shown(string name) { GameObject g = GameObject.Find(name); return g != null && g.transform.position.y > -500 ? g : null; }
	static bool Up(string name) { return Shown(name) != null; }
	/// <summary>
	/// A hidden or missing label gives null, so comparing against a text also fails while the label
	/// is off screen.
	/// </summary>
	static string Txt(string name) { return Shown(name)?.GetComponent<Text>().text; }
	/// <summary>
	/// Samples the circuit every 2 units from distance 0 and returns the nearest sample with its
	/// distance on the ground plane. The int cast comes before the halving, so a length of 508.x
	/// gives 254 samples at 0, 2, … 506.
	/// </summary>
	static (WaypointCircuit.RoutePoint point, float off) Near(Vector3 p)
	{
		WaypointCircuit c = Obj.FindObjectOfType<WaypointCircuit>();
		return Enumerable.Range(0, (int)c.trackLenght / 2).Select(d => c.GetRoutePoint(d * 2)).Select(r => (r, Vector2.Distance(Flat(r.position), Flat(p)))).MinBy(x => x.Item2);
	}
	static float Off(Vector3 p) { return Near(p).off; }
	static Vector2 Flat(Vector3 v) { return new Vector2(v.x, v.z); }
	/// <summary>
	/// The half-second runs give the pause and settings menus time to come up before the next
	/// click.
	/// </summary>
	static void SettingsOn() { Do("button Pause", "run 0.5", "click SettingsButton", "run 0.5"); }
	/// <summary>
	/// The final second covers the delay after Resume before time runs again; the pause test shows
	/// time still stopped at 0.7 s and running by 0.9 s.
	/// </summary>
	static void SettingsOff() { Do("click SettingsBackButton", "run 0.5", "click ResumeButton", "run 1"); }
	static void Settings(params string[] commands) { SettingsOn(); Do(commands); SettingsOff(); }

	/// <summary>
	/// Enters through the menu with 2 opponents and 1 lap, then checks the track length log line,
	/// the grid layout and the timing of the countdown.
	/// </summary>
	[Fact]
	public void GridTrackLengthAndCountdown()
	{
		var output = new StringWriter();
		Engine.Output = output;
		Do("run 9", "click SingleRaceButton", "run 1", "slide OpponentSlider 2", "slide LapSlider 1", "click StartButton");
		// The intro and the menu run first, so up to 20 s is allowed for the race scene to load.
		Assert.True(Until(() => Application.loadedLevelName == "SingleRace", 20));
		float t0 = Time.time;
		Engine.Step();
		Found();
		// The text is matched as the game logs it, spelling included.
		Assert.Contains("Track Lenght = 508.", output.ToString());
		RaceDialogs[] cars = Obj.FindObjectsOfType<RaceDialogs>();
		Assert.Equal(3, cars.Length);
		foreach (RaceDialogs r in cars)
		{
			Vector3 p = r.transform.position;
			// Every car sits in a small box on the start straight and faces +x.
			Assert.True(p.x > -35 && p.x < -5 && Math.Abs(p.z) < 3 && r.transform.forward.x > 0.99f);
			// Every opponent is at least 5 units further along x than the player, which is why the
			// player starts in 3rd.
			Assert.True(r == me || p.x > player.transform.position.x + 5);
		}
		Engine.Step();
		Assert.Equal(3, me.racePosition);
		Do("axis Vertical 1");
		var seen = new List<string>();
		float startAt = 0;
		Run(7, () =>
		{
			string t = Txt("NewLapText");
			// Only changes of text are recorded, so a label held for many frames adds one entry.
			if (t != null && (seen.Count == 0 || seen.Last() != t)) seen.Add(t);
			if (t == "1") { Assert.False(input.controlOn); Assert.All(Ais(), a => Assert.False(a.driveOn)); Assert.Equal(0, pcar.carSpeed); }
			if (t == "START" && startAt == 0) { startAt = Time.time - t0; Assert.True(input.controlOn); }
		});
		Assert.Equal(new[] { "3", "2", "1", "START" }, seen);
		// START appears about 6 s after load.
		Assert.InRange(startAt, 5.9f, 6.2f);
		Assert.True(input.controlOn);
		Assert.Equal("3", Txt("Racers"));
		Assert.All(Ais(), a => Assert.True(a.driveOn && a.GetComponent<CarController>().carSpeed > 5));
		Assert.True(pcar.carSpeed > 5);
	}

	/// <summary>
	/// Runs once in each direction to check stuck-car resets and the AI keeping to the route, then
	/// a second part where the player blocks the track.
	/// </summary>
	[Fact]
	public void AiFollowsRouteBothWaysBrakesReversesAndIsReset()
	{
		foreach (RD dir in new[] { RD.NormalDirection, RD.ReverseDirection })
		{
			Race(2, 2, dir);
			AiController[] ais = Ais();
			// The second opponent found is the one disabled: flipped over in the normal direction,
			// or lifted 5 units in reverse.
			AiController stuck = ais[1];
			Vector3 stuckAt = stuck.transform.position;
			if (dir == RD.NormalDirection) stuck.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward) * stuck.transform.rotation;
			else stuck.transform.position += Vector3.up * 5;
			// Upside down: reset after 3 s; hung in the air (no progress): after 15 s.
			float resetAfter = dir == RD.NormalDirection ? 3 : 15;
			// Half a second before the reset is due, the car must still be upside down or in the
			// air.
			Engine.Run(resetAfter - 0.5f);
			Assert.True(stuck.transform.position.y > 1 || stuck.transform.up.y < 0);
			Engine.Run(1);
			// A second later it must be back upright on the ground.
			Assert.True(stuck.transform.up.y > 0.99f && stuck.transform.position.y < 0.5f);
			// The reset puts the car back within 3.5 units of the route, and not exactly where it
			// was before.
			Assert.True(Off(stuck.transform.position) < 3.5f && Vector3.Distance(stuck.transform.position, stuckAt) > 0.5f);
			float[] start = ais.Select(a => a.ProgressData).ToArray();
			float off = 0, brake = 0;
			int frame = 0;
			// Distance from the route is sampled only every 10th frame because Near scans the
			// whole circuit; brake is sampled every frame.
			Assert.True(Until(() =>
			{
				if (++frame % 10 == 0) off = Math.Max(off, ais.Max(a => Off(a.transform.position)));
				brake = Math.Max(brake, ais.Max(a => a.brake));
				return ais.All(a => a.GetComponent<RaceDialogs>().currentLap == 2);
			}, 45));
			Assert.InRange(off, 0f, 10f);
			Assert.True(brake > 0);
			// Each opponent must gain more than 450 progress in this wait, most of one lap of the
			// 508-unit circuit.
			for (int i = 0; i < ais.Length; i++) Assert.True(ais[i].ProgressData > start[i] + 450);
		}
		// The player turns across the start straight and waits there: the first AI car to reach it
		// stops against it, backs away and races on; every AI car finishes its three laps.
		Restart();
		// This race is entered through the menu with 3 opponents and 3 laps.
		Do("run 8", "click SingleRaceButton", "run 1", "slide OpponentSlider 3", "slide LapSlider 3", "click StartButton", "run 16");
		Settings("slide SteeringSensSlider 2");
		Do("run 5", "axis Vertical 0.3", "run 6", "axis Vertical 0", "run 9", "axis Horizontal 1", "run 3", "axis Horizontal 0");
		// The menu loaded a new scene, so the cached references must be refreshed.
		Found();
		Vector3 parked = player.transform.position;
		AiController hit = null;
		// hit is assigned inside the condition, so after the wait it holds the first opponent
		// found reversing.
		Assert.True(Until(() => (hit = Ais().FirstOrDefault(a => a.crashReverseMode)) != null, 20));
		Vector3 stop = hit.transform.position, forward = hit.transform.forward;
		// The stopped car is within 2.5 units of the parked player, with the player more than 1
		// unit ahead along its heading.
		Assert.True(Vector3.Distance(stop, parked) < 2.5f && Vector3.Dot(parked - stop, forward) > 1);
		Engine.Run(0.5f);
		// Half a second later it has moved more than 0.3 units backward along that same heading.
		Assert.True(Vector3.Dot(hit.transform.position - stop, forward) < -0.3f);
		// Progress past 3 × the track length means all three laps are complete.
		Assert.True(Until(() => Ais().All(a => a.GetComponent<RaceDialogs>().raceProgressData > 3 * rm.trackLenght), 60));
	}

	/// <summary>
	/// Covers keyboard axes, the on-screen touch buttons, the R reset and settings, in a race with
	/// no opponents.
	/// </summary>
	[Fact]
	public void AxesTouchResetAndSettingsDriveThePlayer()
	{
		Race(0, 1);
		Vector3 grid = player.transform.position;
		Do("axis Vertical 1", "run 5.5");
		// After 5.5 s the countdown still holds the car exactly on its grid spot.
		Assert.Equal(grid, player.transform.position);
		Do("run 2");
		Assert.True(pcar.carSpeed > 15 && player.transform.position.x > grid.x + 5);
		Assert.Equal(1, ControllerManager.gas);
		Do("axis Horizontal 0.4", "run 0.5");
		// At the default sensitivity, an axis of 0.4 becomes steering 0.2.
		Assert.Equal(0.2f, ControllerManager.steering, 3);
		Assert.True(player.transform.forward.z < -0.2f);
		Do("axis Horizontal 0", "axis Vertical -0.5", "run 0.1");
		Assert.Equal(-0.15f, ControllerManager.brake, 3);
		Do("axis Vertical 0", "run 1");
		float speed = pcar.carSpeed;
		Do("touch GasButton 1150 250", "run 1");
		Assert.Equal(1, ControllerManager.gas);
		Assert.True(pcar.carSpeed > speed + 5);
		Vector3 heading = player.transform.forward;
		Do("touch SteerButton 300 150", "run 0.5");
		Assert.Equal(0.5f, ControllerManager.steering, 3);
		Assert.True(Vector3.Angle(heading, player.transform.forward) > 20);
		Do("release SteerButton", "release GasButton", "run 0.5");
		Assert.Equal(0, ControllerManager.steering);
		Assert.Equal(0, ControllerManager.gas);
		var near = Near(player.transform.position);
		// Before the reset the car is pointing well off the route's direction.
		Assert.True(Math.Abs(Vector3.Dot(player.transform.forward, near.point.direction)) < 0.95f);
		Do("key R");
		near = Near(player.transform.position);
		// The R reset stops the car and lines it up with the route direction.
		Assert.True(pcar.carSpeed < 0.5f && Vector3.Dot(player.transform.forward, near.point.direction) > 0.99f);
		// The reset places the car between 2.5 and 3.6 units from the sampled route line.
		Assert.InRange(near.off, 2.5f, 3.6f);
		Settings("slide SteeringSensSlider 2", "slide BrakePowerSlider 1");
		Assert.Equal(2, PlayerPrefs.GetFloat("SteeringSens"));
		Do("axis Horizontal 0.4", "axis Vertical -0.5", "run 0.1");
		Assert.Equal(0.8f, ControllerManager.steering, 3);
		Assert.Equal(-0.5f, ControllerManager.brake, 3);
	}

	/// <summary>
	/// Runs one opponent over two laps to check the lap HUD, position changes, the best lap saved
	/// to prefs and the finish panel, then a reverse race for the wrong-way sign.
	/// </summary>
	[Fact]
	public void LapsTimesPositionsBestLapFinishReverse()
	{
		Race(1, 2);
		var positions = new HashSet<string>();
		string lapText = null;
		Assert.True(Until(() => Txt("NewLapText") == "START", 7));
		Drive(4, () => positions.Add(Txt("Position")));
		Assert.Equal("1", Txt("Lap"));
		Assert.Equal("2", Txt("TotalLaps"));
		// The Lap label is recorded while FINAL LAP shows, and it must already read 2 by then.
		Drive(30, () => { positions.Add(Txt("Position")); if (Txt("NewLapText") == "FINAL LAP") lapText = Txt("Lap"); });
		Assert.Equal("2", lapText);
		Assert.Equal(new[] { "1", "2" }, positions.Where(p => p != null).OrderBy(p => p));
		string lap1 = Txt("OldLapTime");
		Assert.Matches(@"^00:2\d\.\d\d$", lap1);
		// The first completed lap has no earlier lap to compare against, so the gap shows as
		// -00:00.
		Assert.Equal("-00:00", Txt("LapTimeGap"));
		Assert.True(me.lapTime < 12);
		float best = PlayerPrefs.GetFloat(rm.raceName + "BestLap");
		Assert.InRange(best, 20f, 26f);
		Assert.Equal("raceName1NormalDirection", rm.raceName);
		string raceTime = null;
		// Steer returns true so it can sit in the condition and keep the player driving. The race
		// time keeps its last shown value in case the label hides at the finish.
		Assert.True(Until(() => { raceTime = Txt("RaceTime") ?? raceTime; return Steer() && Txt("NewLapText") == "FINISH"; }, 30));
		Assert.False(input.controlOn);
		Assert.Matches(@"^00:4\d\.\d\d$", raceTime);
		Assert.Matches(@"^[+-]00\.\d\d$", Txt("LapTimeGap"));
		Engine.Run(6);
		Assert.Equal(me.racePosition.ToString(), Txt("FinishPosition"));
		Assert.Equal(me.racePosition == 1 ? "st" : "nd", Txt("FinishPositionSuffix"));
		Assert.Equal("2", Txt("FinishRacers"));
		// The finish panel time may be up to 0.05 s below the last race time shown on the HUD.
		Assert.InRange(Secs(Txt("FinishRaceTime")), Secs(raceTime) - 0.05f, Secs(raceTime));
		Assert.Equal(lap1, Txt("FinishLap1Time"));
		// The stored best is the lower of the lap 1 best and the lap 2 time.
		Assert.Equal(Math.Min(best, me.allLapTimes[1]), PlayerPrefs.GetFloat(rm.raceName + "BestLap"), 3);

		// Reverse race: wrong-way sign when turned round; laps count.
		Race(0, 1, RD.ReverseDirection);
		Assert.True(Until(() => Txt("NewLapText") == "START", 7));
		Assert.False(Up("WrongWay"));
		// The car turns until it faces +x, the heading of the normal-direction grid, which is the
		// wrong way in this race.
		Do("axis Vertical 0.5", "axis Horizontal 1");
		bool wrong = false;
		Assert.True(Until(() => player.transform.forward.x > 0.9f, 5));
		Do("axis Vertical 0", "axis Horizontal 0");
		// Up is sampled on every one of the 80 steps, because the sign only needs to appear at
		// some point.
		Run(1.6f, () => wrong |= Up("WrongWay"));
		Assert.True(wrong);
		// The player's AI steers it back around, and the sign is expected to be gone once lap 1
		// shows.
		Assert.True(Until(() => Steer() && Txt("Lap") == "1", 10));
		Assert.False(Up("WrongWay"));
		Drive(24);
		Assert.Equal("FINISH", Txt("NewLapText"));
		// Reverse races save their best lap under their own direction key.
		Assert.True(PlayerPrefs.GetFloat("raceName1ReverseDirectionBestLap") > 20);
	}

	[Fact]
	public void KnockoutDontLastAndTimeTrial()
	{
		// Knockout: a car stuck at the start is last when the others end lap 1, and is out.
		Race(2, 3, RD.NormalDirection, RaceType.KnockoutRace);
		// The opponent lifted 5 units makes no progress, so it stays last.
		RaceDialogs stuck = Ais()[1].GetComponent<RaceDialogs>();
		stuck.transform.position += Vector3.up * 5;
		Drive(20);
		Assert.Equal("3", Txt("Racers"));
		// A destroyed Unity object compares equal to null, so this waits for the stuck car to be
		// removed.
		Assert.True(Until(() => Steer() && stuck == null, 20));
		Assert.Equal(2, me.currentLap);
		// The extra step lets the destroyed object leave the scene before the count.
		Engine.Step();
		Assert.Single(Ais());
		Assert.Equal("2", Txt("Racers"));
		Assert.True(input.controlOn);

		// Don't-last: when the 20 s timer runs out the last car (the player) is out.
		Race(2, 3, RD.NormalDirection, RaceType.DontLastRace);
		// Waits until the timer is on screen and has started counting down from 20.
		Assert.True(Until(() => Steer() && Txt("DontLastTimer") != "20.00" && Txt("DontLastTimer") != null, 12));
		Drive(18.5f);
		Assert.InRange(rm.dontLastTimer, 0.5f, 2f);
		Assert.Equal(rm.dontLastTimer.ToString("00.00"), Txt("DontLastTimer"));
		// The player is in 3rd and last place, so the player is the car that goes out when the
		// timer ends.
		Assert.Equal(3, me.racePosition);
		Drive(2);
		Assert.Equal("RACE OVER", Txt("NewLapText"));
		Assert.False(input.controlOn);
		// Unlike knockout, all three cars remain in the scene.
		Assert.Equal(3, Obj.FindObjectsOfType<RaceDialogs>().Length);

		// Time trial from the menu: five laps alone, a lap sign per lap.
		Restart();
		// Moving the race mode slider to -1 selects the time trial.
		Do("run 9", "click SingleRaceButton", "run 1", "slide RaceModeSlider -1", "click StartButton");
		Assert.True(Until(() => Application.loadedLevelName == "SingleRace", 20));
		Engine.Step();
		Found();
		Assert.Empty(Ais());
		Assert.True(Until(() => Txt("NewLapText") == "START", 7));
		Assert.Equal("5", Txt("TotalLaps"));
		Assert.Equal("1", Txt("Racers"));
		Assert.False(Up("LapSign1"));
		Assert.True(Until(() => Steer() && Txt("Lap") == "2", 35));
		Engine.Step();
		Assert.True(Up("LapSign1") && !Up("LapSign2"));
		Assert.Equal(Txt("OldLapTime"), Txt("LapSign1Time"));
		// The first lap has no earlier lap to compare against, so its gap is shown with a plus
		// sign.
		Assert.Matches(@"^\+2\d\.\d\d$", Txt("LapSign1Gap"));
	}

	/// <summary>
	/// Checks the HUD speed and position suffix, the fps label, hiding the drive graph, and
	/// switching to mph.
	/// </summary>
	[Fact]
	public void HudSpeedUnitsPositionSuffixFpsAndDriveGraph()
	{
		Race(2, 1);
		// Once the race is on, a label over the opponent just ahead shows its position.
		Assert.True(Until(() => Steer() && Obj.FindObjectsOfType<PositinImageManager>().Any(l => l.GetComponentInChildren<Text>().enabled && l.GetComponentInChildren<Text>().text == "2"), 12));
		Drive(14, () =>
		{
			// Frames where the HUD is not up are skipped.
			if (Txt("Speed") == null) return;
			// Index 0 is never used because racePosition starts at 1.
			Assert.Equal(new[] { "", "st", "nd", "rd" }[me.racePosition], Txt("PositionSuffix"));
			Assert.Equal(pcar.carSpeed.ToString("f1"), Txt("Speed"));
		});
		Assert.Equal("kmh", Txt("SpeedUnit"));
		// At 0.02 s per step the frame rate is about 50, so 49 to 51 is accepted.
		Assert.Matches(@"^(49|50|51) fps", Txt("Fps"));
		SettingsOn();
		Do("click DriveGraphButton");
		Assert.False(Up("SteerGraph") || Up("GasGraph") || Up("BrakeGraph"));
		Assert.Equal(1, PlayerPrefs.GetInt("DraveGraphMode"));
		Do("click DriveGraphButton");
		Assert.True(Up("SteerGraph") && Up("GasGraph") && Up("BrakeGraph"));
		Do("slide SpeedTypeSlider -1");
		SettingsOff();
		Drive(1);
		Assert.Equal("mph", Txt("SpeedUnit"));
		Assert.True(pcar.carSpeed > 20);
		// mph is km/h × 0.6213712, for example 40 km/h shows as 24.9.
		Assert.Equal((pcar.carSpeed * 0.6213712f).ToString("f1"), Txt("Speed"));
	}

	/// <summary>
	/// Checks that the pause menu freezes the game and mutes it, resumes after a short delay, opens
	/// settings, restarts the race and returns to the main menu.
	/// </summary>
	[Fact]
	public void RaceMenuPauseResumeSettingsRestartMainMenu()
	{
		Race(1, 1);
		Do("axis Vertical 1", "run 8");
		string[] menu = { "ResumeButton", "RestartButton", "MainMenuButton", "SettingsButton" };
		// Up is used directly as the predicate, so no menu button may be on screen.
		Assert.DoesNotContain(menu, Up);
		Do("button Pause", "run 0.5");
		Assert.Equal(0, Time.timeScale);
		Assert.True(ControllerManager.mute);
		Assert.All(menu, b => Assert.True(Up(b)));
		Vector3 at = player.transform.position;
		float raceTime = me.raceTime;
		Do("run 1");
		Assert.Equal(at, player.transform.position);
		// While paused, neither the car's position nor its race time changes.
		Assert.Equal(raceTime, me.raceTime);
		Do("click ResumeButton", "run 0.7");
		// Time stays stopped for at least 0.7 s after Resume and is running again by 0.9 s.
		Assert.Equal(0, Time.timeScale);
		Do("run 0.2");
		Assert.Equal(1, Time.timeScale);
		Assert.False(ControllerManager.mute);
		Do("run 0.5");
		Assert.DoesNotContain(menu, Up);
		Assert.NotEqual(at, player.transform.position);
		Do("click PauseButton", "run 0.5", "click SettingsButton", "run 0.5");
		Assert.True(Up("SteeringSensSlider") && Up("DriveGraphButton") && !Up("ResumeButton"));
		Do("click SettingsBackButton", "run 0.5");
		Assert.True(Up("ResumeButton") && !Up("SteeringSensSlider"));
		var output = new StringWriter();
		Engine.Output = output;
		Do("click RestartButton");
		// A new RaceManager instance shows that the scene has been reloaded.
		Assert.True(Until(() => Obj.FindObjectOfType<RaceManager>() != rm, 12));
		Assert.Equal("SingleRace", Application.loadedLevelName);
		// The restart logs an interstitial ad request.
		Assert.Contains("[ads] show interstitial", output.ToString());
		Engine.Step();
		Assert.Equal(1, Time.timeScale);
		Found();
		Do("run 2", "button Pause", "run 0.5", "click MainMenuButton");
		Assert.True(Until(() => Application.loadedLevelName == "MainMenu", 12));
	}

	/// <summary>
	/// Cycles the three camera views, checks map zoom, map icons and the two map modes, and shows
	/// that the chosen view carries over to the next race.
	/// </summary>
	[Fact]
	public void CameraViewsMapModesZoomAndIcons()
	{
		Race(1, 1);
		Engine.Step();
		PlayerCameraManager cams = Obj.FindObjectOfType<PlayerCameraManager>();
		Transform cam = Camera.main.transform, pivot = GameObject.Find("MapCameraPivot").transform;
		Camera map = GameObject.Find("MapCamera").GetComponent<Camera>();
		Assert.Equal(0, cams.cameraMode);
		Assert.Equal(65, map.orthographicSize);
		// The grid faces +x, which is a yaw of 90, so the map pivot starts turned to match.
		Ang(90, pivot.eulerAngles.y);
		string[] parents = { "PlayerCameraController", "DriverCamPos", "BumperCamPos" };
		// The presses step the camera mode through 1, 2 and back to 0, so parents is indexed by
		// mode.
		foreach (string press in new[] { "key C", "key C", "button Camera" })
		{
			Do(press, "run 0.1");
			Assert.Equal(parents[cams.cameraMode], cam.parent.name);
			Assert.Equal(cams.cameraMode, PlayerPrefs.GetInt("CameraMode"));
			if (cams.cameraMode > 0) Assert.True(Vector3.Distance(cam.position, player.transform.position) < 1.5f);
		}
		Assert.Equal(0, cams.cameraMode);
		Assert.True(Vector3.Dot(cam.position - player.transform.position, player.transform.forward) < -1);
		Drive(12);
		// The map zooms out with speed, for example to more than 95 at a speed of 40.
		Assert.True(map.orthographicSize > 65 + 60 * pcar.carSpeed / 80);
		foreach (MapIcon icon in Obj.FindObjectsOfType<MapIcon>())
		{
			RaceDialogs r = icon.GetComponentInParent<RaceDialogs>();
			Vector3 p = icon.transform.position, car = r.transform.position;
			Assert.Equal(Flat(car), Flat(p));
			// The player's icon sits at height 3, while each opponent's icon sits at 0.3 × its
			// position, for example 0.6 for 2nd.
			Assert.Equal(r == me ? 3 : 0.3f * r.racePosition, p.y, 3);
		}
		Ang(player.transform.eulerAngles.y, pivot.eulerAngles.y);
		// Map mode 1 keeps north up with the pivot centred on the car, and turns the player's icon
		// by minus the car's yaw instead.
		Settings("click MapModeButton");
		Assert.Equal(1, PlayerPrefs.GetInt("MapCameraMode"));
		Drive(3);
		Ang(0, pivot.eulerAngles.y);
		Assert.InRange(Vector2.Distance(Flat(player.transform.position), Flat(pivot.position)), 0f, 1f);
		Ang(-player.transform.eulerAngles.y, GameObject.Find("MapIcon").transform.localEulerAngles.z);
		Do("key C");
		// The camera mode was saved to prefs, so the new race opens in the driver view chosen by
		// the last C press.
		Race(1, 1);
		Engine.Step();
		Assert.Equal(1, Obj.FindObjectOfType<PlayerCameraManager>().cameraMode);
		Assert.Equal("DriverCamPos", Camera.main.transform.parent.name);
	}

	/// <summary>
	/// Checks the engine sound formulas, skid and grass effects, the brake light and the steering
	/// linkages on the car model.
	/// </summary>
	[Fact]
	public void EngineSkidGrassBrakeLightDriverAxleMudguard()
	{
		Race(0, 1);
		Do("run 1");
		Settings("slide SfxVolSlider 1");
		Assert.True(Until(() => Txt("NewLapText") == "START", 7));
		AudioSource[] engine = player.GetComponents<AudioSource>();
		Assert.Equal(new[] { "EngineAccel", "EngineCoast" }, engine.Select(a => a.clip.name));
		Assert.All(engine, a => Assert.True(a.isPlaying && a.loop));
		WheelEffects[] wheels = Obj.FindObjectsOfType<WheelEffects>();
		AudioSource skid = Get<AudioSource>("SkidAudio"), grass = Get<AudioSource>("GrassAudio");
		Mesh marks = Get<MeshFilter>("SkidmarksTrackFront").mesh, grassMarks = Get<MeshFilter>("SkidmarksGrassRear").mesh;
		Renderer brakeLight = Get<Renderer>("BrakeLight");
		Do("axis Vertical 1");
		float pitch = 0;
		Run(2, () =>
		{
			Assert.True(engine[0].pitch >= pitch && !brakeLight.enabled);
			pitch = engine[0].pitch;
			// Accel pitch is 15 × Revs + 1 and its volume is Clamp01(0.5 + Revs). For example,
			// Revs 0.5 gives pitch 8.5 and volume 1.
			Assert.Equal(15 * pcar.Revs + 1, pitch, 3);
			Assert.Equal(Mathf.Clamp01(0.5f + pcar.Revs), engine[0].volume, 3);
		});
		// A pitch above 8 means Revs is past about 0.47, and driving straight leaves no skid sound
		// or marks.
		Assert.True(pitch > 8 && !skid.isPlaying && marks.vertices.Length == 0);
		Assert.All(wheels, w => Assert.True(w.wheelOnTrack && w.GetComponent<WheelCollider>().sidewaysFriction.stiffness == 1));
		Do("axis Horizontal 0.6", "run 0.3");
		// The wheel angle is steering × 25 degrees, and the same angle is expected on the axle's z
		// and the mudguard's y.
		float steer = ControllerManager.steering * 25;
		Assert.True(steer > 5 && skid.isPlaying && marks.vertices.Length > 0);
		Assert.Equal(steer, Get<Transform>("LeftAxel").localEulerAngles.z, 2);
		Assert.Equal(steer, Get<Transform>("MudguardL").localEulerAngles.y, 2);
		Animator driver = Get<Animator>("Driver");
		// Full left lock maps to 0, straight to 0.5 and full right to 1. For example, steering 0.3
		// gives 0.65.
		Assert.Equal(0.5f + 0.5f * ControllerManager.steering, driver.GetFloat("DriverCycle"), 2);
		Assert.True(Until(() => wheels.All(w => w.wheelOnGrass), 3));
		Do("run 0.1");
		// On grass, sideways stiffness drops from 1 to 0.7.
		Assert.All(wheels, w => Assert.Equal(0.7f, w.GetComponent<WheelCollider>().sidewaysFriction.stiffness));
		Assert.True(grass.isPlaying && grassMarks.vertices.Length > 0);
		Do("axis Horizontal -0.6", "run 0.5");
		Assert.True(ControllerManager.steering < 0);
		Assert.Equal(0.5f + 0.5f * ControllerManager.steering, driver.GetFloat("DriverCycle"), 2);
		Do("axis Horizontal 0", "axis Vertical -1", "run 0.5");
		Assert.True(brakeLight.enabled && engine[0].volume < 0.1f);
		Assert.Equal(15 * pcar.Revs + 1, engine[1].pitch, 3);
		// When braking, the coast source takes over with the same pitch formula and volume
		// Clamp01(0.5 + Revs / 1.5).
		Assert.Equal(Mathf.Clamp01(0.5f + pcar.Revs / 1.5f), engine[1].volume, 3);
		Do("axis Vertical 0", "run 0.1");
		Assert.False(brakeLight.enabled);
	}
}
