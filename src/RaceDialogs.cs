/*
 * Tracks one racer's distance along the waypoint circuit, counts its laps and lap times, and
 * passes finish or elimination on to the race UI and input. Update projects the car onto the
 * circuit each frame to move progressData and a lap-wrapped progressLapData. LapCheker compares
 * the lap value with the track length to close laps. RaceManager ranks racers by raceProgressData
 * and calls StartRace, RaceOver or DontLastRaceOver.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Vehicles.Car;

public class RaceDialogs : MonoBehaviour {
	
    AiController aiControl;
    RaceManager raceManager;
    RaceUiManager raceUiManager;
    WaypointCircuit circuit;
    [HideInInspector]
    public JoystickInputManager inputManager;
    public RD RaceDirection;
    [HideInInspector]
    public float reverseProgressDistance;
    float progressData;
    float progressLapData;
    [HideInInspector]
    public float raceProgressData;
    float lapCheckData;
    public RacerType racerType;
    public enum RD
    {
        normalDirectioin,
        reverseDirection
    }
    public enum RacerType
    {
        Player,
        AI
    }
    public WaypointCircuit.RoutePoint progressPoint { get; private set; }        
    public int racePosition, currentLap, totalLap;
    [HideInInspector]
    public float trackLenght, routePosAngle;
    public float lapTime, oldLapTime, raceTime;
    float bestLapTime;
    string bestLapName;
    [HideInInspector]
    public bool raceStarted;
    public float tl;
    Transform stf;
    public float[] allLapTimes;
    Transform routePosTransform;
    bool wraongwayOn;
    void Start()
    {
        aiControl = GetComponent<AiController>();
        circuit = aiControl.circuit;
        if (FindObjectOfType(typeof(RaceManager)) != null)
        {
            raceManager = FindObjectOfType(typeof(RaceManager)) as RaceManager;
            raceUiManager = FindObjectOfType(typeof(RaceUiManager)) as RaceUiManager;
            inputManager = FindObjectOfType(typeof(JoystickInputManager)) as JoystickInputManager;
            trackLenght = raceManager.trackLenght;

            // The best-lap key depends on the race name, which RaceManager builds from race number
            // and direction. PlayerPrefs.GetFloat returns 0 for a missing key, and the lap code
            // treats 0 as no best lap yet.
            bestLapName = raceManager.raceName + "BestLap";
            bestLapTime = PlayerPrefs.GetFloat(bestLapName);
            
                if (racerType == RacerType.Player)
                {
                    raceUiManager.BestLapTime(bestLapTime);
                  
                }
              
            
        }
        // A separate, unparented object marks the racer's current route point. Update sets its
        // forward to the route direction so it can be compared with the car's forward.
        routePosTransform = new GameObject(name + "RoutePos").transform;
    }

    public void StartRace()
    {
        aiControl.holdMode = false;
    }
  
    public void FinishRace()
    {
        if (racerType== RacerType.Player)
        {
            raceUiManager.FinishRace();
            inputManager.controlOn = false;
            aiControl.playerControl = false;

        }
    }
    public void RaceOver()
    {    
        // Destroy takes effect at the end of the frame, so clearing raceStarted after it still
        // runs on this component.
        if (racerType == RacerType.AI)
        {
            Destroy(gameObject);
            raceStarted = false;
        }
        if (racerType == RacerType.Player)
        {
            raceUiManager.RaceOver();
            inputManager.controlOn = false;
            aiControl.playerControl = false;
            raceStarted = false;
        }
    }
    public void DontLastRaceOver()
    {
        if (racerType == RacerType.AI)
        {
            // Only the racer in last place is removed, and only while more than one racer remains.
            if (racePosition==raceManager.totalRacers && raceManager.totalRacers > 1)
            {
            Destroy(gameObject);
            raceStarted = false;
            }
        }
        if (racerType == RacerType.Player)
        {
            if (racePosition == raceManager.totalRacers && raceManager.totalRacers>1)
            {
            raceUiManager.RaceOver();
            inputManager.controlOn = false;
            aiControl.playerControl = false;
            raceStarted = false;
            }
            // With two racers left, the leader's control is switched off without calling the
            // race-over UI.
            if (racePosition == 1 && raceManager.totalRacers == 2)
            {
            inputManager.controlOn = false;
            aiControl.playerControl = false;
            raceStarted = false;
            }
        }
    }
    public void LapCheker()
    {
        // In reverse races lap progress runs negative, so it is negated before it is compared with
        // the positive track length.
        if (RaceDirection == RD.normalDirectioin)
        {
            lapCheckData = progressLapData;
        }
        if (RaceDirection == RD.reverseDirection)
        {
            lapCheckData = -progressLapData;
        }
        bestLapTime = PlayerPrefs.GetFloat(bestLapName);
        // A lap counts as done at 99% of the track length; a length of 500 gives a threshold of
        // 495. This final-lap block runs before the mid-race block, so a lap advanced below is not
        // also finished in the same call.
        if (currentLap == totalLap && lapCheckData >= trackLenght * 0.99f)
        {
            if (raceStarted)
            {
                if (racerType == RacerType.Player)
                {
                    raceUiManager.WiewLapTime(currentLap, lapTime, oldLapTime);
                }
                // Laps count from 1, so lap n is stored at index n-1.
                allLapTimes[currentLap-1] = lapTime;
                // Any racer, AI included, can replace the stored best lap. A stored value of 0
                // means none is saved yet.
                if (bestLapTime == 0 || lapTime < bestLapTime)
                {
                bestLapTime = lapTime;
                PlayerPrefs.SetFloat(bestLapName, bestLapTime);
                    raceUiManager.BestLapTime(bestLapTime);
                }
               
                oldLapTime = lapTime;
                raceManager.UpdateRacers(racePosition);
                FinishRace();
            }

            raceStarted = false;
        }
        
        // Handles laps before the last: it records the time, advances currentLap and resets
        // lapTime. Example: totalLap 2, currentLap 1, lapCheckData 496 and length 500 move the
        // racer to lap 2.
        if (currentLap>0 && currentLap < totalLap && raceStarted && lapCheckData >= trackLenght*0.99f)
        {
           
             if (racerType == RacerType.Player)
                {
                    raceUiManager.WiewLapTime(currentLap, lapTime, oldLapTime);
                }
             if (bestLapTime == 0 || lapTime < bestLapTime)
             {
                 bestLapTime = lapTime;
                 PlayerPrefs.SetFloat(bestLapName, bestLapTime);
                 raceUiManager.BestLapTime(bestLapTime);
             }
                allLapTimes[currentLap - 1] = lapTime;
                oldLapTime = lapTime;
            currentLap++;
            lapTime = 0;
            raceManager.UpdateRacers(racePosition);
            if (racerType == RacerType.Player)
            {
                raceUiManager.NewLap();
            }
           
        }
        
        // The first call starts the race: it allocates one slot per lap, moves to lap 1 and sets
        // raceStarted. Both checks above are skipped on that call because currentLap is still 0.
        if (currentLap ==0)
        {
            allLapTimes = new float[totalLap];
            currentLap++;
            raceStarted = true;
        }
    }
    void FixedUpdate()
    {
        
        if (raceStarted)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so both timers
            // advance by that step on each physics tick.
            raceTime += Time.deltaTime;
            lapTime += Time.deltaTime;
            
        }
    }
    void Update()
    {
        progressPoint = circuit.GetRoutePoint(progressData);
        routePosTransform.position = circuit.GetRoutePoint(progressData).position;

        Vector3 targetDelta = progressPoint.position - transform.position;
        // This angle uses the marker orientation set in the previous frame, because the rotation
        // is updated further down. The wrong-way warning turns on at 120 degrees and clears only
        // at 70, so it does not flicker around a single threshold.
        float routePosAngle = Vector3.Angle(routePosTransform.forward, transform.forward);
        if (routePosAngle >= 120 && racerType == RacerType.Player)
        {
            raceUiManager.WrongWay(true);
            wraongwayOn = true;
        }
        if (routePosAngle <= 70 && wraongwayOn && racerType == RacerType.Player)
        {
            raceUiManager.WrongWay(false);
            wraongwayOn = false;
        }
        if (RaceDirection == RD.normalDirectioin)
        {
            // The offset from car to route point is projected on the route direction. A negative
            // value means the car is ahead of the point, so progress grows by that amount; a car 3
            // units ahead gives -3, so progress rises by 3. A value above 1 pulls progress back,
            // and values from 0 to 1 leave it unchanged.
            if (Vector3.Dot(targetDelta, progressPoint.direction) < 0)
            {
                progressData += -Vector3.Dot(targetDelta, progressPoint.direction);
                progressLapData += -Vector3.Dot(targetDelta, progressPoint.direction);
                 // Lap progress wraps back by one track length, so it restarts near 0 each lap
                 // while progressData keeps growing.
                 if (progressLapData >= trackLenght)
                {
                    progressLapData = progressLapData - trackLenght;
                }
                
            }
            if (Vector3.Dot(targetDelta, progressPoint.direction) > 1)
            {
                progressData -= Vector3.Dot(targetDelta, progressPoint.direction);
                progressLapData -= Vector3.Dot(targetDelta, progressPoint.direction);
            }
            raceProgressData = progressData;
            routePosTransform.rotation = Quaternion.LookRotation(circuit.GetRoutePoint(progressData).direction);

        }
        if (RaceDirection == RD.reverseDirection)
        {
            // The same projection is made against the opposite direction. Progress then falls, so
            // raceProgressData is negated below to keep larger values meaning further ahead.
            if (Vector3.Dot(targetDelta, -progressPoint.direction) < 0)
            {
                progressData += -Vector3.Dot(targetDelta, progressPoint.direction);
                progressLapData += -Vector3.Dot(targetDelta, progressPoint.direction);
                if (progressLapData <= -trackLenght)
                {
                    progressLapData = progressLapData + trackLenght;
                }
            }
            if (Vector3.Dot(targetDelta, -progressPoint.direction) > 1)
            {
                progressData -= Vector3.Dot(targetDelta, progressPoint.direction);
                progressLapData -= Vector3.Dot(targetDelta, progressPoint.direction);
                if (progressLapData >= trackLenght)
                {
                    progressLapData = progressLapData - trackLenght;
                }
            }
            raceProgressData = -progressData;
            routePosTransform.rotation = Quaternion.LookRotation(-circuit.GetRoutePoint(progressData).direction);
        }
        // The public field stores the angle after the marker's rotation has been updated;
        // PositinImageManager reads it.
        this.routePosAngle = Vector3.Angle(routePosTransform.forward, transform.forward);
        
    }


    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            
            Gizmos.color = Color.yellow;
            // Draws a yellow sphere at the racer's current progress point in play mode.
            Gizmos.DrawWireSphere(circuit.GetRoutePosition(progressData), 0.5f);
        }
    }
}
