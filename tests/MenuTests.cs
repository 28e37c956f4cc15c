// The intro, the main menu and its panels, single race setup, settings, music and joystick
// navigation, driven as a user would.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the intro and main menu the way a user would. It sends text commands through Do and reads
/// results back through On, Get, Value, Program.Show and PlayerPrefs. Restart relaunches the game
/// so a test can check what a second launch restores or does differently: the splash counter, the
/// banner, saved race choices and settings. Most tests first run the clock for 8 s, which is enough
/// to leave the intro and reach the main menu.
/// </summary>
public class MenuTests : GameTest
{
	[Fact]
	public void IntroFillsTheBarCountsTheSplashAndLoadsTheMenu()
	{
		// At 2.5 s the bar has not started filling, yet this first launch has already stored a
		// splash count of 1.
		Do("run 2.5");
		Assert.Contains("LoadingBar: filled 0.00", Program.Show());
		Assert.Contains("LoadingText: LOADING\n", Program.Show());
		Assert.True(On("GoKartIcon"));
		Assert.Equal(1f, Get<Image>("ScreenMask").color.a);
		Assert.Equal(1, PlayerPrefs.GetInt("SplashAd"));
		Image bar = Get<Image>("LoadingBar");
		var fills = new List<float>();
		// The bar is sampled every 0.02 s until the level changes. The 10 s cap ends the loop even
		// if the menu never loads.
		while (Application.loadedLevelName == "Intro" && Time.time < 10) { fills.Add(bar.fillAmount); Do("run 0.02"); }
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.InRange(Time.time, 3.2f, 4.5f);
		// Comparing the samples with their sorted copy proves the fill never goes back. The bar
		// must also pass exactly 0.1 on one sample and end full.
		Assert.Equal(fills.OrderBy(f => f), fills);
		Assert.Contains(0.1f, fills);
		Assert.True(fills.Last() >= 1);
		Assert.True(On("MusicAudioSource") && On("AdsManager"));
		// Only the relaunch that runs for a second adds to the splash count, so after two restarts
		// it reads 2 and not 3.
		Restart();
		Do("run 1");
		Restart();
		Assert.Equal(2, PlayerPrefs.GetInt("SplashAd"));
	}

	[Fact]
	public void MenuPanelsOpenAndCloseExitQuitsLinksOpenAndBannerFromSecondLaunch()
	{
		// Links are opened by writing to the engine output, so capturing it shows which link each
		// button opened.
		var output = new StringWriter();
		Engine.Output = output;
		Do("run 8");
		// On the first launch no banner shows, even after 8 s.
		Assert.False(Get<AdsWiewManager>("AdsManager").bannerIsShowing);
		// Each triple names the button that opens a panel, a control found only inside that panel,
		// and the control that closes it. The cup race back button fills both of the last two
		// roles.
		foreach (var (open, inside, close) in new[] { ("SingleRaceButton", "StartButton", "SingleRaceBackButton"),
			("CupRaceButton", "CupRaceBackButton", "CupRaceBackButton"), ("SettingsButton", "ControlSettingsButton", "SettingsBackButton"),
			("ExitButton", "YesButton", "NoButton") })
		{
			Do("click " + open, "run 1");
			// The triple's first name is passed as the failure message, so a failing assertion
			// names the panel.
			Assert.True(On(inside) && !On(open), open);
			Do("click " + close, "run 1");
			Assert.True(On(open) && !On(inside), close);
		}
		Do("click SettingsButton", "run 1", "click ControlSettingsButton", "run 1");
		// Control settings sits inside settings, so its back button returns to settings and not to
		// the main menu.
		Assert.True(On("ControlSettingsBackButton") && !On("SettingsBackButton"));
		Do("click ControlSettingsBackButton", "run 1");
		Assert.True(On("SettingsBackButton") && !On("ControlSettingsBackButton") && !On("SettingsButton"));
		// Escape steps back one level at a time: from control settings to settings, then to the
		// main menu.
		Do("click ControlSettingsButton", "run 1", "key Escape", "run 1");
		Assert.True(On("SettingsBackButton") && !On("ControlSettingsBackButton"));
		Do("key Escape", "run 1");
		Assert.True(On("SettingsButton") && !On("SettingsBackButton"));
		Do("click SingleRaceButton", "run 1", "key Escape", "run 1");
		Assert.True(On("SingleRaceButton") && !On("StartButton"));
		// Each link button writes its own open request to the captured output.
		Do("click MoreGamesButton", "click RateButton");
		Assert.Contains("open https://example.invalid/more-games", output.ToString());
		Assert.Contains("open https://example.invalid/rate", output.ToString());
		Do("click ExitButton", "run 1", "click YesButton");
		Assert.True(Engine.QuitRequested);

		// From the second launch on, the banner shows on the main menu. It hides while control
		// settings is open and comes back on leaving it.
		Restart();
		Do("run 8");
		AdsWiewManager ads = Get<AdsWiewManager>("AdsManager");
		Assert.True(ads.bannerIsShowing);
		Do("click SettingsButton", "run 1", "click ControlSettingsButton");
		Assert.False(ads.bannerIsShowing);
		Do("run 1", "click ControlSettingsBackButton");
		Assert.True(ads.bannerIsShowing);
	}

	[Fact]
	public void SingleRaceChoicesAreKeptRestoredAndLoadTheRace()
	{
		Do("run 8", "click SingleRaceButton", "run 1");
		// The track choice starts at the first track, so the previous-track button is disabled.
		Assert.False(Get<Button>("PrevTrackButton").interactable);
		// Two presses of Next move from track 1 to 3. The map texture is named after the track
		// number.
		Do("click NextTrackButton", "click NextTrackButton");
		Assert.Equal(3, Value("TrackSlider"));
		Assert.Equal("Map3", Get<MeshRenderer>("TrackMap").sharedMaterial.mainTexture.name);
		// Track 15 is the last one, so Next is disabled there. Prev then moves to 14 and enables
		// Next again.
		Do("slide TrackSlider 15");
		Assert.True(!Get<Button>("NextTrackButton").interactable && Get<Button>("PrevTrackButton").interactable);
		Assert.Equal("Map15", Get<MeshRenderer>("TrackMap").sharedMaterial.mainTexture.name);
		Do("click PrevTrackButton");
		Assert.True(Get<Button>("NextTrackButton").interactable);
		// Race mode -1 covers the lap, opponent and difficulty choices and locks the lap slider at
		// 1 within its range of 1 to 5.
		Do("slide RaceModeSlider -1");
		Assert.True(On("LapCover") && On("OpponentCover") && On("DifficultyCover"));
		Assert.Contains("slider LapSlider: 1 (1..5) locked", Program.Show());
		Do("slide RaceModeSlider 0");
		Assert.False(On("LapCover") || On("OpponentCover") || On("DifficultyCover"));
		// Race mode 1 covers only the opponent choice.
		Do("slide LapSlider 3", "slide OpponentSlider 5", "slide DifficultySlider 2", "slide DirectionSlider 1", "slide RaceModeSlider 1");
		Assert.True(On("OpponentCover") && !On("LapCover") && !On("DifficultyCover"));
		Do("click StartButton", "run 0.5");
		Assert.True(On("ScreenOnOff"));
		Do("run 5.5");
		Assert.Contains("LoadingText: LOADING", Program.Show());
		while (Application.loadedLevelName == "MainMenu" && Time.time < 40) Do("run 0.1");
		Assert.Equal("SingleRace", Application.loadedLevelName);
		// The loader receives track 14, 3 laps and difficulty 2. It also receives 3 opponents even
		// though the covered opponent slider reads 5, because mode 1 is a knockout race. Direction
		// 1 gives the reverse direction.
		Assert.Equal((14, 3, 3, 2), (RaceLoader.numberOfRace, RaceLoader.totalLap, RaceLoader.opponent, RaceLoader.difficulty));
		Assert.Equal((RaceManager.RD.ReverseDirection, RaceManager.RaceType.KnockoutRace), (RaceLoader.raceDirection, RaceLoader.raceType));

		Restart();
		Do("run 8", "click SingleRaceButton", "run 1");
		string[] sliders = { "TrackSlider", "RaceModeSlider", "DirectionSlider", "LapSlider", "OpponentSlider", "DifficultySlider" };
		// After a relaunch every slider returns to its last value, and the covers match the
		// restored mode.
		Assert.Equal(new float[] { 14, 1, 1, 3, 5, 2 }, sliders.Select(Value));
		Assert.True(On("OpponentCover") && !On("LapCover"));
		Assert.Equal("Map14", Get<MeshRenderer>("TrackMap").sharedMaterial.mainTexture.name);
	}

	[Fact]
	public void SettingsAreSavedAppliedAndRestored()
	{
		string[] sliders = { "MusicVolSlider", "SfxVolSlider", "SpeedTypeSlider", "SkidmarkSlider", "AntiAliasingSlider", "CamTiltSlider", "SteeringSensSlider", "BrakePowerSlider" };
		// A speed type of -1 and an anti-aliasing choice of 2 are applied as shown in the checks
		// below.
		float[] values = { 0.7f, 0.4f, -1, 1, 2, 1, 1.5f, 0.8f };
		Do("run 8", "click SettingsButton", "run 1");
		for (int i = 0; i < sliders.Length; i++) Do("slide " + sliders[i] + " " + values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
		// Pass 0 checks the values just set. Pass 1 checks the same values after a relaunch, which
		// proves they were saved and restored.
		for (int pass = 0; pass < 2; pass++)
		{
			Do("run 0.1");
			// Anti-aliasing slider value 2 gives QualitySettings.antiAliasing 4.
			Assert.Equal((0.7f, 0.4f, -1, 1, 4), (SetupsManager.musicVol, SetupsManager.sfxVol, SetupsManager.speedType, SetupsManager.skidmarkMode, QualitySettings.antiAliasing));
			Assert.Equal(0.7f, Get<AudioSource>("MusicAudioSource").volume, 3);
			// Camera tilt, steering sensitivity and brake power are read back only through
			// PlayerPrefs.
			Assert.Equal((1, 1.5f, 0.8f), (PlayerPrefs.GetInt("CameraTilt"), PlayerPrefs.GetFloat("SteeringSens"), PlayerPrefs.GetFloat("BrakePower")));
			Assert.Equal(values, sliders.Select(Value));
			Restart();
			Do("run 8", "click SettingsButton", "run 1");
		}
	}

	[Fact]
	public void MusicLoopsFadesFinishesAndPausesWithTime()
	{
		Do("run 2");
		AudioSource music = Get<AudioSource>("MusicAudioSource");
		GameMusicManager manager = music.GetComponent<GameMusicManager>();
		Assert.True(music.isPlaying && music.loop);
		Assert.Equal("MenuMusic", music.clip.name);
		// Raising the volume keeps the same audio source playing; it does not replace it.
		Do("run 6", "click SettingsButton", "run 1", "slide MusicVolSlider 1", "run 0.1");
		Assert.Same(music, Get<AudioSource>("MusicAudioSource"));
		Assert.True(music.isPlaying);
		Assert.Equal(1f, music.volume);
		// The music source follows the main camera's position.
		GameObject.Find("MainCamera").transform.position = new Vector3(3, 4, 5);
		Do("run 0.1");
		Assert.Equal(new Vector3(3, 4, 5), music.transform.position);
		// Near the clip's end the looping clip wraps back to its start.
		music.time = 59.9f;
		Do("run 0.2");
		Assert.True(music.isPlaying && music.time < 1);

		// StopMusics fades out: about half volume after 1.5 s, silent and stopped by 3.1 s.
		manager.StopMusics();
		Do("run 1.5");
		Assert.True(music.isPlaying);
		Assert.InRange(music.volume, 0.4f, 0.6f);
		Do("run 1.6");
		Assert.False(music.isPlaying);

		// PlayMusics switches to a race track and fades it in at the same rate.
		manager.PlayMusics();
		Do("run 1.5");
		Assert.StartsWith("RaceMusic", music.clip.name);
		Assert.InRange(music.volume, 0.4f, 0.6f);
		// Finish music starts at full volume without looping, so it stops on its own within 15 s.
		manager.PlayFinishMusic();
		Do("run 0.1");
		Assert.Equal(("FinishMusic", 1f, false), (music.clip.name, music.volume, music.loop));
		Do("run 15");
		Assert.False(music.isPlaying);

		// A track started while a fade-out is still running plays on.
		manager.StopMusics();
		manager.PlayMenuMusic();
		Do("run 1");
		float at = music.time;
		// With the time scale at 0 the music pauses and keeps its position, then resumes from
		// there when time runs again.
		Time.timeScale = 0;
		Do("run 1");
		Assert.False(music.isPlaying);
		Assert.Equal(at, music.time);
		Time.timeScale = 1;
		Do("run 0.5");
		Assert.True(music.isPlaying && music.time > at);
	}

	[Fact]
	public void AJoystickSwitchesButtonNavigationOn()
	{
		// The joystick pass comes first, because the pad must be connected before launch. The
		// second pass relaunches without one.
		foreach (bool joystick in new[] { true, false })
		{
			if (!joystick) Restart();
			if (joystick) Do("joystick Pad");
			Do("run 8");
			Navigation.Mode expected = joystick ? Navigation.Mode.Automatic : Navigation.Mode.None;
			Assert.Equal(joystick, Object.FindObjectOfType<EventSystem>().sendNavigationEvents);
			Assert.Equal(expected, Get<Button>("SettingsButton").navigation.mode);
			// The button list must not be empty; otherwise the All check below would pass on
			// nothing.
			Assert.NotEmpty(Object.FindObjectOfType<EventSelecter>().buttns);
			Assert.All(Object.FindObjectOfType<EventSelecter>().buttns, b => Assert.Equal(expected, b.navigation.mode));
		}
	}
}
