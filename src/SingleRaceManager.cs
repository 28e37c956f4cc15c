/*
 * Runs the single-race setup screen. Start restores the last choices from PlayerPrefs into the
 * sliders, and the change handlers copy each edit into the static RaceLoader fields. Track choice
 * always goes through trackSlider: the arrow buttons only move its value, and TrackChange, fired
 * by onValueChanged, swaps the map texture and the arrow states. ModeChange locks the settings a
 * mode ignores. StartSingleRace reads every slider again, applies mode overrides, saves all
 * choices and loads the SingleRace scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleRaceManager : MonoBehaviour
{
	[SerializeField] Texture[] mapTextures;
	[SerializeField] Material mapMaterial;
	[SerializeField] Button startButton;
	[SerializeField] Button nextTrackButton;
	[SerializeField] Button prevTrackButton;
	[SerializeField] Slider trackSlider;
	[SerializeField] Slider raceModeSlider;
	[SerializeField] Slider directionSlider;
	[SerializeField] Slider lapSlider;
	[SerializeField] Slider opponentSlider;
	[SerializeField] Slider difficultySlider;

	[SerializeField]GameObject lapCover;
	[SerializeField]GameObject opponentCover;
	[SerializeField]GameObject difficultyCover;
		
	private int track;
	private int raceMode;
	private int trackDirection;
	private int totalLap;
	private int totalOpponent;
	private int difficul;
	/// <summary>
	/// Listeners are added before Start assigns slider values, so those assignments can already
	/// fire TrackChange and ModeChange.
	/// </summary>
	void Awake ()
	{
		nextTrackButton.onClick.AddListener (() => {NextTrack ();});
		prevTrackButton.onClick.AddListener (() => {PrevTrack ();});
		trackSlider.onValueChanged.AddListener ((float o) => {TrackChange ();});
		raceModeSlider.onValueChanged.AddListener ((float o) => {ModeChange ();});
	}
	void Start () {

		// GetInt gives 0 for a missing key, so a first launch uses track 1; tracks are 1-based,
		// and track n shows mapTextures[n - 1].
		track = PlayerPrefs.GetInt ("SingleRaceTrack");
		if(track == 0)
		{
			track = 1;
		}
		trackSlider.value = track;
		RaceLoader.numberOfRace = track;
		// Arrow states are set here as well, because assigning a value equal to the slider's
		// current one fires no TrackChange.
		if(track >= (int)trackSlider.maxValue)
		{
			nextTrackButton.interactable = false;
		}
		if(track <= (int)trackSlider.minValue)
			prevTrackButton.interactable = false;
		mapMaterial.mainTexture = mapTextures[track - 1];

		raceMode = PlayerPrefs.GetInt ("SingleRaceMode");
		raceModeSlider.value = raceMode;
		// Called directly for the same reason, so the covers and RaceLoader.raceType match the
		// restored mode.
		ModeChange ();
		trackDirection = PlayerPrefs.GetInt ("SingleRaceTrackDirection");
		directionSlider.value = trackDirection;
		totalLap = PlayerPrefs.GetInt ("SingleRaceTotalLap");
		// Zero means the key was never saved; lap and opponent counts fall back to 1.
		if(totalLap == 0)
		{
			totalLap = 1;
		}
		lapSlider.value = totalLap;
		totalOpponent = PlayerPrefs.GetInt ("SingleRaceTotalOpponent");
		if(totalOpponent == 0)
		{
			totalOpponent = 1;
		}
		opponentSlider.value = totalOpponent;
		difficul = PlayerPrefs.GetInt ("SingleRaceDiffficulty");
		difficultySlider.value = difficul;
		RaceLoader.difficulty = difficul;

	}
	/// <summary>
	/// Writing trackSlider.value fires TrackChange, which updates the texture and arrows. For
	/// example, with max 5 and value 5, track becomes 6, is clamped to 5, and nothing changes.
	/// </summary>
	public void NextTrack()
	{
		track = (int)trackSlider.value;
		track += 1;
		if(track >= (int)trackSlider.maxValue)
		{
			track = (int)trackSlider.maxValue;
		}
		trackSlider.value = track;

	}
	public void PrevTrack()
	{
		track = (int)trackSlider.value;
		track -= 1;
		if(track <= (int)trackSlider.minValue)
		{
			track = (int)trackSlider.minValue;
		}
		trackSlider.value = track;
	}
	/// <summary>
	/// Each end disables its arrow, and the later checks re-enable it once the track leaves that
	/// end; with min 1, moving from 1 to 2 turns prev back on.
	/// </summary>
	public void TrackChange()
	{
				track = (int)trackSlider.value;
				mapMaterial.mainTexture = mapTextures[track - 1];
				if(track >= (int)trackSlider.maxValue)
				{
					nextTrackButton.interactable = false;
				}
				if(track <= (int)trackSlider.minValue)
				{
					prevTrackButton.interactable = false;
				}
				if(nextTrackButton.interactable == false && track != (int)trackSlider.maxValue)
				{
					nextTrackButton.interactable = true;
				}
				if(prevTrackButton.interactable == false && track != (int)trackSlider.minValue)
				{
					prevTrackButton.interactable = true;
				}
	}
	/// <summary>
	/// Slider values -1, 0 and 1 select time trial, normal and knockout; other values match no case
	/// and change nothing. A cover is shown exactly when its slider is locked.
	/// </summary>
	public void ModeChange()
	{
		raceMode = (int)raceModeSlider.value;

		switch (raceMode) {
						case -1:
								RaceLoader.raceType = RaceManager.RaceType.TimeTrial;

								difficultySlider.interactable = false;
								difficultyCover.SetActive (true);
								opponentSlider.interactable = false;
								opponentCover.SetActive (true);
								lapSlider.interactable = false;
								lapCover.SetActive (true);
								break;
						case 0:
								RaceLoader.raceType = RaceManager.RaceType.NormalRace;
								difficultySlider.interactable = true;
								difficultyCover.SetActive (false);
								opponentSlider.interactable = true;
								opponentCover.SetActive (false);
								lapSlider.interactable = true;
								lapCover.SetActive (false);
								break;
						case 1:
								RaceLoader.raceType = RaceManager.RaceType.KnockoutRace;
								difficultySlider.interactable = true;
								difficultyCover.SetActive (false);
								opponentSlider.interactable = false;
								opponentCover.SetActive (true);
								lapSlider.interactable = true;
								lapCover.SetActive (false);
								break;
		}
	}
	/// <summary>
	/// DirectionChange, LapChange, OpponentChange and DifficultyChange share one pattern: read the
	/// slider, save it under its key at once and copy it to RaceLoader; here 0 maps to normal and 1
	/// to reverse.
	/// </summary>
	public void DirectionChange()
	{
				trackDirection = (int)directionSlider.value;
				PlayerPrefs.SetInt ("SingleRaceTrackDirection",trackDirection);
				switch (trackDirection) 
					{
								case 0:
									RaceLoader.raceDirection = RaceManager.RD.NormalDirection;
									break;
								case 1:
										RaceLoader.raceDirection = RaceManager.RD.ReverseDirection;
										break;
					}
	}
	public void LapChange()
	{
		totalLap = (int)lapSlider.value;
		PlayerPrefs.SetInt ("SingleRaceTotalLap", totalLap);
		RaceLoader.totalLap = totalLap;
	}
	public void OpponentChange()
	{
		totalOpponent = (int)opponentSlider.value;
		PlayerPrefs.SetInt ("SingleRaceTotalOpponent", totalOpponent);
		RaceLoader.opponent = totalOpponent;
	}
	public void DifficultyChange ()
	{
		difficul = (int)difficultySlider.value;
		PlayerPrefs.SetInt ("SingleRaceDiffficulty", difficul);
		RaceLoader.difficulty = difficul;
	}
	/// <summary>
	/// Sliders are read again, so RaceLoader matches the screen even if a change handler never ran;
	/// raceMode is the field ModeChange last set.
	/// </summary>
	public void StartSingleRace()
	{
				track = (int)trackSlider.value;
				RaceLoader.numberOfRace = track;
				trackDirection = (int)directionSlider.value;

				switch (trackDirection) {
							case 0:
									RaceLoader.raceDirection = RaceManager.RD.NormalDirection;
									break;
							case 1:
									RaceLoader.raceDirection = RaceManager.RD.ReverseDirection;
									break;
				}
				totalLap = (int)lapSlider.value;
				RaceLoader.totalLap = totalLap;
				totalOpponent = (int)opponentSlider.value;
				RaceLoader.opponent = totalOpponent;
				difficul = (int)difficultySlider.value;
				RaceLoader.difficulty = difficul;
				// Time trial forces 5 laps and no opponents, and knockout sets the opponent count
				// to the lap count, so 3 laps gives 3 opponents. These overrides reach only
				// RaceLoader; the prefs below keep the slider values.
				if(raceMode == -1)
				{
					RaceLoader.totalLap = 5;
					RaceLoader.opponent = 0;
				}
				if(raceMode == 1)
				{
					RaceLoader.opponent = RaceLoader.totalLap;
				}
				PlayerPrefs.SetInt ("SingleRaceTrack", track);
				PlayerPrefs.SetInt ("SingleRaceMode", raceMode);
				PlayerPrefs.SetInt ("SingleRaceTrackDirection",trackDirection);
				PlayerPrefs.SetInt ("SingleRaceTotalLap",totalLap);
				PlayerPrefs.SetInt ("SingleRaceTotalOpponent", totalOpponent);
				PlayerPrefs.SetInt ("SingleRaceDiffficulty", difficul);
				Application.LoadLevel ("SingleRace");
	}
}
