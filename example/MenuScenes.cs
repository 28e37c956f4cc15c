// The host's part: the Intro and MainMenu scenes built in code, as Unity's editor would hold them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

public static class MenuScenes
{
	public static void Intro()
	{
		Transform canvas = Obj("IntroCanvas").transform;
		Text("Title", canvas, "KART RACING");
		Image bar = Image("LoadingBar", canvas);
		bar.fillAmount = 0;
		Add<GameIntroManager>(canvas.gameObject, "loadingBar", bar);
		LoadingScreen(canvas, "introMode", Color.clear);
		// The music lives on from here through every scene (DontDestroyOnLoad), as does the ad manager.
		GameObject music = Obj("MusicAudioSource", null, "GameMusic");
		Audio(music, null);
		Add<GameMusicManager>(music, "menuMusic", Clip("MenuMusic", 60), "finishMusic", Clip("FinishMusic", 15),
			"raceMusics", new[] { Clip("RaceMusic1", 90), Clip("RaceMusic2", 90), Clip("RaceMusic3", 90) });
		Obj("AdsManager").AddComponent<AdsWiewManager>();
		Obj("SplashAds").AddComponent<StartAppSplashAdsWiewer>();
		Obj("BackButtonAds").AddComponent<StartAppBackPlugin>();
		Text("FpsText", canvas).gameObject.AddComponent<FpsData>();
		Obj("MainCamera", null, "MainCamera").AddComponent<Camera>();
	}

	public static void MainMenu()
	{
		GameObject cam = Obj("MainCamera", null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<MusicParentManager>();
		GameObject events = Obj("EventSystem");
		events.AddComponent<EventSystem>();
		Add<EventSelecter>(events, "navOn", new Navigation { mode = Navigation.Mode.Automatic }, "navOff", new Navigation { mode = Navigation.Mode.None });

		Transform canvas = Obj("MenuCanvas").transform;
		GameObject menu = Obj("MainMenu", canvas);
		MainMenuManger m = Add<MainMenuManger>(menu, "moreGamesUrl", "https://example.invalid/more-games", "rateGameUrl", "https://example.invalid/rate");
		SingleRaceManager s = menu.AddComponent<SingleRaceManager>();

		m.mainButtonsAnim = Group(canvas, "MainButtons", "MAIN MENU", ("SingleRaceButton", m.SingleRaceMenuOpen), ("CupRaceButton", m.CupRaceMenuOpen),
			("SettingsButton", m.SettingsOpen), ("MoreGamesButton", m.MoreGames), ("RateButton", m.RateGame), ("ExitButton", m.ExitGamePanelOn));
		m.cupRaceButtonsAnim = Group(canvas, "CupRacePanel", "CUP RACE", ("CupRaceBackButton", m.CupRaceMenuClose));
		m.controlSettingsAnim = Group(canvas, "ControlSettingsPanel", "CONTROL SETTINGS", ("ControlSettingsBackButton", m.ControlSettingsClose));
		m.exitPanelAnim = Group(canvas, "ExitPanel", "EXIT GAME?", ("YesButton", m.ExitGame), ("NoButton", m.ExitGamePanelOff));

		m.settingButtonsAnim = Group(canvas, "SettingsPanel", "SETTINGS", ("ControlSettingsButton", m.ControlSettingsOpen), ("SettingsBackButton", m.SettingsClose));
		SettingsPanel(m.settingButtonsAnim.gameObject, null, null);

		// Single race: SingleRaceManager wires the track buttons and the track and mode sliders itself.
		ButtonAnim single = m.singleRaceButtonsAnim = Group(canvas, "SingleRacePanel", "SINGLE RACE", ("StartButton", m.StartSingleRace),
			("SingleRaceBackButton", m.SingleRaceMenuClose), ("PrevTrackButton", null), ("NextTrackButton", null));
		Transform r = single.transform;
		Material map = new Material { name = "MapMaterial" };
		Obj("TrackMap", r).AddComponent<MeshRenderer>().sharedMaterial = map;
		Texture[] maps = new Texture[15];
		for (int i = 0; i < maps.Length; i++) maps[i] = Texture("Map" + (i + 1));
		Slider lap = Slider("LapSlider", r, 1, 5, true, s.LapChange), opponent = Slider("OpponentSlider", r, 1, 9, true, s.OpponentChange),
			difficulty = Slider("DifficultySlider", r, 0, 2, true, s.DifficultyChange);
		Fill(s, "mapTextures", maps, "mapMaterial", map, "startButton", Find<Button>(r, "StartButton"),
			"nextTrackButton", Find<Button>(r, "NextTrackButton"), "prevTrackButton", Find<Button>(r, "PrevTrackButton"),
			"trackSlider", Slider("TrackSlider", r, 1, 15, true), "raceModeSlider", Slider("RaceModeSlider", r, -1, 1, true),
			"directionSlider", Slider("DirectionSlider", r, 0, 1, true, s.DirectionChange), "lapSlider", lap, "opponentSlider", opponent,
			"difficultySlider", difficulty, "lapCover", Obj("LapCover", lap.transform), "opponentCover", Obj("OpponentCover", opponent.transform),
			"difficultyCover", Obj("DifficultyCover", difficulty.transform));

		// The loading screen fades the menu in, hides itself, and comes back to load the race.
		ScreenOnOff screen = LoadingScreen(canvas, "maimenuMode", Color.black, s);
		Fill(m, "myScreenOnOff", screen);
	}

	/// <summary>A ButtonAnim group with a title and its buttons as children, hidden until shown.</summary>
	static ButtonAnim Group(Transform canvas, string name, string title, params (string name, UnityAction click)[] buttons)
	{
		GameObject g = Obj(name, canvas);
		Text("Title", g.transform, title);
		foreach (var b in buttons) Button(b.name, g.transform, b.click);
		return g.AddComponent<ButtonAnim>();
	}

	static T Find<T>(Transform parent, string name) { return parent.Find(name).GetComponent<T>(); }
}
