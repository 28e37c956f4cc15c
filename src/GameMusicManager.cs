/*
 * Plays music that stays alive across scene loads. Menu music loops, race tracks are picked at
 * random one after another, and the finish track plays once. volumeVal fades between 0 and 1 over
 * three seconds and is multiplied by SetupsManager.musicVol, and playback pauses whenever
 * timeScale is not 1.
 */
using UnityEngine;

public class GameMusicManager : MonoBehaviour
{
  [SerializeField] private AudioClip[] raceMusics = null;
  [SerializeField] private AudioClip finishMusic = null;
  [SerializeField] private AudioClip menuMusic = null;
  [HideInInspector] public AudioSource myAudioSource;

  float volumeVal;
  bool playing;
  bool stoping;
  bool playingRaceMusics;
  bool paused;

  void Awake()
  {
    DontDestroyOnLoad(gameObject);
    myAudioSource = GetComponent<AudioSource>();
    Invoke("PlayMenuMusic", 1f);
    // volumeVal is still 0 here, so playback starts silent. The saved volume is copied to
    // SetupsManager.musicVol, which Update uses from then on.
    myAudioSource.volume = volumeVal * PlayerPrefs.GetFloat("MusicVolume");
    SetupsManager.musicVol = PlayerPrefs.GetFloat("MusicVolume");
  }

  void Update()
  {
    if (playing)
    {
      // Adds one third per second of unscaled time, so a fade from 0 to 1 takes three seconds even
      // while the game is paused.
      volumeVal += Time.unscaledDeltaTime / 3f;
      if (volumeVal >= 1)
      {
        volumeVal = 1;
        playing = false;
      }
    }
    if (stoping)
    {
      volumeVal -= Time.unscaledDeltaTime / 3f;
      if (volumeVal <= 0f)
      {
        volumeVal = 0;
        myAudioSource.Stop();
        myAudioSource.time = 0;
        stoping = false;
      }
    }

    // Any timeScale other than exactly 1, such as 0, pauses the source and leaves the volume as it
    // is. The volume is updated only at 1.
    if (Time.timeScale == 1f)
    {
      if (paused)
      {
        myAudioSource.UnPause();
        paused = false;
      }
      myAudioSource.volume = volumeVal * SetupsManager.musicVol;
    }
    else
    {
      if (myAudioSource.isPlaying && !paused)
      {
        myAudioSource.Pause();
        paused = true;
      }
    }

    if (playingRaceMusics)
    {
      // When the current race clip reaches 99% of its length, a new random track is started.
      if (myAudioSource.time >= myAudioSource.clip.length * 0.99f)
      {
        PlayMusics();
      }
    }
  }


  public void PlayMusics()
  {
    // The int Random.Range excludes its maximum, so this gives -1 to Length-1. Folding -1 into 0
    // makes track 0 twice as likely: with 3 tracks, it is picked 2 times in 4.
    int nr = Random.Range(-1, raceMusics.Length);
    if (nr < 0)
    {
      nr = 0;
    }
    if (nr == raceMusics.Length)
    {
      nr = raceMusics.Length - 1;
    }

    myAudioSource.clip = raceMusics[nr];
    myAudioSource.time = 0;
    volumeVal = 0;
    playing = true;
    stoping = false;
    myAudioSource.Play();

    playingRaceMusics = true;
  }

  public void StopMusics()
  {
    playingRaceMusics = false;
    // Update fades the volume to 0 over three seconds, then stops the source and rewinds it.
    stoping = true;
  }


  public void PlayFinishMusic()
  {
    playingRaceMusics = false;
    myAudioSource.time = 0;
    myAudioSource.clip = finishMusic;
    // The finish track starts at full volume with no fade-in and plays only once.
    volumeVal = 1;
    playing = true;
    stoping = false;
    myAudioSource.loop = false;
    myAudioSource.Play();
  }

  public void PlayMenuMusic()
  {
    playingRaceMusics = false;
    myAudioSource.time = 0;
    myAudioSource.clip = menuMusic;
    volumeVal = 0;
    playing = true;
    stoping = false;
    myAudioSource.loop = true;
    myAudioSource.Play();
  }

}
