/*
 * Runs the in-race menus: pause and resume, the settings and controller-configuration panels, the
 * finish screen, and the hand-off to restart or return to the main menu. Each panel group is shown
 * or hidden with ButtonAnim.MoveButtons(bool, delay), and the flags pause, modeSetting,
 * modeControllerConfig and raceIsFinished decide what Escape and the pause trigger do in Update.
 * Pausing sets Time.timeScale to 0, so every timer here counts unscaled time. Resuming is deferred
 * 0.8 s after unpausing. Restart and main menu start ScreenOnOff's closing fade with a level mode,
 * and any visible banner is hidden through the AdsWiewManager found by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceMenuManager : MonoBehaviour
{
    [SerializeField]
    string moreGamesUrl;
    [SerializeField]
    string rateGameUrl;

#pragma warning disable
    
    /// <summary>
    /// Calls that bring a group in pass true with a delay such as 0.3 s, and calls that take a
    /// group out pass false with no delay.
    /// </summary>
    public ButtonAnim menuButtonsAnim;      
    public ButtonAnim SettingButtonsAnim;
    public ButtonAnim guagesAnim;
    public ButtonAnim controlButtonsAnim;
    public ButtonAnim finishDialogAnim;

    /// <summary>
    /// The pause button's parent is switched off while settings are open and after the finish. The
    /// button itself is tinted cyan while paused and red while running.
    /// </summary>
    public GameObject pauseButtonParrent;
    public Button pauseButton;
#pragma warning restore
    
    /// <summary>
    /// Flipped on every PauseGame call rather than set, so a second call always undoes the first.
    /// </summary>
    public bool pause;
    /// <summary>
    /// modeSetting is true while the settings panel is up. modeControllerConfig is true while the
    /// control layout panel has replaced it, and Update uses the pair to decide what Escape closes.
    /// </summary>
    bool modePause, modeSetting, modeControllerConfig;

    float mainMenuLoadTimer;
    bool mainMenuLoad;

    /// <summary>
    /// Set on unpause. Update counts resumeGameTimer down and calls ResumeGame when it reaches
    /// zero.
    /// </summary>
    bool resumeGameOn;
    float resumeGameTimer;

    /// <summary>
    /// A positive value means the pause button reappears when the countdown hits zero. SettingOff
    /// sets it to 0.7 s.
    /// </summary>
    float pauseButtonVisibleTimer;
    /// <summary>
    /// Set once by FinishMode. From then on pausing is ignored, and closing settings brings back
    /// the finish dialog instead of the pause button.
    /// </summary>
    bool raceIsFinished;

    /// <summary>
    /// Input button name checked with Input.GetButtonDown as a second way to toggle pause besides
    /// Escape.
    /// </summary>
    [SerializeField]
    string pauseTrigger;


    /// <summary>
    /// The fade overlay deactivates its own GameObject when the opening fade ends. The cached
    /// GameObject lets RestartGame and LoadMainMenu switch it back on before asking for the closing
    /// fade.
    /// </summary>
    [SerializeField]
    ScreenOnOff myScreenOnOff;
    GameObject myScreenOnOffGO;

    /// <summary>
    /// Looked up again by name each time it is needed, so it is null-checked by the Find call
    /// rather than cached once.
    /// </summary>
    AdsWiewManager admanager;


    /// <summary>
    /// Awake runs before any Start, so the scene always begins at normal speed even if the previous
    /// scene was left while paused with timeScale 0.
    /// </summary>
    void Awake()
    {
        // Just in case this level left in paused
        Time.timeScale = 1.0f;
    }


    void Start()
    {
        ControllerManager.mute = false;
        // Keeps the screen awake while racing. PauseGame and FinishMode hand control back to the
        // system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Bring gauges and controls in shortly after start
        Invoke("LevelStartOn", 0.5f);   

        myScreenOnOffGO = myScreenOnOff.gameObject;

        // If there is any banner on wiew close
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (admanager.bannerIsShowing)
            {
                admanager.HideBannerAds();
            }
        }
    }


    /// <summary>
    /// The guard matters because PauseGame toggles: without it, leaving the app while already
    /// paused would unpause the race, and a finished race would be paused again.
    /// </summary>
    void OnApplicationPause() 
    {
        if (!pause && !raceIsFinished)
        {
            PauseGame();
        }
    }


    void Update()
    {
        // Pause button wait a little while
        if (pauseButtonVisibleTimer > 0)
        {
            // Unscaled time is needed because SettingOff can start this timer while the game is
            // paused at timeScale 0.
            pauseButtonVisibleTimer -= Time.unscaledDeltaTime;
            if (pauseButtonVisibleTimer <= 0)
            {
                // Clamping to zero stops the outer check, so pauseButtonVisible runs once per
                // countdown.
                pauseButtonVisibleTimer = 0;
                pauseButtonVisible();
            }
        }

        // Resume game with delay
        if (resumeGameOn)
        {
            // Scaled time would be zero here, because timeScale stays 0 until ResumeGame runs.
            // Example: the unpause brings the gauges in after 0.3 s, and play restarts 0.8 s after
            // the button press.
            resumeGameTimer -= Time.unscaledDeltaTime;
            if (resumeGameTimer <= 0)
            {
                ResumeGame();
                resumeGameOn = false;
            }
        }

        // Pause,open,close
        if (!raceIsFinished && !modeSetting && Input.GetKeyUp(KeyCode.Escape) )
            PauseGame();
        // The pause trigger takes the same path as Escape: it toggles the pause menu open or shut
        // unless settings are open or the race is over.
        if (!raceIsFinished && !modeSetting && Input.GetButtonDown(pauseTrigger))
            PauseGame();

        // The order of these checks lets one Escape press close only one layer. The pause check
        // runs while modeSetting is still true, and the config check runs before
        // modeControllerConfig is cleared, so neither fires in the same frame.
        if (modeSetting && !modeControllerConfig && Input.GetKeyUp(KeyCode.Escape))
            SettingOff();

        if (modeSetting && modeControllerConfig && Input.GetKeyUp(KeyCode.Escape))
            ConfigureButtonClose();
    }

    /// <summary>
    /// Swaps the settings panel out and the control buttons in after 0.3 s. It marks config mode so
    /// Escape returns to settings, and hides any banner.
    /// </summary>
    public void ConfigureButton()
    {
        SettingButtonsAnim.MoveButtons(false, 0);
        controlButtonsAnim.MoveButtons(true, 0.3f);
        modeControllerConfig = true;

        // If there is any banner on wiew close
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (admanager.bannerIsShowing)
            {
                admanager.HideBannerAds();
            }
        }
    }

    /// <summary>
    /// The banner comes back only after the finish, because the finish screen is where
    /// FinishBannerWiew shows it.
    /// </summary>
    public void ConfigureButtonClose()
    {
        SettingButtonsAnim.MoveButtons(true, 0.3f);
        controlButtonsAnim.MoveButtons(false, 0);
        modeControllerConfig = false;

        // If there is any banner on wiew close
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (!admanager.bannerIsShowing && raceIsFinished)
            {
                admanager.WiewBannerAds();
            }
        }
    }

    /// <summary>
    /// Works from both the pause menu and the finish screen, taking out whichever dialog is up.
    /// </summary>
    public void SettingOn()
    {
        SettingButtonsAnim.MoveButtons(true, 0.3f);
        menuButtonsAnim.MoveButtons(false, 0);

        if (raceIsFinished)
        {
            finishDialogAnim.MoveButtons(false, 0);
        }

        modeSetting = true;

        pauseButtonParrent.SetActive(false);
        // Zeroing cancels a reappearance that an earlier SettingOff may still have pending.
        pauseButtonVisibleTimer = 0;
    }

    /// <summary>
    /// Restores the pause menu, plus the finish dialog after the race. The pause button returns 0.7
    /// s later only while the race is still running.
    /// </summary>
    public void SettingOff()
    {
        SettingButtonsAnim.MoveButtons(false, 0);
        menuButtonsAnim.MoveButtons(true, 0.3f);

        if (raceIsFinished)
        {
            finishDialogAnim.MoveButtons(true, 0.3f);
        }

        modeSetting = false;

        if (!raceIsFinished)
        {
            pauseButtonVisibleTimer = 0.7f;
        }
    }

    void pauseButtonVisible()
    {
        pauseButtonParrent.SetActive(true);
    }

    void pauseButtonHidden()
    {
        pauseButtonParrent.SetActive(false);
    }

    /// <summary>
    /// Pausing stops time and sound at once and swaps the gauges and controls for the menu.
    /// Unpausing restores the HUD at once but leaves timeScale at 0 for 0.8 s. Both branches clear
    /// modeSetting because the settings panel is taken out either way.
    /// </summary>
    public void PauseGame()
    {
        pause = !pause;

        if (pause)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            ControllerManager.mute = true;

            // resumeGameOn is set to false so that pausing again inside the 0.8 s resume window
            // cancels the pending ResumeGame.
            resumeGameTimer = 0.8f;
            resumeGameOn = false;
            Time.timeScale = 0;

            guagesAnim.MoveButtons(false, 0);
            controlButtonsAnim.MoveButtons(false, 0);

            menuButtonsAnim.MoveButtons(true, 0.3f);
            SettingButtonsAnim.MoveButtons(false, 0);
            pauseButton.targetGraphic.color = Color.cyan;
        }

        // pause cannot change between the two ifs, so exactly one branch runs per call.
        if (!pause)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            resumeGameTimer = 0.8f;
            resumeGameOn = true;
            
            guagesAnim.MoveButtons(true, 0.3f);
            controlButtonsAnim.MoveButtons(true, 0.3f);

            menuButtonsAnim.MoveButtons(false, 0);
            SettingButtonsAnim.MoveButtons(false, 0);
            pauseButton.targetGraphic.color = Color.red;
        }

        #region If opened game on close
        // if opened setting button on then offed
        modeSetting = false;
        #endregion
    }

    /// <summary>
    /// Runs 0.5 s after Start. With its own 1 s delay, the gauges and controls arrive about 1.5 s
    /// in.
    /// </summary>
    void LevelStartOn()
    {
        guagesAnim.MoveButtons(true, 1);
        controlButtonsAnim.MoveButtons(true, 1);
    }

    /// <summary>
    /// Second half of unpausing, called from Update once the resume delay has passed.
    /// </summary>
    void ResumeGame()
    {
        ControllerManager.mute = false;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Called by RaceUiManager at the finish or at race over. The 5.3 s delay on the menu and
    /// finish dialog outlasts RaceUiManager's 5 s end banner, so the menu appears just after the
    /// banner clears. Sound is muted and the banner shown 1 s later.
    /// </summary>
    public void FinishMode()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        raceIsFinished = true;
        pauseButtonHidden();

        guagesAnim.MoveButtons(false, 0);
        controlButtonsAnim.MoveButtons(false, 0);

        menuButtonsAnim.MoveButtons(true, 5.3f);
        finishDialogAnim.MoveButtons(true, 5.3f);

        Invoke("FinishAudioMute", 1);

        Invoke("FinishBannerWiew", 1);

        myScreenOnOff.FinishMode();
    }

    /// <summary>
    /// Shows the banner only if one is not already showing.
    /// </summary>
    void FinishBannerWiew()
    {
        // If there is no any banner on closed wiew
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (!admanager.bannerIsShowing)
            {
                admanager.WiewBannerAds();
            }
        }
    }

    void FinishAudioMute()
    {
        ControllerManager.mute = true;
    }

    /// <summary>
    /// Reactivates the overlay, clears the menus and starts the closing fade with ad mode 1 and
    /// level mode 2, which makes ScreenOnOff reload the current scene once the fade and loading
    /// text finish.
    /// </summary>
    public void RestartGame()
    {
        // Used for closing animations only
        myScreenOnOffGO.SetActive(true);

        menuButtonsAnim.MoveButtons(false, 0);
        finishDialogAnim.MoveButtons(false, 0);
        pauseButtonParrent.SetActive(false);

        // Level start with add
        myScreenOnOff.LoadingAnimOn(1, 2);

        // If there is any banner on wiew close
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (admanager.bannerIsShowing)
            {
                admanager.HideBannerAds();
            }
        }
    }
    
    /// <summary>
    /// Same path as RestartGame, but level mode 0 sends ScreenOnOff to the MainMenu scene.
    /// </summary>
    public void LoadMainMenu()
    {
        // Used for closing animations only
        myScreenOnOffGO.SetActive(true);

        menuButtonsAnim.MoveButtons(false, 0);
        finishDialogAnim.MoveButtons(false, 0);

        mainMenuLoad = true;    
        pauseButtonParrent.SetActive(false);

        // Main menu load with add
        myScreenOnOff.LoadingAnimOn(1, 0);

        // If there is any banner on wiew close
        if (GameObject.Find("AdsManager"))
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
            if (admanager.bannerIsShowing)
            {
                admanager.HideBannerAds();
            }
        }
    }

    #region MoreGames, RateGame
    /// <summary>
    /// Opens the URL set in the Inspector with Application.OpenURL, skipping the call when the
    /// field is blank.
    /// </summary>
    public void MoreGames()
    {
        if (moreGamesUrl != string.Empty)
            Application.OpenURL(moreGamesUrl);
    }

    public void RateGame()
    {
        if (rateGameUrl != string.Empty)
            Application.OpenURL(rateGameUrl);
    }
    #endregion
}
