// The race rules the game rests on: ranking, eliminations, lap counting, best laps, HUD texts and
// the AI's driving, overtaking, crash and reset decisions, through the SingleRace scene.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;
using RaceType = RaceManager.RaceType;

/// <summary>
/// Sets up SingleRace through RaceLoader's static fields, then places cars directly on the waypoint
/// circuit and steps the engine one frame at a time. This checks ranking, eliminations, lap
/// counting, best laps, HUD text and the AI's decisions against exact values. Dir, At and Put turn
/// a route distance and a sideways offset into a pose facing the way of the race, so the same
/// distances work in both directions. Drive carries a car along the route and makes sure it touches
/// the start line on a crossing. Race fixes laps at 3 and finds the player and AI racers after the
/// first step.
/// </summary>
public class RaceRuleTests : GameTest
{
	WaypointCircuit circuit;
	RaceManager race;
	RaceUiManager ui;
	RaceDialogs player;
	RaceDialogs[] ais;
	/// <summary>
	/// Remembered so that Dir can flip route directions in a reverse race.
	/// </summary>
	bool reverse;

	void Race(int opponents, RaceType type = RaceType.NormalRace, bool reverse = false, int track = 1)
	{
		Engine.Output = TextWriter.Null;
		RaceLoader.opponent = opponents;
		RaceLoader.raceType = type;
		RaceLoader.raceDirection = reverse ? RaceManager.RD.ReverseDirection : RaceManager.RD.NormalDirection;
		RaceLoader.numberOfRace = track;
		RaceLoader.totalLap = 3;
		this.reverse = reverse;
		Engine.LoadScene("SingleRace");
		Engine.Step();
		circuit = Object.FindObjectOfType<WaypointCircuit>();
		race = Object.FindObjectOfType<RaceManager>();
		ui = race.GetComponent<RaceUiManager>();
		RaceDialogs[] all = Object.FindObjectsOfType<RaceDialogs>();
		// Single fails unless exactly one racer is the player.
		player = all.Single(r => r.racerType == RaceDialogs.RacerType.Player);
		ais = all.Where(r => r != player).ToArray();
	}

	/// <summary>The way of the race at a route distance.</summary>
	Vector3 Dir(float d) { return (reverse ? -1 : 1) * circuit.GetRoutePoint(d).direction; }

	/// <summary>A point on the route, side metres right of the centre line for the way of the race.</summary>
	Vector3 At(float d, float side = 0) { return circuit.GetRoutePosition(d) + Vector3.Cross(Vector3.up, Dir(d)) * side + Vector3.up * 0.2f; }

	/// <summary>
	/// yaw is in degrees on top of the race heading. -30 points the car to the left of the route.
	/// </summary>
	void Put(Component car, float d, float side = 0, float yaw = 0)
	{
		car.transform.position = At(d, side);
		car.transform.rotation = Quaternion.LookRotation(Dir(d)) * Quaternion.Euler(0, yaw, 0);
	}

	/// <summary>Carries a car along the route frame by frame, landing on the start line on the way.</summary>
	void Drive(Component car, float from, float to, float step)
	{
		// line is the first whole-lap distance at or beyond from in the way of travel. It is
		// worked out once, so only the first crossing is forced.
		float s = Mathf.Sign(to - from), lap = circuit.trackLenght;
		float line = (float)(s > 0 ? System.Math.Ceiling(from / lap) : System.Math.Floor(from / lap)) * lap;
		for (float d = from; s * (to - d) > 0; d += s * step)
		{
			// When a step jumps over the line, the car is first put on the line for one frame. For
			// example, with a lap of about 507 and a step of 4 from 10, d goes from 506 to 510, so
			// 507 is visited first.
			if (s * (d - line) > 0 && s * (d - s * step - line) < 0) { Put(car, line); Engine.Step(); }
			Put(car, d);
			Engine.Step();
		}
	}

	/// <summary>
	/// km/h is turned into m/s along the car's nose, so 50 km/h becomes about 13.9 m/s.
	/// </summary>
	static void Speed(Component car, float kmh) { car.GetComponent<Rigidbody>().velocity = car.transform.forward * (kmh / 3.6f); }

	static void Steps(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	/// <summary>
	/// The player comes first, then the AIs in their found order.
	/// </summary>
	int[] Positions() { return new[] { player.racePosition }.Concat(ais.Select(a => a.racePosition)).ToArray(); }

	[Fact]
	public void RaceManager_MeasuresTheLapAndRanksRacersByProgress()
	{
		Race(2);
		// The race manager measures the lap itself, and its length must agree with the circuit's
		// to within a metre.
		Assert.InRange(race.trackLenght, circuit.trackLenght - 1, circuit.trackLenght + 0.5f);
		Assert.InRange(race.trackLenght, 506, 509);
		// On the starting grid the player is third.
		Assert.Equal(new[] { 3, 1, 2 }, Positions());
		// At 30, 5 and 20 m the order is player, second AI, first AI. Moving the first AI to 60 m
		// puts it in front.
		Put(player, 30); Put(ais[0], 5); Put(ais[1], 20);
		Engine.Step();
		Assert.Equal(new[] { 1, 3, 2 }, Positions());
		Put(ais[0], 60);
		Engine.Step();
		Assert.Equal(new[] { 2, 1, 3 }, Positions());
	}

	[Theory]
	[InlineData(RaceType.KnockoutRace, false)]
	[InlineData(RaceType.KnockoutRace, true)]
	[InlineData(RaceType.NormalRace, false)]
	public void RaceManager_KnockoutRemovesTheLastRacerWhenTheSecondToLastCompletesALap(RaceType type, bool playerLast)
	{
		Race(2, type);
		RaceDialogs last = playerLast ? player : ais[0], other = playerLast ? ais[0] : player;
		AiController playerAi = player.GetComponent<AiController>();
		Put(last, 5); Put(other, 30); Put(ais[1], 20);
		Engine.Step();
		Assert.Equal(3, last.racePosition);
		// UpdateRacers(1) removes nobody and leaves the player in control. Only the call with 2
		// acts in a knockout race.
		race.UpdateRacers(1);
		Steps(2);
		Assert.True(player && ais[0] && ais[1] && playerAi.playerControl);
		race.UpdateRacers(2);
		Steps(2);
		bool knockout = type == RaceType.KnockoutRace;
		// `!last` uses Unity's destroyed-object check. A last-placed AI is destroyed, but a
		// last-placed player's car stays and loses control while the HUD says RACE OVER. A normal
		// race removes nobody.
		Assert.Equal(knockout && !playerLast, !last);
		Assert.True(player && ais[1]);
		Assert.Equal(!(knockout && playerLast), playerAi.playerControl);
		if (knockout && playerLast) Assert.Equal("RACE OVER", ui.newLapText.text);
		// CheckCars has run again: it counts those left and the ranking goes on for them.
		Assert.Equal(knockout && !playerLast ? 2 : 3, race.totalRacers);
		Put(ais[1], 80);
		Engine.Step();
		Assert.Equal(1, ais[1].racePosition);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RaceManager_DontLastTimerRemovesTheLastRacerWhenItRunsOut(bool playerLast)
	{
		Race(2, RaceType.DontLastRace);
		Engine.Step();
		// The countdown holds at 20 until the player has crossed the start at 0 and started the
		// race.
		Assert.Equal(20f, race.dontLastTimer);
		Put(player, 0);
		Engine.Step();
		Assert.True(player.raceStarted);
		RaceDialogs last = playerLast ? player : ais[0];
		Put(player, playerLast ? 5 : 30); Put(ais[0], playerLast ? 30 : 5); Put(ais[1], 20);
		Engine.Step();
		Assert.InRange(race.dontLastTimer, 19.9f, 19.99f);
		Assert.Equal(3, last.racePosition);
		// Setting the timer nearly to 0 makes it run out within a few frames, which removes the
		// last racer.
		race.dontLastTimer = 0.05f;
		Steps(4);
		// A destroyed AI restarts the countdown, which runs again. When the player is removed the
		// race is over and the timer stays at 20.
		Assert.Equal(!playerLast, !last);
		Assert.True(player && ais[1]);
		Assert.Equal(!playerLast, player.raceStarted);
		if (playerLast)
		{
			Assert.Equal("RACE OVER", ui.newLapText.text);
			Assert.False(player.GetComponent<AiController>().playerControl);
			Assert.Equal(20f, race.dontLastTimer);
		}
		else Assert.InRange(race.dontLastTimer, 19.9f, 19.99f);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RaceDialogs_CountsOnlyFullLapsBothWaysAndKeepsTheBestLapPerTrackAndDirection(bool reverseRace)
	{
		string key = "raceName4" + (reverseRace ? "Reverse" : "Normal") + "DirectionBestLap";
		string otherWay = "raceName4" + (reverseRace ? "Normal" : "Reverse") + "DirectionBestLap";
		// Lower records for the other direction and for track 5 are stored first. Since they stay
		// unchanged, each best lap is kept per track and direction.
		PlayerPrefs.SetFloat(otherWay, 1.5f);
		PlayerPrefs.SetFloat("raceName5" + (reverseRace ? "Reverse" : "Normal") + "DirectionBestLap", 1.25f);
		Race(0, reverse: reverseRace, track: 4);
		float s = reverseRace ? -1 : 1, lap = circuit.trackLenght;
		// Crossing the line from behind starts the race on lap 1.
		Drive(player, s * -12, s * 10, 2);
		Assert.Equal(1, player.currentLap);
		Assert.True(player.raceStarted);
		// Back over the line and forward again: short of a lap.
		Drive(player, s * 10, s * -10, 2);
		Drive(player, s * -10, s * 10, 2);
		Assert.Equal(1, player.currentLap);
		Assert.False(PlayerPrefs.HasKey(key));
		// A full loop in steps of 4 takes 2 to 4 s. That lap becomes the best lap, is saved and is
		// shown as 00:ss.ss.
		Drive(player, s * 10, s * (lap + 10), 4);
		Assert.Equal(2, player.currentLap);
		float best = player.oldLapTime;
		Assert.InRange(best, 2, 4);
		Assert.Equal(best, PlayerPrefs.GetFloat(key));
		Assert.Equal("00:" + best.ToString("00.00"), ui.bestLapTimeText.text);
		// The lap progress wrapped: a short crossing again does not count, the next full lap does.
		Drive(player, s * (lap + 10), s * (lap - 10), 2);
		Drive(player, s * (lap - 10), s * (lap + 10), 2);
		Assert.Equal(2, player.currentLap);
		// Steps of 3 need more frames than steps of 4 for the same distance, so this lap is slower
		// and must not replace the record.
		Drive(player, s * (lap + 10), s * (2 * lap + 10), 3);
		Assert.Equal(3, player.currentLap);
		Assert.True(player.oldLapTime > best);
		Assert.Equal(best, PlayerPrefs.GetFloat(key));
		Assert.Equal(1.5f, PlayerPrefs.GetFloat(otherWay));
		Assert.Equal(1.25f, PlayerPrefs.GetFloat("raceName5" + (reverseRace ? "Reverse" : "Normal") + "DirectionBestLap"));
	}

	[Fact]
	public void RaceUi_PositionSuffixesAndSpeedUnits()
	{
		Race(0);
		// Only the last digit picks the suffix, so 11, 12 and 13 read st, nd and rd.
		foreach (var (pos, suffix) in new[] { (1, "st"), (2, "nd"), (3, "rd"), (4, "th"), (9, "th"), (11, "st"), (12, "nd"), (13, "rd"), (14, "th") })
		{
			player.racePosition = pos;
			Engine.Step();
			Assert.Equal(pos + " " + suffix, ui.racePositonText.text + " " + ui.racePositonBText.text);
		}
		var car = player.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>();
		Speed(player, 50);
		Engine.Step();
		Assert.Equal("kmh", ui.speedTypeText.text);
		// The car speed is shown with one decimal in km/h. Speed type -1 switches to mph by
		// multiplying by 0.6213712.
		Assert.Equal(car.carSpeed.ToString("f1"), ui.speedText.text);
		Assert.InRange(car.carSpeed, 49, 50);
		SetupsManager.speedType = -1;
		Engine.Step();
		Assert.Equal("mph", ui.speedTypeText.text);
		Assert.Equal((car.carSpeed * 0.6213712f).ToString("f1"), ui.speedText.text);
	}

	[Theory]
	[InlineData(RaceType.TimeTrial, true, true)]
	[InlineData(RaceType.NormalRace, false, true)]
	[InlineData(RaceType.DontLastRace, false, false)]
	public void RaceUi_LapTimeGapIsColouredAndCappedOnTheHudAndTheLapSigns(RaceType type, bool lapSigns, bool finishSigns)
	{
		Race(0, type);
		// On the first lap there is no earlier time, so the gap reads -00:00. 65.5 s is shown as
		// 01:05.50.
		ui.WiewLapTime(1, 65.5f, 0);
		Assert.Equal("01:05.50", ui.oldLapTimeText.text);
		Assert.Equal("-00:00", ui.avergeTimeText.text);
		// The gap is time minus the earlier time, held within ±60, and green when not slower. For
		// example, 100 − 20 = 80 shows +60.00, and 20 − 80.5 = −60.5 shows -60.00.
		foreach (var (lap, time, old, gap, green) in new[] { (2, 30f, 35f, "-05.00", true), (3, 30f, 30f, "00.00", true), (4, 40f, 27.5f, "+12.50", false),
			(5, 100f, 20f, "+60.00", false), (2, 20f, 80.5f, "-60.00", true), (3, 61f, 0.5f, "+60.00", false) })
		{
			ui.WiewLapTime(lap, time, old);
			Color colour = green ? Color.green : Color.red;
			Assert.Equal(gap, ui.avergeTimeText.text);
			Assert.Equal(colour, ui.avergeTimeText.color);
			// Lap signs exist only in a time trial, and finish signs in a time trial or normal
			// race. Each sign repeats the gap, its colour and the lap time.
			foreach (var (sign, shown) in new[] { ("LapSign", lapSigns), ("FinishLap", finishSigns) })
			{
				Assert.Equal(shown, GameObject.Find(sign + lap) != null);
				if (!shown) continue;
				Text t = GameObject.Find(sign + lap + "Gap").GetComponent<Text>();
				Assert.Equal(gap, t.text);
				Assert.Equal(colour, t.color);
				Assert.Equal(ui.oldLapTimeText.text, GameObject.Find(sign + lap + "Time").GetComponent<Text>().text);
			}
		}
	}

	[Fact]
	public void Ai_SteersTowardItsTargetAndBrakesOnlyForABend()
	{
		Race(1);
		AiController ai = ais[0].GetComponent<AiController>();
		ai.routeOffset = 0;
		// A car turned 30° left of the route steers right, and one turned 30° right steers left.
		Put(ai, -10, 0, -30);
		Engine.Step();
		Assert.InRange(ai.steer, 0.5f, 2f);
		Put(ai, -10, 0, 30);
		Engine.Step();
		Assert.InRange(ai.steer, -2f, -0.5f);
		Put(ai, -30);
		// On the straight at 75 km/h the AI keeps nearly full gas and no brake.
		Speed(ai, 75);
		Steps(3);
		Assert.True(ai.gas > 0.9f && ai.brake == 0, "straight");
		Put(ai, 60);
		// Speed is set again every frame so the car keeps 75 km/h as it enters the bend.
		for (int i = 0; i < 10; i++) { Speed(ai, 75); Engine.Step(); }
		Assert.True(ai.speedAngle > 40 && ai.speedAngle < 100);
		// Gas is cut in the bend. With a speedAngle of 60, the formula below gives 1 − (180 −
		// 90)/180·1.25 = 0.375.
		Assert.Equal(0f, ai.gas);
		// The brake grows with the angle, and lets go once the car is below minCarSpeed.
		Assert.Equal(1 - (180 - ai.speedAngle * 1.5f) / 180 * 1.25f, ai.brake, 3);
		Speed(ai, 30);
		Engine.Step();
		Assert.Equal(0f, ai.brake);
		Assert.True(ai.gas > 0);
	}

	[Theory]
	[InlineData(-1.5f, -1.0f, -2.5f)]
	[InlineData(-0.5f, -1.0f, 0.5f)]
	[InlineData(-0.5f, 0.5f, -1.0f)]
	[InlineData(0.5f, -0.5f, 1.0f)]
	[InlineData(1.5f, 1.0f, 2.5f)]
	[InlineData(0.5f, 1.0f, -0.5f)]
	public void Sensors_ChooseTheOvertakeLaneBySides(float mine, float theirs, float lane)
	{
		Race(1);
		AiController ai = ais[0].GetComponent<AiController>(), slow = player.GetComponent<AiController>();
		Put(player, 5);
		Engine.Step();
		// The six rows show the lane chosen is the slower car's lane plus or minus 1.5, on the
		// overtaker's side. For example, mine −0.5 against theirs 0.5 gives −1.0.
		ai.CarRoadPos = mine;
		slow.CarRoadPos = theirs;
		Speed(ai, 50);
		// The trigger handler is not public, so it is called by reflection with the player's body
		// collider.
		MethodInfo enter = typeof(SenorsManager).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);
		enter.Invoke(ai.GetComponent<SenorsManager>(), new object[] { player.transform.Find("Body").GetComponent<Collider>() });
		Assert.True(ai.overtake);
		Assert.Equal(lane, ai.overtakeOfsset, 3);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Sensors_CrashReverseStartsSlowOnTheCarsSideAndEndsBackInLaneOrByTheRearTrigger(bool reverseRace)
	{
		Race(1, reverse: reverseRace);
		AiController ai = ais[0].GetComponent<AiController>();
		SenorsManager sensors = ai.GetComponent<SenorsManager>();
		foreach (float side in new[] { -3f, 3f })
		{
			Put(ai, -10, side);
			// Twenty frames let the measured road position settle on the side where the car was
			// placed.
			Steps(20);
			Assert.Equal(side, ai.CarRoadPos, 1);
			// At 5 km/h crash reverse does not start. It starts only once the car has stopped.
			Speed(ai, 5);
			sensors.ReverseMode();
			Assert.False(sensors.crashReverse || ai.crashReverseMode);
			Speed(ai, 0);
			sensors.ReverseMode();
			Assert.True(sensors.crashReverse && ai.crashReverseMode);
			// The reverse route offset is half the normal offset, on the car's own side.
			Assert.Equal(Mathf.Sign(side) * ai.targetRouteOffset / 2, ai.routeOffset, 3);
			float progress = ai.progressDistance;
			Engine.Step();
			Assert.True(sensors.crashReverse);
			// Progress is pulled back 5 against the way of the race, behind the car.
			Assert.InRange((reverseRace ? -1 : 1) * (ai.progressDistance - progress), -5.5f, -4.5f);
			// The left-side pass ends by being put back near the lane. The right-side pass ends
			// through the rear trigger, which keeps reversing at 15 km/h but ends it at 8.
			if (side < 0)
			{
				Put(ai, -10, 1.5f);
				Engine.Step();
			}
			else
			{
				Speed(ai, 15);
				sensors.ReverseRearTrigger();
				Assert.True(sensors.crashReverse);
				Speed(ai, 8);
				sensors.ReverseRearTrigger();
			}
			Assert.False(sensors.crashReverse || ai.crashReverseMode || ai.crashReverseRouteMode);
		}
	}

	[Fact]
	public void Sensors_SideTriggerDriftsTheLaneOneWayAtATime()
	{
		Race(1);
		AiController ai = ais[0].GetComponent<AiController>();
		SenorsManager sensors = ai.GetComponent<SenorsManager>();
		sensors.rightTriggerOn = true;
		// Ten frames give 0.2, so the value drifts 0.02 per frame, and the sensor's own copy
		// matches.
		Steps(10);
		Assert.Equal(0.2f, ai.sideTriggerVal, 3);
		Assert.Equal(0.2f, SceneKit.Get<float>(sensors, "sideTriggerVal"), 3);
		sensors.leftTriggerOn = true;
		// With both sides on, the value resets to 0 at once rather than drifting back.
		Engine.Step();
		Assert.Equal(0f, ai.sideTriggerVal);
		sensors.rightTriggerOn = false;
		Steps(5);
		Assert.Equal(-0.1f, ai.sideTriggerVal, 3);
		sensors.leftTriggerOn = false;
		Engine.Step();
		Assert.Equal(0f, ai.sideTriggerVal);
		sensors.rightTriggerOn = true;
		// After 170 frames the drift stops at targetRouteOffset, give or take one frame's step.
		Steps(170);
		Assert.InRange(ai.sideTriggerVal, ai.targetRouteOffset, ai.targetRouteOffset + 0.021f);
	}

	[Fact]
	public void Sensors_TurnedRoundForTenSecondsResetsTheCarOntoTheRoute()
	{
		Race(1);
		AiController ai = ais[0].GetComponent<AiController>();
		// Hold mode keeps the AI still, so only the timers act.
		ai.holdMode = true;
		Put(ai, -10, 0, 180);
		// Facing backward, nothing happens for 9.9 s. By 10.1 s the car is reset facing the race,
		// 3.1 to the right of the route point.
		Engine.Run(9.9f);
		Assert.True(Vector3.Dot(ai.transform.forward, Dir(-10)) < -0.9f);
		Engine.Run(0.2f);
		Assert.True(Vector3.Dot(ai.transform.forward, Dir(-10)) > 0.99f);
		Assert.True((ai.transform.position - At(-10, 3.1f)).magnitude < 0.1f);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Sensors_NoProgressForFifteenSecondsResetsTheCarAndTenMetresClearsTheLatch(bool reverseRace)
	{
		Race(1, reverse: reverseRace);
		AiController ai = ais[0].GetComponent<AiController>();
		SenorsManager sensors = ai.GetComponent<SenorsManager>();
		float s = reverseRace ? -1 : 1, d = s * -10;
		ai.holdMode = true;
		Put(ai, d);
		// Without progress the car stays put for 14.9 s. By 15.1 s it is reset 3.1 to the side.
		Engine.Run(14.9f);
		Assert.True((ai.transform.position - At(d)).magnitude < 0.05f);
		Engine.Run(0.2f);
		Assert.True((ai.transform.position - At(d, 3.1f)).magnitude < 0.1f);
		// After the reset the error timer keeps counting from 0, so it reaches about 5 after 5 s.
		Engine.Run(5);
		Assert.InRange(SceneKit.Get<float>(sensors, "routeErrorTimer"), 4.5f, 5.5f);
		// Moving 12 m along the race clears the timer without another reset.
		Put(ai, d + s * 12);
		Engine.Run(0.5f);
		Assert.InRange(SceneKit.Get<float>(sensors, "routeErrorTimer"), 0, 0.5f);
		Assert.True((ai.transform.position - At(d + s * 12)).magnitude < 0.05f);
	}
}
