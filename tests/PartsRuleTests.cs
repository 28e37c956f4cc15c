// The rules, branches and error paths the game rests on: input mapping, touch buttons, menu
// animation, the circuit, the car, its wheel effects and sounds, and the map and camera tools.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static SceneKit;

/// <summary>
/// Checks single parts of the race and map scenes against exact numbers: input mapping, touch
/// buttons, the pause menu, the circuit, the car, its wheel effects and engine sound, and the map
/// and camera tools. Race loads SingleRace on a chosen track with no opponents and keeps the race
/// manager, its joystick input and the player car. Hands turns joystick input off, so a test can
/// write ControllerManager's static inputs directly. Map tests start the MapTools scene instead,
/// and Alone builds an engine holding only what a lambda creates.
/// </summary>
public class PartsRuleTests : GameTest
{
	/// <summary>
	/// An empty subclass that the rig test adds as a component.
	/// </summary>
	public class TestRig : PivotBasedCameraRig { }

	RaceManager race;
	JoystickInputManager jim;
	GameObject car;

	/// <summary>
	/// The default is track 8. With 0 opponents the player's car is the only racer, and after 0.1 s
	/// the scene is running.
	/// </summary>
	void Race(int number = 8)
	{
		RaceLoader.numberOfRace = number;
		RaceLoader.opponent = 0;
		Engine.LoadScene("SingleRace");
		Do("run 0.1");
		race = Object.FindObjectOfType<RaceManager>();
		jim = race.GetComponent<JoystickInputManager>();
		car = race.playerCar;
	}

	/// <summary>The race with its touch controls slid in (they come at 1.5 s and take 0.25 s).</summary>
	void RaceWithControls() { Race(); Do("run 1.9"); }

	/// <summary>The player's car moved by the test alone: input goes straight into ControllerManager.</summary>
	Rigidbody Hands()
	{
		// Without this the input manager would rewrite ControllerManager's values every frame, as
		// the control-off check shows by zeroing them.
		jim.enabled = false;
		return car.GetComponent<Rigidbody>();
	}

	static SlideTouchButton Slide(string name) { return GameObject.Find(name).GetComponent<SlideTouchButton>(); }
	/// <summary>
	/// Signed forward speed in km/h: the velocity along the car's nose times 3.6. For example, 10
	/// m/s forward gives 36 and any reverse speed is negative.
	/// </summary>
	float Forward(Rigidbody body) { return Vector3.Dot(body.velocity, car.transform.forward) * 3.6f; }

	[Fact]
	public void Joystick_AxesMapWithSavedSensitivityAndBrakePower_AllZeroWhileControlOff()
	{
		PlayerPrefs.SetFloat("SteeringSens", 1.5f);
		PlayerPrefs.SetFloat("BrakePower", 0.5f);
		Race();
		// Control starts off, so it is switched on by hand.
		Assert.False(jim.controlOn);
		jim.controlOn = true;
		Do("axis Horizontal 0.4", "axis Vertical -0.8", "run 0.1");
		// A Horizontal of 0.4 times a sensitivity of 1.5 gives 0.6. A Vertical of -0.8 goes to
		// brake, not gas, and brake power 0.5 scales it to -0.4.
		Assert.Equal(0.6f, ControllerManager.steering, 3);
		Assert.Equal(0f, ControllerManager.gas);
		Assert.Equal(-0.4f, ControllerManager.brake, 3);

		Do("axis Horizontal -1", "axis Vertical 0.7", "run 0.1");
		// -1 times 1.5 is held at -1. Positive Vertical goes to gas unscaled by brake power.
		Assert.Equal(-1f, ControllerManager.steering, 3);
		Assert.Equal(0.7f, ControllerManager.gas, 3);
		Assert.Equal(0f, ControllerManager.brake, 3);

		jim.controlOn = false;
		Do("run 0.1");
		Assert.Equal((0f, 0f, 0f), (ControllerManager.steering, ControllerManager.gas, ControllerManager.brake));
	}

	[Fact]
	public void Joystick_TouchButtonsDriveWhenAxesRest_AutoGasFullUnlessBrakeSliderHeld()
	{
		PlayerPrefs.SetFloat("SteeringSens", 1f);
		PlayerPrefs.SetFloat("BrakePower", 1f);
		RaceWithControls();
		jim.controlOn = true;
		// With sensitivity and brake power at 1, the steer slide at x 250 gives 0.5, the gas
		// button gives full gas and the brake button gives -0.5.
		Do("touch SteerButton 250 150", "touch GasButton 1150 250", "touch BrakeButton 1000 200", "run 0.1");
		Assert.Equal(0.5f, ControllerManager.steering, 3);
		Assert.Equal(1f, ControllerManager.gas, 3);
		Assert.Equal(-0.5f, ControllerManager.brake, 3);
		// Any non-zero axis takes over all three inputs, so steering drops to 0 though the steer
		// button is still held.
		Do("axis Vertical 0.2", "run 0.1");
		Assert.Equal((0f, 0.2f, 0f), (ControllerManager.steering, ControllerManager.gas, ControllerManager.brake));
		Do("axis Vertical 0", "release SteerButton", "release GasButton", "release BrakeButton");

		// With auto gas on, the slide brake replaces both pedal buttons and gas stays full.
		Object.FindObjectOfType<TouchControlManager>().autoGas = true;
		Do("run 0.5");
		Assert.True(On("BrakeSlideButton") && !On("GasButton") && !On("BrakeButton"));
		Assert.Equal(1f, ControllerManager.gas);
		Assert.Equal(0f, ControllerManager.brake, 3);
		// Holding the slide brake cuts gas to 0 and brakes fully; releasing it restores full gas.
		Do("touch BrakeSlideButton 1000 250", "run 0.1");
		Assert.Equal(0f, ControllerManager.gas);
		Assert.Equal(-1f, ControllerManager.brake, 3);
		Do("release BrakeSlideButton", "run 0.1");
		Assert.Equal(1f, ControllerManager.gas);
	}

	[Fact]
	public void SlideButton_ValueFollowsFingerFromCenterToMax_GravityReturnsIt_TintWhileTapped()
	{
		RaceWithControls();
		SlideTouchButton steer = Slide("SteerButton");
		Image knob = GameObject.Find("SteerButtonKnob").GetComponent<Image>();
		// Values 0.5 at x 250 and -0.5 at x 150 put the centre at x 200, with 100 px giving full
		// deflection. That is why x 400 stops at 1.
		Do("touch SteerButton 250 150", "run 0.1");
		Assert.Equal(0.5f, steer.value, 3);
		Assert.True(knob.color == Color.cyan);
		Do("touch SteerButton 150 150", "run 0.1");
		Assert.Equal(-0.5f, steer.value, 3);
		Do("touch SteerButton 400 150", "run 0.1");
		Assert.Equal(1f, steer.value, 3);
		Do("release SteerButton", "run 0.1");
		// After release the value falls back from 1 over about half a second rather than snapping
		// to 0.
		Assert.InRange(steer.value, 0.5f, 0.7f);
		Do("run 0.4");
		Assert.Equal(0f, steer.value);
		Assert.True(knob.color == Color.white);
	}

	[Fact]
	public void SlideButton_TouchModeSavedUnderItsNameAndRestoredOnRestart()
	{
		RaceWithControls();
		SlideTouchButton steer = Slide("SteerButton");
		// The mode is saved under the button's own name: 2 for slide and 1 for touch.
		Assert.Equal(2, PlayerPrefs.GetInt("SteerButton"));
		steer.ChangeMode();
		Assert.Equal(SlideTouchButton.ButtonType.Touch, steer.buttonType);
		Assert.Equal(1, PlayerPrefs.GetInt("SteerButton"));
		// In touch mode the side of the centre sets the direction and the value ramps toward full:
		// 0.4 after 0.1 s and 1 by 0.3 s.
		Do("touch SteerButton 300 150", "run 0.1");
		Assert.Equal(0.4f, steer.value, 3);
		Do("run 0.2");
		Assert.Equal(1f, steer.value);
		Do("touch SteerButton 100 150", "run 0.6");
		Assert.Equal(-1f, steer.value);
		Do("release SteerButton", "run 0.3");
		Assert.Equal(0f, steer.value);

		// Reloading the scene restores touch mode together with its label and sprite. Switching
		// back saves 2 again.
		Engine.LoadScene("SingleRace");
		Do("run 2");
		steer = Slide("SteerButton");
		Assert.Equal(SlideTouchButton.ButtonType.Touch, steer.buttonType);
		Assert.Equal("TOUCH", SceneKit.Get<Text>(steer, "modeText").text);
		Assert.True(On("SteerButtonTouchSprite") && !On("SteerButtonSlideSprite"));
		steer.ChangeMode();
		Assert.Equal(2, PlayerPrefs.GetInt("SteerButton"));
		Assert.Equal(SlideTouchButton.ButtonType.Slide, steer.buttonType);
	}

	[Fact]
	public void ButtonAnim_MenuSlidesInAfterItsDelayWhilePaused_ALaterCallReplacesAWaitingOne()
	{
		Race();
		Transform menu = GameObject.Find("RaceMenu").transform;
		Vector3 hidden = new Vector3(0, -1000, 0);
		// Closing the pause menu within 0.1 s of opening it cancels the waiting slide, so the menu
		// never moves and time runs again.
		Do("run 1", "click PauseButton", "run 0.1", "click PauseButton", "run 1");
		Assert.True(menu.localPosition == hidden);
		Assert.Equal(1f, Time.timeScale);

		// Pausing stops time at once, but the menu waits about 0.26 s and then slides in.
		// Time.timeScale is 0 during the slide, so the slide must run on a clock the pause does
		// not stop.
		Do("click PauseButton", "run 0.26");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(menu.localPosition == hidden && !On("ResumeButton"));
		Do("run 0.1");
		Assert.InRange(menu.localPosition.y, -999f, -1f);
		Do("run 0.3");
		Assert.True(menu.localPosition == Vector3.zero && On("ResumeButton"));
	}

	[Fact]
	public void Circuit_DistancesBeyondTheLoopAndBelowZeroWrapOntoTheSamePoint()
	{
		Race();
		WaypointCircuit circuit = GameObject.FindGameObjectWithTag("Circuit").GetComponent<WaypointCircuit>();
		// The loop is between 500 and 520 m long.
		float length = circuit.trackLenght;
		Assert.InRange(length, 500f, 520f);
		foreach (float d in new[] { 50f, 255f })
		{
			WaypointCircuit.RoutePoint p = circuit.GetRoutePoint(d);
			// Adding or taking away whole loops, in either direction, must land on the same point
			// and heading.
			foreach (float other in new[] { d + length, d + 3 * length, d - length, d - 2 * length })
			{
				WaypointCircuit.RoutePoint q = circuit.GetRoutePoint(other);
				Assert.True((q.position - p.position).magnitude < 0.01f && q.direction == p.direction, d + " vs " + other);
			}
		}
		// A whole loop, and a hair below zero that Repeat rounds up to the whole length, are the start.
		foreach (float d in new[] { length, -0.00001f })
		{
			WaypointCircuit.RoutePoint start = circuit.GetRoutePoint(d);
			// The route starts at the origin heading along +x.
			Assert.True(start.position == Vector3.zero && start.direction == Vector3.right, "at " + d);
		}
		// A negative distance counts back from the end of the loop: -10 lands at the length minus
		// 10.
		Assert.True(circuit.GetRoutePoint(-10).position == circuit.GetRoutePoint(length - 10).position);
	}

	[Fact]
	public void Car_SpeedCappedAtMaxSpeed_FootbrakeBrakesForwardThenReverses()
	{
		Race();
		Rigidbody body = Hands();
		CarController controller = car.GetComponent<CarController>();
		// 40 m/s is over the top speed. After one frame the car is within 1 of MaxSpeed.
		body.velocity = car.transform.forward * 40;
		Do("run 0.02");
		Assert.InRange(controller.carSpeed, controller.MaxSpeed - 1, controller.MaxSpeed);
		Assert.True(Forward(body) > 0);

		// The footbrake brakes while the car still moves forward, so BrakeInput is 1 and speed
		// drops below 36 km/h.
		body.velocity = car.transform.forward * 10;
		ControllerManager.brake = -1;
		Do("run 0.1");
		Assert.Equal(1f, controller.BrakeInput);
		Assert.InRange(Forward(body), 0f, 34f);
		// Once stopped, the same pedal drives the car backward and BrakeInput returns to 0.
		Do("run 1.5");
		Assert.True(Forward(body) < -5, "reversing at " + Forward(body));
		Assert.Equal(0f, controller.BrakeInput);
	}

	[Fact]
	public void Grass_LowersGripAndPlaysGrassSound_TrackRestoresGripAndStopsIt()
	{
		Race();
		Rigidbody body = Hands();
		WheelEffects[] wheels = WheelsOf(car);
		AudioSource grassAudio = car.transform.Find("GrassAudio").GetComponent<AudioSource>();
		Vector3 onTrack = car.transform.position;
		Assert.All(wheels, w => Assert.True(w.wheelOnTrack && w.GetComponent<WheelCollider>().sidewaysFriction.stiffness == 1));

		// This spot is off the track. Every wheel is on grass, sideways grip falls from 1 to 0.7
		// and the grass sound plays.
		car.transform.position = new Vector3(0, onTrack.y, 30);
		body.velocity = car.transform.forward * 5;
		Do("run 0.1");
		Assert.All(wheels, w => Assert.True(w.wheelOnGrass && !w.wheelOnTrack));
		Assert.All(wheels, w => Assert.Equal(0.7f, w.GetComponent<WheelCollider>().sidewaysFriction.stiffness, 3));
		Assert.True(grassAudio.isPlaying);

		// Back on the track, grip returns to 1 and the grass sound stops.
		car.transform.position = onTrack;
		Do("run 0.1");
		Assert.All(wheels, w => Assert.True(w.wheelOnTrack && !w.wheelOnGrass));
		Assert.All(wheels, w => Assert.Equal(1f, w.GetComponent<WheelCollider>().sidewaysFriction.stiffness, 3));
		Assert.False(grassAudio.isPlaying);
	}

	static WheelEffects[] WheelsOf(GameObject car)
	{
		// The order is front left, front right, rear left, rear right.
		return new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" }.Select(n => car.transform.Find(n).GetComponent<WheelEffects>()).ToArray();
	}

	[Theory]
	[InlineData(0, 0, true)]
	[InlineData(1, 0, false)]
	public void Skid_SoundWhileSlipping_MarksOnlyWhenWheelModeWithinGlobal(int wheelMode, int globalMode, bool marks)
	{
		Race();
		Rigidbody body = Hands();
		WheelEffects[] wheels = WheelsOf(car);
		// Marks appear only when the wheel's mode is within the global one: 0 within 0 marks the
		// road, while 1 against 0 marks nothing.
		foreach (WheelEffects w in wheels) Set(w, "skidmarkMode", wheelMode);
		SetupsManager.skidmarkMode = globalMode;
		AudioSource skidAudio = car.transform.Find("SkidAudio").GetComponent<AudioSource>();
		Assert.False(skidAudio.isPlaying);

		// 20 m/s straight sideways makes every wheel slip within 0.08 s and starts the skid sound.
		body.velocity = car.transform.right * 20;
		Do("run 0.08");
		Assert.All(wheels, w => Assert.True(w.skidSoundOn));
		Assert.True(skidAudio.isPlaying);
		foreach (string s in new[] { "SkidmarksTrackFront", "SkidmarksTrackRear" })
			Assert.Equal(marks, GameObject.Find(s).GetComponent<MeshFilter>().mesh.vertices.Length > 0);

		// Once the sideways slide dies out, the skid sound stops on every wheel.
		Do("run 0.5");
		Assert.All(wheels, w => Assert.False(w.skidSoundOn));
		Assert.False(skidAudio.isPlaying);
	}

	[Fact]
	public void EngineAudio_TwoClips_AccelAndCoastTradeVolumeAndPitch_MuteFollowsController()
	{
		PlayerPrefs.SetFloat("SFXVolume", 1f);
		Race();
		Hands();
		KartingCarAudio audio = car.GetComponent<KartingCarAudio>();
		// The engine uses two looping sources, one clip for accelerating and one for coasting.
		AudioSource accel = SceneKit.Get<AudioSource>(audio, "accelSource"), coast = SceneKit.Get<AudioSource>(audio, "noAccelSource");
		Assert.Same(audio.engineAccelClip, accel.clip);
		Assert.Same(audio.engineNoAccelClip, coast.clip);
		Assert.True(accel.isPlaying && coast.isPlaying && accel.loop && coast.loop);

		Do("run 0.1");
		// At idle the coasting source sits near half volume and the accelerating one is nearly
		// silent.
		Assert.InRange(coast.volume, 0.45f, 0.55f);
		Assert.True(accel.volume <= 0.05f);
		ControllerManager.gas = 1;
		// A second of full gas moves the volume to the accelerating source and raises its pitch
		// above 3.
		Do("run 1");
		Assert.True(accel.volume > 0.6f && accel.pitch > 3, "accel " + accel.volume + " " + accel.pitch);
		Assert.True(coast.volume <= 0.001f);
		ControllerManager.gas = 0;
		// Letting go hands the volume and the high pitch back to the coasting source within 0.4 s.
		Do("run 0.4");
		Assert.True(coast.volume > 0.55f && coast.pitch > 3, "coast " + coast.volume + " " + coast.pitch);
		Assert.True(accel.volume <= 0.05f);

		// Both sources follow ControllerManager.mute within one frame.
		ControllerManager.mute = true;
		Do("run 0.02");
		Assert.True(accel.mute && coast.mute);
		ControllerManager.mute = false;
		Do("run 0.02");
		Assert.False(accel.mute || coast.mute);
	}

	[Fact]
	public void MapTexture_IsTheRaceNumbersOne()
	{
		Race(15);
		Assert.Equal("Map15", GameObject.Find("Map").GetComponent<MeshRenderer>().material.mainTexture.name);
	}

	/// <summary>A fresh engine holding only what the build makes.</summary>
	static void Alone(System.Action build)
	{
		// The reset clears the running scene, so only the objects made in the lambda exist.
		Engine.Reset();
		Engine.Build(build);
	}

	[Fact]
	public void MapBuilder_KeySStepsLinesDrawingTheChosenCircuit_WrapsAfter14()
	{
		Program.Start("MapTools");
		MapBuilder builder = Object.FindObjectOfType<MapBuilder>();
		LineRenderer line = builder.GetComponent<LineRenderer>();
		// Each press of S steps to the next circuit. Fifteen presses wrap from 14 back to 0, hence
		// press % 15.
		for (int press = 1; press <= 15; press++)
		{
			Do("key S");
			int n = press % 15;
			Assert.Equal(n, builder.lineNumber);
			WaypointCircuit circuit = builder.transform.GetChild(n).GetComponent<WaypointCircuit>();
			// Circuit n has 4·(10+n) points plus one that closes the loop. For n = 2 that is 49.
			Assert.Equal(4 * (10 + n) + 1, line.positionCount);
			// The last index maps back to route point 0, so the line ends where it began.
			for (int i = 0; i < line.positionCount; i++) Assert.True(line.GetPosition(i) == circuit.GetRoutePoint(i % (line.positionCount - 1)).position);
			Transform start = builder.raceLines[n].GetChild(0);
			// The start and finish marker sits 0.2 above the first point of the chosen race line
			// and takes its rotation.
			Assert.True(builder.startFinish.transform.position == start.position + new Vector3(0, 0.2f, 0));
			Assert.True(builder.startFinish.transform.rotation == start.rotation);
		}
	}

	[Fact]
	public void MapCapture_ScalesAndFlattensVertices_CameraAtHalfTheFirstTwosDifference()
	{
		Program.Start("MapTools");
		MapCapture capture = Object.FindObjectOfType<MapCapture>();
		Do("run 0.02");
		Assert.True(capture.GetComponent<MeshFilter>().mesh.vertices[0] == new Vector3(1, 2, 3));
		Vector3[] verts = SceneKit.Get<Vector3[]>(capture, "verts");
		// All y values are flattened to 0.
		Assert.True(verts[0] == new Vector3(125, 0, 250) && verts[1] == new Vector3(-125, 0, 62.5f) && verts[2] == new Vector3(25, 0, -50));
		// The camera is placed at half the difference of the first two vertices: x (125 − −125)/2
		// = 125 and z (250 − 62.5)/2 = 93.75.
		Assert.True(SceneKit.Get<Transform>(capture, "camTransform").position == new Vector3(125, 0, 93.75f));
	}

	[Fact]
	public void MapCamera_FollowsTargetAtItsHeight_RotateCopiesYaw_OffHoldsZero()
	{
		Program.Start("MapTools");
		MapCamera map = Object.FindObjectOfType<MapCamera>();
		Transform target = map.target;
		target.position = new Vector3(5, 2, 7);
		target.rotation = Quaternion.Euler(10, 40, 0);
		Do("run 0.02");
		// The map camera sits over the target at height 30. It copies the target's 40° yaw and
		// drops its 10° pitch.
		Assert.True(map.transform.position == new Vector3(5, 30, 7));
		Assert.True(map.transform.rotation == Quaternion.Euler(0, 40, 0));

		map.rotateCamera = false;
		Do("key S");
		// With rotation off, the camera keeps the identity rotation and sits at the target's new x
		// with z 0.
		Assert.True(target.position.x == 5.5f && map.transform.position == new Vector3(5.5f, 30, 0));
		Assert.True(map.transform.rotation == Quaternion.identity);
	}

	[Fact]
	public void CameraRig_TakesTheMainCameraAndItsParentAsPivot()
	{
		TestRig rig = null;
		Transform pivot = null, cam = null;
		Alone(() =>
		{
			rig = Obj("Rig").AddComponent<TestRig>();
			pivot = Obj("Pivot", rig.transform).transform;
			// A second camera under the pivot is not chosen. The rig takes the one tagged
			// MainCamera and uses that camera's parent as its pivot.
			Obj("OtherCamera", pivot).AddComponent<Camera>();
			GameObject main = Obj("Camera", pivot, "MainCamera");
			main.AddComponent<Camera>();
			cam = main.transform;
		});
		Assert.Same(cam, SceneKit.Get<Transform>(rig, "m_Cam"));
		Assert.Same(pivot, SceneKit.Get<Transform>(rig, "m_Pivot"));
	}
}
