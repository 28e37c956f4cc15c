/*
 * Drives the player car's race HUD and its centre-screen event banners. Every frame, Update
 * formats lap time, race time, position, lap count, the DontLastRace timer and speed from the
 * target car's RaceDialogs and CarController, and from RaceManager. The public methods handle race
 * events: RaceIsReady runs the 3-2-1 countdown, NewLap and WiewLapTime handle lap completion,
 * BestLapTime updates the record, and WrongWay blinks an icon. FinishRace and RaceOver end the
 * race. Banners are coroutines that switch newLapCase on and off. Both end methods pass control to
 * RaceMenuManager.FinishMode on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RaceUiManager : MonoBehaviour 
{
    // Ui elements
#pragma warning disable
    public Text startFinishText;
    public Text laptimeText;
    public Text raceTimeText;
    /// <summary>
    /// racePositonBText holds the ordinal suffix shown next to the position number.
    /// </summary>
    public Text racePositonText, racePositonBText;
    public Text totalRacePositonText;
    public Text currentLaptText;
    public Text totalLapText;
    public Text speedText, speedTypeText;
    public Text newLapText, oldLapTimeText, avergeTimeText;
    public Text dontLastTimerText;
    /// <summary>
    /// Fields on the finish panel. The end-of-race coroutines copy them from the live HUD texts.
    /// </summary>
    public Text finisPosText, finisPosIndexText, finisAllPosText;
    public Text finishBestLapTimeText;
    public Text finishRaceTimeText;
    public Text bestLapTimeText;    

    [SerializeField]
    AudioSource shortBipAudio;
    [SerializeField]
    AudioSource longBipAudio;
    [SerializeField]
    AudioSource finishBipAudio;

    /// <summary>
    /// newLapCase holds the big centre banner text. oldLapTimeCase shows the last lap time and its
    /// difference from the lap before.
    /// </summary>
    public GameObject newLapCase;
    public GameObject oldLapTimeCase;

    [SerializeField]
    GameObject wrongWay;

    // Time Trial speed sign scripts objects
    [SerializeField]
    TTLapTimeManager[] timeTrialManagers;
    [SerializeField]
    TTLapTimeManager[] timeTrialFinishManagers;
#pragma warning restore

    // Race specific componets
    public GameObject targetCar; 
    /// <summary>
    /// Fetched from targetCar in Start. Update does nothing until targetRaceDialog is found.
    /// </summary>
    RaceDialogs targetRaceDialog; 
    UnityStandardAssets.Vehicles.Car.CarController targetCarController;
    AiController targetAiController;
    /// <summary>
    /// Taken from this same GameObject in Start, as is raceMenuManager.
    /// </summary>
    RaceManager raceManager;

    RaceMenuManager raceMenuManager;


    int lapMin; float lapSec;
    int raceMin; float raceSec;
    /// <summary>
    /// finisAllPosText reads totalCar only once in Start, while totalRacePositonText rereads it
    /// every frame. A value set after Start therefore reaches only the HUD.
    /// </summary>
    [HideInInspector]
    public int totalCar;
    [HideInInspector]
    public int totalLap;
    float speed;
    float average; 

    string lapTimeString;

    bool finisAllPosTextRead = true;

    /// <summary>
    /// Set by RaceOverTextAnim before its first yield, so it is already true when RaceOver returns
    /// and blocks repeat calls.
    /// </summary>
    bool raceOverModeOn;

    /// <summary>
    /// Counts seconds of continuous wrong-way driving to time the icon's blink.
    /// </summary>
    float wrongWayTimer;


    // Use this for initialization
    void Start() 
    {
        // Wrong way icon off at start
        wrongWay.SetActive(false);
        
        // Target Car is the player
        targetRaceDialog = targetCar.GetComponent<RaceDialogs>();
        targetCarController = targetCar.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>();
        targetAiController = targetCar.GetComponent<AiController>();

        // get scripts components
        raceManager = gameObject.GetComponent<RaceManager>();

        raceMenuManager = GetComponent<RaceMenuManager>();

        // Page indicator data
        newLapCase.SetActive(false);
        // publuc set
        finisAllPosText.text = totalCar.ToString();
    }

    // Update is called once per frame
    void Update() 
    {
        // Every frame, the raw seconds are split into minutes and the rest for mm:ss.ss display.
        if (targetRaceDialog)
        {
            // dialog orientation for writing
            lapMin = (int)(targetRaceDialog.lapTime / 60);
            // Example: a lapTime of 83.456 gives lapMin 1 and lapSec 23.456, shown as "01:23.46".
            lapSec = (targetRaceDialog.lapTime - lapMin * 60);
            raceMin = (int)(targetRaceDialog.raceTime / 60);
            raceSec = (targetRaceDialog.raceTime - raceMin * 60);
                        
            laptimeText.text = lapMin.ToString("00") + ":" + lapSec.ToString("00.00");
            raceTimeText.text = raceMin.ToString("00") + ":" + raceSec.ToString("00.00");

            // Race Position type determine
            racePositonText.text = targetRaceDialog.racePosition.ToString();
            // Positions above 3 get "th" first, then 1/11, 2/12 and 3/13 overwrite it. For
            // example, 12 is set to "th" and then to "nd".
            if (targetRaceDialog.racePosition > 3)
                racePositonBText.text = "th";
            if (targetRaceDialog.racePosition == 1 || targetRaceDialog.racePosition == 11)
                racePositonBText.text = "st";
            if (targetRaceDialog.racePosition == 2 || targetRaceDialog.racePosition == 12)
                racePositonBText.text = "nd";
            if (targetRaceDialog.racePosition == 3 || targetRaceDialog.racePosition == 13)
                racePositonBText.text = "rd";

            totalRacePositonText.text = totalCar.ToString();
            currentLaptText.text = targetRaceDialog.currentLap.ToString();
            totalLapText.text = totalLap.ToString();
            // The countdown from RaceManager is shown as seconds with two decimals, such as
            // "07.25".
            dontLastTimerText.text = raceManager.dontLastTimer.ToString("00.00");

            // Speed type: km or mi
            if (SetupsManager.speedType == -1)
            {
                // MPH
                speed = targetCarController.carSpeed * 0.6213712f;
                // speedType -1 selects miles, using carSpeed × 0.6213712, so 100 shows as 62.1
                // mph. Any other value shows carSpeed unchanged with a kmh label.
                speedTypeText.text = "mph";
            }
            else
            {
                // KMH
                speed = targetCarController.carSpeed;
                speedTypeText.text = "kmh";
            }
                speedText.text = speed.ToString("f1");
        }
    }

    // Wiew current lap time and average time
    public void WiewLapTime(int lapDat, float lapTimeDat, float oldTimeDat)
    {
        // The cast applies to lapTimeDat before dividing, so this is integer division. For
        // example, 95.3 becomes 95 / 60 = 1 minute and 35.3 seconds, shown as "01:35.30".
        int lapMin = (int)lapTimeDat / 60;
        float lapSec = lapTimeDat - lapMin * 60;
        // This local hides the field of the same name and is what the time-trial signs receive.
        string lapTimeString = lapMin.ToString("00") + ":" + lapSec.ToString("00.00");

        // At First time oldLapTimeText write lap time
        oldLapTimeText.text = lapTimeString;
        // At First time write dont average time at first lap test         
        avergeTimeText.text = "-00:00";

        // Write average time at second lap
        average = lapTimeDat - oldTimeDat;                
        // oldTimeDat > 0 is now writes from lap2
        if (oldTimeDat > 0)
        {
            // Record the time to delay time text
            avergeTimeText.text = average.ToString("00.00");

            // Orientation at negative(-) color gtreen
            if (average <= 0)
            {
                // A zero or negative difference means this lap was no slower than the one before,
                // so it is shown green with the format's own minus sign. For example, 58.2 − 60.0
                // shows "-01.80". Beyond a minute it is capped at "-60.00".
                avergeTimeText.color = Color.green;
                if (average < -60)
                    avergeTimeText.text = "-60.00";
            }
            else // or positive(+) color red
            {
                // A slower lap shows red with an explicit plus: 62.5 − 60.0 gives "+02.50", and
                // anything over 60 shows "+60.00". average is set before the oldTimeDat check, so
                // on the first lap, with 0 passed, the signs receive the whole lap time as the
                // difference.
                avergeTimeText.color = Color.red;
                avergeTimeText.text = "+" + average.ToString("00.00");
                if (average > 60)
                    avergeTimeText.text = "+60.00";
            }
        }

        // Time Trial speed sign scripts time data
        if (raceManager.raceType == RaceManager.RaceType.TimeTrial)
        {
            // On view item
            timeTrialManagers[lapDat - 1].gameObject.SetActive(true);

            // lapDat is 1-based, so lap 1 fills element 0. Only TimeTrial races show these per-lap
            // signs.
            timeTrialManagers[lapDat - 1].LoadTimeData(lapTimeString, average);
        }


        // Time Trial finish lap data
        if (raceManager.raceType != RaceManager.RaceType.DontLastRace)
        {
            // On view item
            timeTrialFinishManagers[lapDat - 1].gameObject.SetActive(true);

            // Every race type except DontLastRace fills the finish-screen lap table.
            timeTrialFinishManagers[lapDat - 1].LoadTimeData(lapTimeString, average);
        }
    }
    
    // UI wrong way on/off
    public void WrongWay(bool wrong)
    {
        // While driving the wrong way, the icon first appears after 1.5 s. After that it stays on
        // for 1 s and off for 0.5 s: at 1 s it is hidden, and at 1.5 s it is shown again and the
        // timer restarts. The timer adds Time.deltaTime, so the blink assumes one call per frame.
        if (wrong)
        {
            wrongWayTimer += Time.deltaTime;

            if (wrongWayTimer >= 1 && wrongWay.activeInHierarchy)
            {
                wrongWay.SetActive(false);
            }

            if (wrongWayTimer >= 1.5f)
            {
                wrongWay.SetActive(true);
                wrongWayTimer = 0;
            }
        }
        else
        {
            // Driving the right way clears the icon and the timer at once.
            wrongWay.SetActive(false);
            wrongWayTimer = 0;
        }
    }

    public void NewLap()
    {
        StartCoroutine(NewLapTextAnim());
    }

    public void RaceOver()
    {
        // The flag is set inside the coroutine's first synchronous step, so repeated calls neither
        // restart the banner nor call FinishMode again. FinishRace has no such guard.
        if (!raceOverModeOn)
        {
            StartCoroutine(RaceOverTextAnim());
            // Message to RaceMenuManager
            raceMenuManager.FinishMode();
        }
    }


    // Best lap time
    public void BestLapTime(float bestLT)
    {
        // Uses the same integer minute split as WiewLapTime. FinishTextAnim later copies this text
        // onto the finish panel.
        int lapMin = (int)bestLT / 60;
        float lapSec = bestLT - lapMin * 60;
        bestLapTimeText.text = lapMin.ToString("00") + ":" + lapSec.ToString("00.00");
    }

    // Text anim type
    public void FinishRace()
    {
        StartCoroutine(FinishTextAnim());

        //Message to RaceMenuManager
        raceMenuManager.FinishMode();
    }

    // Race ready... GO
    public void RaceIsReady()
    {
        StartCoroutine(StartTextAnim());
    }



    /// <summary>
    /// The countdown shows 3, 2 and 1 for one second each with a short beep, then START with a long
    /// beep for 1.25 s, about 4.25 s in all. WaitForSeconds follows scaled time, so pausing
    /// stretches it.
    /// </summary>
    IEnumerator StartTextAnim()
    {
        newLapCase.SetActive(true);
        oldLapTimeCase.SetActive(false);
        
        newLapText.text = "3";
        shortBipAudio.Play();
        yield return new WaitForSeconds(1);        
        newLapText.text = "2";
        shortBipAudio.Play();
        yield return new WaitForSeconds(1);        
        newLapText.text = "1";
        shortBipAudio.Play();
        yield return new WaitForSeconds(1);
        newLapText.text = "START";
        longBipAudio.Play();
        yield return new WaitForSeconds(1.25f);        
        newLapText.text = string.Empty;
        
        newLapCase.SetActive(false);
    }    

    /// <summary>
    /// The HUD values are copied first, so the finish panel shows the time, best lap and position
    /// at the moment of finishing. The FINISH banner then stays for 5 s, with the last-lap panel
    /// still visible.
    /// </summary>
    IEnumerator FinishTextAnim()
    {
        finisPosIndexText.text = racePositonBText.text;
        finisPosText.text = targetRaceDialog.racePosition.ToString();
        finishRaceTimeText.text = raceTimeText.text;
        finishBestLapTimeText.text = bestLapTimeText.text;

        newLapCase.SetActive(true);
        oldLapTimeCase.SetActive(true);

        newLapText.text = "FINISH";
        finishBipAudio.Play();

        yield return new WaitForSeconds(5);

        newLapCase.SetActive(false);
    }

    /// <summary>
    /// Like FinishTextAnim, but it hides the last-lap panel and shows RACE OVER with the long beep.
    /// </summary>
    IEnumerator RaceOverTextAnim()
    {
        finishRaceTimeText.text = raceTimeText.text;
        finishBestLapTimeText.text = bestLapTimeText.text;

        raceOverModeOn = true;

        finisPosIndexText.text = racePositonBText.text;
        finisPosText.text = targetRaceDialog.racePosition.ToString();

        newLapCase.SetActive(true);
        oldLapTimeCase.SetActive(false);

        newLapText.text = "RACE OVER";
        longBipAudio.Play();

        yield return new WaitForSeconds(5);

        newLapCase.SetActive(false);
    }

    IEnumerator NewLapTextAnim()
    {
        oldLapTimeCase.SetActive(true);
        newLapCase.SetActive(true);
        // When the lap counter equals totalLap, the banner reads FINAL LAP with the long beep.
        // Other laps read "LAP n". Each banner stays for 4 s.
        if (targetRaceDialog.currentLap == totalLap)
        {
            newLapText.text = "FINAL LAP";
            longBipAudio.Play();
        }
        else
        {
            newLapText.text = "LAP " + targetRaceDialog.currentLap.ToString();
            shortBipAudio.Play();
        }            

        yield return new WaitForSeconds(4);

        newLapCase.SetActive(false);

    }
}
