/*
 * Runs the main menu by sliding button groups in and out with ButtonAnim.MoveButtons, where true
 * with a delay shows a group and false hides it. Each sub-menu's open and close methods swap it
 * with the main buttons and set a bool flag, and Update reads those flags to close menus on
 * Escape. Start schedules the main buttons to appear after 0.1 s and the banner ad after 1 s.
 * Banner ads are shown and hidden through the AdsWiewManager on an object named "AdsManager".
 * Starting a single race hides the banner and shows the loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MainMenuManger : MonoBehaviour
{
	[SerializeField]
	string moreGamesUrl;

	[SerializeField]
	string rateGameUrl;

	public ButtonAnim mainButtonsAnim;
	public ButtonAnim settingButtonsAnim;
	public ButtonAnim singleRaceButtonsAnim;
	public ButtonAnim cupRaceButtonsAnim;
	public ButtonAnim controlSettingsAnim;
	public ButtonAnim exitPanelAnim;

	bool settings;
	bool controlSetting;
	bool returnSetings;
	bool mainmenu = true;
	bool singleRace;
	bool cupRace;

	SingleRaceManager singleRaceManager;

	GameObject myScreenOnOffGameObject;

	[SerializeField]
	ScreenOnOff myScreenOnOff;

	AdsWiewManager admanager;
	bool bannerAdWiewReady;

	void Start ()
	{
		// Every banner show or hide call checks this flag. It becomes true only when the stored
		// "SplashAd" value is 2 or more, and a missing key reads as 0.
		if(PlayerPrefs.GetInt("SplashAd") > 1) {bannerAdWiewReady = true;}

		// Time.timeScale carries over between scenes, and both Invoke and WaitForSeconds run on
		// scaled time. A value of 0 left over from a paused race would stop the delayed calls
		// below.
		Time.timeScale = 1;
		myScreenOnOffGameObject = myScreenOnOff.gameObject;

		singleRaceManager = GetComponent<SingleRaceManager> ();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Invoke("MainButtonsOn" , 0.1f);
		Invoke("LoadBannerAd" , 1.0f);
	}

	void MainButtonsOn ()
	{
		mainButtonsAnim.MoveButtons (true , 4.0f);
	}

	void LoadBannerAd()
	{
		// When no "AdsManager" object exists, admanager stays null and no banner is shown.
		if(GameObject.Find("AdsManager"))
		{
			admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
			if(!admanager.bannerIsShowing && bannerAdWiewReady)
			{
				admanager.WiewBannerAds();
			}
		}
	}



	void Update ()
	{
		// Each check is separate, so one Escape press runs every close method whose flag is set in
		// that frame.
		if (Input.GetKeyUp (KeyCode.Escape) && settings) {
			SettingsClose ();
		}
		if (Input.GetKeyUp (KeyCode.Escape) && singleRace) {
			SingleRaceMenuClose();
		}
		if (Input.GetKeyUp (KeyCode.Escape) && cupRace) {
			CupRaceMenuClose();
		}
		if (Input.GetKeyUp (KeyCode.Escape) && controlSetting) {
			ControlSettingsClose();
		}
	}

	public void SingleRaceMenuOpen ()
	{
		mainButtonsAnim.MoveButtons (false, 0.0f);
		singleRaceButtonsAnim.MoveButtons (true , 0.5f);
		singleRace = true;
	}

	public void SingleRaceMenuClose ()
	{
		mainButtonsAnim.MoveButtons (true , 0.5f);
		singleRaceButtonsAnim.MoveButtons (false , 0.0f);
		singleRace = false;
	}

	public void CupRaceMenuOpen ()
	{		
		mainButtonsAnim.MoveButtons (false, 0.0f);
		cupRaceButtonsAnim.MoveButtons (true , 0.5f);
		cupRace = true;
	}

	public void CupRaceMenuClose ()
	{
		mainButtonsAnim.MoveButtons (true , 0.5f);
		cupRaceButtonsAnim.MoveButtons (false , 0.0f);
		cupRace = false;
	}

	public void SettingsOpen ()
	{
		mainButtonsAnim.MoveButtons (false, 0.0f);
		settingButtonsAnim.MoveButtons (true , 0.5f);
		settings = true;
	}

	public void SettingsClose ()
	{
		mainButtonsAnim.MoveButtons (true , 0.5f);
		settingButtonsAnim.MoveButtons (false , 0.0f);
		settings = false;
	}

	public void ControlSettingsOpen ()
	{
		controlSettingsAnim.MoveButtons (true , 0.5f);
		settingButtonsAnim.MoveButtons (false , 0.0f);
		controlSetting = true;
		returnSetings = true;

		if( GameObject.Find("AdsManager") )
		{
			admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
			// The banner is hidden while the control panel is open, and ControlSettingsClose shows
			// it again under the same conditions.
			if( admanager.bannerIsShowing && bannerAdWiewReady)
			{
				admanager.HideBannerAds();
			}
		}
	}

	public void ControlSettingsClose ()
	{
		controlSettingsAnim.MoveButtons (false , 0.0f);
		settingButtonsAnim.MoveButtons (true , 0.5f);
		mainButtonsAnim.MoveButtons (false , 0.5f);
		controlSetting = false;
		settings = true;

		if( GameObject.Find("AdsManager") )
		{
			admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
			if(!admanager.bannerIsShowing && bannerAdWiewReady)
			{
				admanager.WiewBannerAds();
			}
		}
	}

	public void StartSingleRace ()
	{
		StartCoroutine (StartLoadingScreen ());
		singleRaceButtonsAnim.MoveButtons (false , 0.0f);

		// admanager may still be unset if LoadBannerAd has not run yet, so it is looked up here
		// before the banner is hidden.
		if(admanager == null)
		{
			if(GameObject.Find("AdsManager"))
			{
				admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
			}
		}
		if( admanager != null && admanager.bannerIsShowing && bannerAdWiewReady)
		{
			admanager.HideBannerAds();
		}

	}

	void LoadAdd ()
	{
		print ("AddLoad");
	}

	void LoadSingleRace ()
	{
	}

	public void ExitGamePanelOn ()
	{
		mainButtonsAnim.MoveButtons (false , 0.0f);
		exitPanelAnim.MoveButtons (true , 0.5f);
	}

	public void ExitGamePanelOff ()
	{
		mainButtonsAnim.MoveButtons (true , 0.5f);
		exitPanelAnim.MoveButtons (false , 0.0f);
	}

	public void ExitGame ()
	{
		Application.Quit ();
	}

	public void MoreGames ()
	{
		if(moreGamesUrl != string.Empty)
		{
			Application.OpenURL(moreGamesUrl);
		}
	}

	public void RateGame ()
	{
		if(rateGameUrl != string.Empty)
		{
			Application.OpenURL(rateGameUrl);
		}
	}

	/// <summary>
	/// Turns on the loading overlay, waits 0.3 s of scaled time, and then starts ScreenOnOff's
	/// loading animation with the arguments -1 and 1.
	/// </summary>
	IEnumerator StartLoadingScreen ()
	{
		myScreenOnOffGameObject.SetActive (true);
		yield return new WaitForSeconds (0.3f);
		myScreenOnOff.LoadingAnimOn(-1 , 1);
	}
}
