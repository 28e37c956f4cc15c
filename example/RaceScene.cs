// The host's part: the SingleRace scene built in code, as Unity's editor would hold it: one
// circuit that serves every track number, the race manager, HUD, race menu, touch controls,
// cameras, and the player and AI car prefabs (kept inactive).
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using static SceneKit;

public static class RaceScene
{
	/// <summary>Stadium circuit: two straights of this length joined by two half circles.</summary>
	public const float Straight = 160f, Radius = 30f;

	public static void Build()
	{
		PhysicMaterial trackPM = new PhysicMaterial("Track"), grassPM = new PhysicMaterial("Grass");
		Circuit(trackPM, grassPM);

		GameObject startFinish = Obj("StartFinish", null, "StartFinish");
		Add<BoxCollider>(startFinish, "isTrigger", true, "size", new Vector3(14, 2, 0.5f), "center", new Vector3(0, 1, 0));
		GameObject grid = Obj("Grid");
		grid.SetActive(false);

		// Cameras: the race camera rolls with the steering; the map camera looks down on the car.
		GameObject cam = Obj("MainCamera", null, "MainCamera");
		cam.AddComponent<Camera>();
		CameraTiltManager tilt = cam.AddComponent<CameraTiltManager>();
		cam.AddComponent<MusicParentManager>();
		GameObject rig = Obj("PlayerCameraController");
		Transform positions = Obj("CameraPositions", rig.transform).transform;
		GameObject mapPivot = Obj("MapCameraPivot");
		Camera mapCamera = Obj("MapCamera", mapPivot.transform).AddComponent<Camera>();
		mapCamera.orthographic = true;
		mapCamera.orthographicSize = 65;
		GameObject iconReference = Obj("MapIconReference", rig.transform);
		PlayerCameraManager cameraManager = Add<PlayerCameraManager>(rig, "camTransform", cam.transform, "cameraPositions", positions,
			"driverCamPos", Obj("DriverCamPos", positions, new Vector3(0, 0.9f, -0.2f)).transform,
			"bumperCamPos", Obj("BumperCamPos", positions, new Vector3(0, 0.4f, 1.1f)).transform,
			"mapCamera", mapCamera, "mapCameraPivot", mapPivot.transform, "mapIconReference", iconReference.transform,
			"mapIcon", Obj("MapIcon", iconReference.transform).transform, "cameraTrigger", "Camera");
		cam.transform.SetParent(rig.transform, false);
		GameObject map = Obj("Map");
		map.AddComponent<MeshRenderer>();
		Add<MapTextureSelecter>(map, "mapTextures", MapTextures());
		Skidmarks();

		// The race manager's object: RaceManager's Start runs before RaceUiManager's.
		GameObject canvas = Obj("Canvas");
		GameObject manager = Obj("RaceManager");
		GameObject posCanvas = Obj("PosImagesCanvas", canvas.transform);
		RaceManager race = Add<RaceManager>(manager, "playerCarPrefab", Car(true, trackPM, grassPM), "AiCarPrefab", Car(false, trackPM, grassPM),
			"GridPrefab", grid, "StartFinishPrefab", startFinish, "PosImagePrefab", PositionLabel(), "PosImagesCanvas", posCanvas,
			"trackColliderMaterial", new Material(), "playerCamera", cameraManager);
		RaceUiManager ui = manager.AddComponent<RaceUiManager>();
		RaceMenuManager menu = Add<RaceMenuManager>(manager, "pauseTrigger", "Pause",
			"moreGamesUrl", "https://example.invalid/more-games", "rateGameUrl", "https://example.invalid/rate");
		JoystickInputManager input = manager.AddComponent<JoystickInputManager>();

		// HUD gauges, hidden while paused.
		Transform gauges = Group("Gauges", canvas, out ButtonAnim gaugesAnim);
		ui.laptimeText = Text("LapTime", gauges);
		ui.raceTimeText = Text("RaceTime", gauges);
		ui.racePositonText = Text("Position", gauges);
		ui.racePositonBText = Text("PositionSuffix", gauges);
		ui.totalRacePositonText = Text("Racers", gauges);
		ui.currentLaptText = Text("Lap", gauges);
		ui.totalLapText = Text("TotalLaps", gauges);
		ui.speedText = Text("Speed", gauges);
		ui.speedTypeText = Text("SpeedUnit", gauges);
		ui.bestLapTimeText = Text("BestLap", gauges);
		ui.startFinishText = Text("StartFinishText", gauges);
		ui.dontLastTimerText = Text("DontLastTimer", gauges);
		ui.newLapCase = Obj("NewLapCase", canvas.transform);
		ui.newLapText = Text("NewLapText", ui.newLapCase.transform);
		ui.oldLapTimeCase = Obj("OldLapTimeCase", canvas.transform);
		ui.oldLapTimeText = Text("OldLapTime", ui.oldLapTimeCase.transform);
		ui.avergeTimeText = Text("LapTimeGap", ui.oldLapTimeCase.transform);
		Set(ui, "wrongWay", Sign("WrongWay", canvas.transform, "WRONG WAY"));
		Set(ui, "shortBipAudio", Audio(Obj("ShortBeep", manager.transform), Clip("ShortBeep", 0.2f)));
		Set(ui, "longBipAudio", Audio(Obj("LongBeep", manager.transform), Clip("LongBeep", 0.6f)));
		Set(ui, "finishBipAudio", Audio(Obj("FinishBeep", manager.transform), Clip("FinishBeep", 1f)));
		Set(ui, "timeTrialManagers", LapSigns("LapSign", canvas.transform));

		// Finish dialog with the result texts.
		Transform finish = Group("FinishDialog", canvas, out ButtonAnim finishAnim);
		ui.finisPosText = Text("FinishPosition", finish);
		ui.finisPosIndexText = Text("FinishPositionSuffix", finish);
		ui.finisAllPosText = Text("FinishRacers", finish);
		ui.finishBestLapTimeText = Text("FinishBestLap", finish);
		ui.finishRaceTimeText = Text("FinishRaceTime", finish);
		Set(ui, "timeTrialFinishManagers", LapSigns("FinishLap", finish));

		// Race menu, settings and control configuration.
		Transform menuButtons = Group("RaceMenu", canvas, out ButtonAnim menuAnim);
		Button("ResumeButton", menuButtons, menu.PauseGame);
		Button("RestartButton", menuButtons, menu.RestartGame);
		Button("MainMenuButton", menuButtons, menu.LoadMainMenu);
		Button("SettingsButton", menuButtons, menu.SettingOn);
		Button("MoreGamesButton", menuButtons, menu.MoreGames);
		Button("RateButton", menuButtons, menu.RateGame);
		Transform settings = Group("RaceSettings", canvas, out ButtonAnim settingsAnim);
		Button("SettingsBackButton", settings, menu.SettingOff);
		SettingsPanel(settings.gameObject, tilt, input);
		GameObject driveGraph = Obj("DriveGraph", canvas.transform);
		DriveGraphManager graph = Add<DriveGraphManager>(driveGraph, "baseImage", driveGraph.AddComponent<Image>(),
			"steerBase", Sign("SteerGraph", driveGraph.transform, "STEER"), "gasBase", Sign("GasGraph", driveGraph.transform, "GAS"),
			"brakeBase", Sign("BrakeGraph", driveGraph.transform, "BRAKE"));
		Button("DriveGraphButton", settings, graph.BaseMode);
		Button("CameraButton", settings, cameraManager.ChangeCameraMode);
		Button("MapModeButton", settings, cameraManager.ChangeMapCameraMode);
		Transform controls = Group("ControlButtons", canvas, out ButtonAnim controlsAnim);
		TouchControlManager touch = TouchControls(controls, menu);
		Button("ControlConfigButton", settings, menu.ConfigureButton).onClick.AddListener(touch.SettingModeOn);
		GameObject pauseParent = Obj("PauseButtonParent", canvas.transform);
		menu.pauseButton = Button("PauseButton", pauseParent.transform, menu.PauseGame);
		menu.pauseButtonParrent = pauseParent;
		menu.menuButtonsAnim = menuAnim;
		menu.SettingButtonsAnim = settingsAnim;
		menu.guagesAnim = gaugesAnim;
		menu.controlButtonsAnim = controlsAnim;
		menu.finishDialogAnim = finishAnim;
		Set(menu, "myScreenOnOff", LoadingScreen(canvas.transform, null, Color.black));
		Add<FpsData>(Text("Fps", canvas.transform).gameObject);
	}

	static void Circuit(PhysicMaterial trackPM, PhysicMaterial grassPM)
	{
		GameObject circuit = Obj("Circuit", null, "Circuit");
		Vector3 roadStart = Vector3.zero, last = Vector3.zero;
		int n = 0;
		for (float d = 0; d < 2 * Straight + 2 * Mathf.PI * Radius - 0.5f; d += 4f, n++)
		{
			Vector3 p = StadiumPoint(d);
			Obj("Waypoint" + n.ToString("000"), circuit.transform, p);
			// One road box for each run of waypoints that keeps its heading within a few degrees.
			if (n > 1 && Vector3.Angle(last - roadStart, p - last) > 12) { Road(roadStart, last, trackPM); roadStart = last; }
			last = p;
		}
		Road(roadStart, last, trackPM);
		Road(last, Vector3.zero, trackPM);
		circuit.AddComponent<WaypointCircuit>();
		GameObject grass = Obj("Grass");
		Add<BoxCollider>(grass, "sharedMaterial", grassPM, "size", new Vector3(600, 1, 300), "center", new Vector3(0, -0.52f, Radius));
	}

	/// <summary>The route point at a distance: the start straight runs along +x from the origin.</summary>
	static Vector3 StadiumPoint(float d)
	{
		float half = Straight / 2, arc = Mathf.PI * Radius;
		if (d < half) return new Vector3(d, 0, 0);
		d -= half;
		if (d < arc) return new Vector3(half + Radius * Mathf.Sin(d / Radius), 0, Radius - Radius * Mathf.Cos(d / Radius));
		d -= arc;
		if (d < Straight) return new Vector3(half - d, 0, 2 * Radius);
		d -= Straight;
		if (d < arc) return new Vector3(-half - Radius * Mathf.Sin(d / Radius), 0, Radius + Radius * Mathf.Cos(d / Radius));
		return new Vector3(-half + d - arc, 0, 0);
	}

	static void Road(Vector3 from, Vector3 to, PhysicMaterial trackPM)
	{
		GameObject road = Obj("Road");
		road.transform.position = (from + to) / 2;
		road.transform.rotation = Quaternion.LookRotation(to - from);
		Add<BoxCollider>(road, "sharedMaterial", trackPM, "size", new Vector3(12, 1, (to - from).magnitude + 1.5f), "center", new Vector3(0, -0.5f, 0));
	}

	static Texture[] MapTextures()
	{
		var textures = new Texture[15];
		for (int i = 0; i < 15; i++) textures[i] = Texture("Map" + (i + 1));
		return textures;
	}

	static void Skidmarks()
	{
		foreach (string name in new[] { "SkidmarksTrackFront", "SkidmarksTrackRear", "SkidmarksGrassFront", "SkidmarksGrassRear" })
		{
			GameObject g = Obj(name);
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			g.AddComponent<Skidmarks>();
		}
	}

	/// <summary>An object with a label: a child Text "label" holding the text, so `show` lists it while the object is on.</summary>
	static GameObject Sign(string name, Transform parent, string label)
	{
		GameObject g = Obj(name, parent);
		Text("label", g.transform, label);
		return g;
	}

	/// <summary>A ButtonAnim group under the canvas; its children are the group's buttons.</summary>
	static Transform Group(string name, GameObject canvas, out ButtonAnim anim)
	{
		GameObject g = Obj(name, canvas.transform);
		anim = g.AddComponent<ButtonAnim>();
		return g.transform;
	}

	static TTLapTimeManager[] LapSigns(string name, Transform parent)
	{
		var signs = new TTLapTimeManager[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject sign = Obj(name + (i + 1), parent);
			signs[i] = Add<TTLapTimeManager>(sign, "laptimeText", Text(name + (i + 1) + "Time", sign.transform), "timeAaverageText", Text(name + (i + 1) + "Gap", sign.transform));
			sign.SetActive(false);
		}
		return signs;
	}

	static GameObject PositionLabel()
	{
		// The prefab is active, kept under an inactive holder so it is neither found nor updated.
		GameObject holder = Obj("Prefabs");
		holder.SetActive(false);
		GameObject label = Obj("PositionLabel", holder.transform);
		label.AddComponent<Image>();
		Add<PositinImageManager>(label, "positionText", Text("PositionLabelText", label.transform));
		return label;
	}

	/// <summary>Touch controls: steering, gas, brake and the auto-gas brake slider, in screen points.</summary>
	static TouchControlManager TouchControls(Transform group, RaceMenuManager menu)
	{
		TouchControlManager touch = group.gameObject.AddComponent<TouchControlManager>();
		GameObject back = Button("TouchBackButton", group, touch.SettingModeOff).gameObject;
		back.GetComponent<Button>().onClick.AddListener(menu.ConfigureButtonClose);
		Set(touch, "steerButton", TouchButton("SteerButton", group, new Vector3(200, 150, 0), SlideTouchButton.SlideType.AxisHorizontal, false));
		Set(touch, "gasButton", TouchButton("GasButton", group, new Vector3(1150, 150, 0), SlideTouchButton.SlideType.BothVertical, false));
		Set(touch, "brakeButton", TouchButton("BrakeButton", group, new Vector3(1000, 150, 0), SlideTouchButton.SlideType.BothVertical, false));
		Set(touch, "brakeSlideButton", TouchButton("BrakeSlideButton", group, new Vector3(1000, 150, 0), SlideTouchButton.SlideType.BothVertical, false));
		Set(touch, "backButton", back);
		return touch;
	}

	static SlideTouchButton TouchButton(string name, Transform parent, Vector3 at, SlideTouchButton.SlideType type, bool negative)
	{
		GameObject g = Obj(name, parent);
		g.transform.localPosition = at;
		bool horizontal = type == SlideTouchButton.SlideType.AxisHorizontal;
		Vector3 step = horizontal ? new Vector3(100, 0, 0) : new Vector3(0, 100, 0);
		Image graphic = Image(name + "Knob", g.transform);
		GameObject setting = Obj(name + "Setting", g.transform);
		SlideTouchButton b = Add<SlideTouchButton>(g, "sliderGraphic", graphic, "slideType", type, "negativeMode", negative, "snapToFinger", true,
			"maxPos", Obj(name + "Max", g.transform, step).transform, "minPos", Obj(name + "Min", g.transform, -step).transform,
			"CenterPos", Obj(name + "Center", g.transform).transform, "snapTransform", Obj(name + "Snap", g.transform).transform,
			"slideSprite", Obj(name + "SlideSprite", g.transform), "touchSprite", Obj(name + "TouchSprite", g.transform), "SettingSprite", setting,
			"modeText", Text(name + "Mode", setting.transform), "buttonColors", new[] { graphic.gameObject.AddComponent<ButtonColor>() },
			"defaultButtonType", SlideTouchButton.ButtonType.Slide);
		Button(name + "ModeButton", setting.transform, b.ChangeMode);
		Button(name + "DefaultButton", setting.transform, b.DefaultMaode);
		return b;
	}

	/// <summary>A car prefab, kept inactive: the player's or an AI car.</summary>
	static GameObject Car(bool player, PhysicMaterial trackPM, PhysicMaterial grassPM)
	{
		GameObject car = Obj(player ? "PlayerCar" : "AiCar", null, "Racer");
		car.SetActive(false);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 250;
		Transform t = car.transform;
		var wheels = new WheelCollider[4];
		var effects = new WheelEffects[4];
		string[] wheelNames = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
		for (int i = 0; i < 4; i++)
		{
			GameObject w = Obj(wheelNames[i], t, new Vector3(i % 2 == 0 ? -0.5f : 0.5f, 0.2f, i < 2 ? 0.6f : -0.6f));
			wheels[i] = Add<WheelCollider>(w, "radius", 0.25f, "suspensionDistance", 0.2f);
			effects[i] = Add<WheelEffects>(w, "skidCaller", car, "tireType", i < 2 ? 0 : 1, "trackPM", trackPM, "grassPM", grassPM);
		}
		Add<BoxCollider>(Obj("Body", t, "Car"), "size", new Vector3(1.2f, 0.6f, 2f), "center", new Vector3(0, 0.6f, 0));
		Add<BoxCollider>(Obj("SideTrigger", t, "SideTrigger"), "isTrigger", true, "size", new Vector3(1.3f, 0.4f, 2f), "center", new Vector3(0, 0.6f, 0));
		Add<BoxCollider>(Obj("OvertakeZone", t, "OvertakeTrigger"), "isTrigger", true, "size", new Vector3(3f, 0.4f, 6f), "center", new Vector3(0, 0.6f, 4.5f));
		if (player) car.AddComponent<PlayerCarController>();
		CarController controller = Add<CarController>(car, "m_WheelColliders", wheels, "m_Topspeed", 80f, "m_FullTorqueOverAllWheels", 400f,
			"m_ReverseTorque", 200f, "m_BrakeTorque", 200f, "m_MaxHandbrakeTorque", 2000f);
		Transform routePos = Obj("RoutePos", t).transform;
		AiController ai = Add<AiController>(car, "target", Obj("Target", t).transform, "speedDetectTarget", Obj("SpeedDetectTarget", t).transform,
			"speedOffsetTarget", Obj("SpeedOffsetTarget", t).transform, "RoutePosTransform", routePos, "RoutePosMasure", Obj("RoutePosMasure", routePos).transform);
		ai.playerControl = player;
		RaceDialogs dialogs = Add<RaceDialogs>(car, "racerType", player ? RaceDialogs.RacerType.Player : RaceDialogs.RacerType.AI);
		SenorsManager sensors = car.AddComponent<SenorsManager>();
		string[] sensorNames = { "FrontSensor", "RearSensor", "LeftSensor", "RightSensor" };
		Vector3[] sensorAt = { new Vector3(0, 0.6f, 1.3f), new Vector3(0, 0.6f, -1.3f), new Vector3(-1f, 0.6f, 0), new Vector3(1f, 0.6f, 0) };
		for (int i = 0; i < 4; i++)
		{
			GameObject s = Obj(sensorNames[i], t, sensorAt[i]);
			Add<BoxCollider>(s, "isTrigger", true, "size", i < 2 ? new Vector3(1f, 0.4f, 0.6f) : new Vector3(0.6f, 0.4f, 1.6f));
			Add<Triggers>(s, "triggerType", i, "sensManager", sensors);
		}
		GameObject checker = Obj("LapChecker", t, new Vector3(0, 0.6f, 0));
		Add<BoxCollider>(checker, "isTrigger", true, "size", new Vector3(0.2f, 0.2f, 0.2f));
		Add<StartFinishChecker>(checker, "racedialog", dialogs);
		Add<KartingCarAudio>(car, "engineAccelClip", Clip("EngineAccel", 4), "engineNoAccelClip", Clip("EngineCoast", 4));
		Add<TireSoundsManager>(car, "myCarController", controller, "wheels", effects,
			"skidAudioSource", Audio(Obj("SkidAudio", t), Clip("Skid", 3), true), "grassAudioSource", Audio(Obj("GrassAudio", t), Clip("Grass", 3), true));
		Obj("BrakeLight", t, new Vector3(0, 0.5f, -1f)).AddComponent<MeshRenderer>();
		Add<BrakeLight>(t.Find("BrakeLight").gameObject, "car", controller);
		GameObject driver = Obj("Driver", t, new Vector3(0, 0.5f, -0.2f));
		driver.AddComponent<Animator>();
		Add<Driver>(driver, "playerCar", player, "myCarController", controller);
		GameObject axle = Obj("FrontAxel", t, new Vector3(0, 0.2f, 0.6f));
		Add<FrontAxel>(axle, "leftAxel", Obj("LeftAxel", axle.transform).transform, "leftRot", Obj("LeftRot", axle.transform).transform,
			"rightAxel", Obj("RightAxel", axle.transform).transform, "rightRot", Obj("RightRot", axle.transform).transform, "myCarController", controller);
		Add<Mudguard>(Obj("MudguardL", t, new Vector3(-0.5f, 0.4f, 0.6f)), "carController", controller);
		Add<Mudguard>(Obj("MudguardR", t, new Vector3(0.5f, 0.4f, 0.6f)), "carController", controller);
		Add<Suspension>(Obj("SuspensionL", t), "wheel", wheels[0].gameObject);
		Add<Suspension>(Obj("SuspensionR", t), "wheel", wheels[1].gameObject);
		car.AddComponent<CarUserControl>();
		GameObject icon = Obj("CarMapIcon", t);
		Add<MapIcon>(icon, "myRaceDialogs", dialogs, "playerCar", player, "iconTrans", Obj("IconSprite", icon.transform).transform);
		return car;
	}
}
