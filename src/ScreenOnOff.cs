/*
 * Fades a full-screen black mask in at scene start and out before leaving a scene, shows a loading
 * indicator, and chooses which music plays. In an intro scene, Start begins a closing sequence
 * after 1 s. Otherwise LevelStarting fades the mask from black to clear after 1 s and then
 * deactivates this GameObject. LoadingAnimOn runs the reverse fade. Once the screen is black,
 * WiewAdd may show an ad, then a loading icon and cycling text run for 5.5 s before the scene
 * chosen by nextLevelmode is loaded. All timers use unscaled time, so fades still run while the
 * game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenOnOff : MonoBehaviour
{
    
    /// <summary>
    /// Fade durations in seconds, limited to 1–5 in the Inspector.
    /// </summary>
    [Range(1, 5)]
    [SerializeField]
    float openTime = 4;
    [Range(1, 5)]
    [SerializeField]
    float closeTime = 4;
    /// <summary>
    /// An ad mode of 1 makes WiewAdd request an ad. Other values, such as the -1 used by the intro,
    /// show none.
    /// </summary>
    int addmode = -1;

    #pragma warning disable
    [SerializeField]
    Image screenMask;
    [SerializeField]
    GameObject goKartIcon;
    [SerializeField]
    Text loadingText;
    GameObject loadingTextGO;
    #pragma warning restore

    float loadTimer;
    bool modeLevelClose, modeLevelOpen;

    bool loadIconOn;
    float textTimer;
    int nextLevelmode;

    // for singleRaceMode
    [SerializeField]
    SingleRaceManager mySingleRaceManacer;
    bool modeLoadSingleRace;

    GameMusicManager myGameMusicManager;

    /// <summary>
    /// introMode marks a scene that skips the opening fade and the music stop, and never loads
    /// MainMenu itself. maimenuMode selects menu music over race music.
    /// </summary>
    [SerializeField]
    bool introMode;
    [SerializeField]
    bool maimenuMode;

    AdsWiewManager admanager;

    void Start()
    {
        myGameMusicManager = GameObject.Find("MusicAudioSource").GetComponent<GameMusicManager>();

        loadingTextGO = loadingText.gameObject;

        // Intro mode off
        if (!introMode)
        {
            Invoke("LevelStarting", 1);
            loadingTextGO.SetActive(false);

            // Musics
            if (maimenuMode)
            {
                // Make sure musics for the Mainmenu
                if (!myGameMusicManager.myAudioSource.isPlaying)
                {
                    myGameMusicManager.PlayMenuMusic();
                }
            }
            else
            {
                // In a race scene, music that is already playing is stopped, and race music starts
                // after 1 s only if nothing was playing.
                if (myGameMusicManager.myAudioSource.isPlaying)
                {
                    myGameMusicManager.StopMusics();
                }
                else
                {
                    Invoke("PlayRaceMusic", 1);
                }
            }
        } // Game intro mode on
        else
        {
            Invoke("GameIntro", 1);
        }
    }

    void Update()
    {
        if (modeLevelOpen)
        {
            // Example: with openTime 4, each frame adds dt/4, so the mask goes from black to clear
            // over 4 unscaled seconds.
            loadTimer += Time.unscaledDeltaTime / openTime;
            screenMask.color = Color.Lerp(Color.black, Color.clear, loadTimer);
            if (loadTimer >= 1)
            {
                loadTimer = 1;
                // Deactivating the object stops Update entirely. RaceMenuManager reactivates it
                // before asking for the closing fade.
                gameObject.SetActive(false);
                modeLevelOpen = false;
            }
        }

        if (modeLevelClose)
        {
            // Runs loadTimer back down from the 1 that LoadingAnimOn sets, so the mask goes from
            // clear to black over closeTime seconds.
            loadTimer -= Time.unscaledDeltaTime / closeTime;
            screenMask.color = Color.Lerp(Color.black, Color.clear, loadTimer);
            if (loadTimer <= 0)
            {
                loadTimer = 0;
                WiewAdd(addmode);
                loadIconOn = true;
                modeLevelClose = false;
            }
        }
 
        // Loading....
        if (loadIconOn)
        {
            if (!goKartIcon.activeInHierarchy)
            {
                goKartIcon.SetActive(true);
            }

            // The icon appears at once. LOADING appears at 1 s, then the dots cycle every 0.5 s,
            // with the last threshold passed winning each frame. At 5.5 s the load happens.
            textTimer += Time.unscaledDeltaTime;
            if (textTimer >= 1 && !loadingTextGO.activeInHierarchy)
            {
                loadingTextGO.SetActive(true);
                loadingText.text = "LOADING";
            }
            if (textTimer >= 1.5f)
            {
                loadingText.text = "LOADING.";
            }
            if (textTimer >= 2f)
            {
                loadingText.text = "LOADING..";
            }
            if (textTimer >= 2.5f)
            {
                loadingText.text = "LOADING...";
            }
            if (textTimer >= 3f)
            {
                loadingText.text = "LOADING.";
            }
            if (textTimer >= 3.5f)
            {
                loadingText.text = "LOADING..";
            }
            if (textTimer >= 4f)
            {
                loadingText.text = "LOADING...";
            }
            if (textTimer >= 4.5f)
            {
                loadingText.text = "LOADING.";
            }
            if (textTimer >= 5)
            {
                loadingText.text = "LOADING..";
            }
            if (textTimer >= 5.5f)
            {
                loadingText.text = "LOADING...";

                // Load main menu
                if (nextLevelmode == 0)
                {
                    // In an intro scene, mode 0 only ends the loading loop without loading
                    // anything.
                    if (!introMode)
                    {
                        Application.LoadLevel("MainMenu");
                    }

                    loadIconOn = false;
                }
                // Load PhysicsGamingLevel race mode
                if (nextLevelmode == 1)
                {
                    // Mode 1 starts the race through SingleRaceManager instead of loading a scene
                    // here.
                    if(mySingleRaceManacer != null)
                    {
                        mySingleRaceManacer.StartSingleRace();

                        loadIconOn = false;
                    }
                }

                // Load same level
                if (nextLevelmode == 2)
                {
                    // Mode 2 reloads the current scene by its index.
                    Application.LoadLevel(Application.loadedLevel);
                    loadIconOn = false;
                }
            }
        }
    }

    void GameIntro()
    {
        LoadingAnimOn(-1, 0);
    }

    /// <summary>
    /// In an intro scene, loadTimer is not reset. It stays at 0, so the closing fade ends on the
    /// next frame and loading begins at once. Setting modeLevelOpen to false also cancels any
    /// opening fade still in progress.
    /// </summary>
    public void LoadingAnimOn(int addMode, int loadToLevelMode)
    {
        if (!introMode)
        {
            // All musics off
            myGameMusicManager.StopMusics();

            // For load level from the PhysicsGamingLevel
            loadTimer = 1;
        }

        addmode = addMode;

        modeLevelOpen = false;
        modeLevelClose = true;

        // nextLevelmode： 0 -> to Mainmenu, 1 -> to PhysicsGamingLevel, 2 -> reload PhysicsGamingLevel
        nextLevelmode = loadToLevelMode;
    }


    /// <summary>
    /// The ad manager is looked up on first use, and only ad mode 1 asks it to show an ad.
    /// </summary>
    void WiewAdd(int addMode)
    {
        if (admanager == null)
        {
            admanager = GameObject.Find("AdsManager").GetComponent<AdsWiewManager>();
        }
        
        if (addMode == 1)
        {
            // If wiew close banner true to add
            admanager.WiewAdd();
        }
    }

	/// <summary>
	/// Hides the loading icon and starts the opening fade.
	/// </summary>
	void LevelStarting()
    {
        GoKartIconMode(false);
        modeLevelOpen = true;
    }

    void GoKartIconMode(bool visible)
    {
        goKartIcon.SetActive(visible);
    }

    //##### Finish Mode #####//
    public void FinishMode()
    {
        Invoke("PlayFinishMode", 2);
        Invoke("StopFinishMode", 18);
    }

    void PlayRaceMusic()
    {
        myGameMusicManager.PlayMusics();
    }

    void StopFinishMode()
    {
        myGameMusicManager.StopMusics();
    }

    void PlayFinishMode()
    {
        myGameMusicManager.PlayFinishMusic();
    }
}
