/*
 * Sets up and runs one race. Awake copies the RaceLoader settings. Start then measures the track,
 * points the car prefabs and the start/finish marker along the chosen direction, builds the grid
 * and spawns the AI cars and the player. Every LateUpdate racers are ranked by their RaceDialogs
 * progress. Knockout and dont-last rules remove the last racer and rebuild the racer arrays after
 * the frame ends. ReadyStart and StartRace run from Invoke timers: first the countdown, then the
 * cars.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.Utility;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Vehicles.Car;
using UnityStandardAssets.Cameras;

public class RaceManager : MonoBehaviour {
	[SerializeField]
    GameObject playerCarPrefab;
    [SerializeField]
    GameObject AiCarPrefab;
    [SerializeField]
    GameObject GridPrefab;
    [SerializeField]
    GameObject StartFinishPrefab;
	[SerializeField]
	GameObject PosImagePrefab;
	[SerializeField]
	GameObject PosImagesCanvas;
	[SerializeField]
	Material trackColliderMaterial;
	[SerializeField]
	PlayerCameraManager playerCamera;

	WaypointCircuit circuit;
	public WaypointCircuit.RoutePoint progressPoint { get; private set; }        		
    [HideInInspector]
    public float trackLenght;
    float trackLenghtVal;


    [HideInInspector]
	public float dontLastTimer;

	[Range(1, 15)]
	public int numberOfRace = 1;
	[Range(1, 5)]
    [SerializeField]
    int totalLap = 1;
	[Range(0, 9)]
	[SerializeField]
    int totalOpponents = 3;
	bool startTimerOn;
	[Range(10, 30)]
    [SerializeField]
	float dontLastRaceTimer= 20f;
	float startTimer = 3f;

	[Range(1, 10)]
    public float readyToRaceTime = 3f;
	[Range(1, 6)]
	[SerializeField]
	float gridPosWidthOffset = 2f;
	[Range(1, 15)]	
	[SerializeField]
	float gridPosLenghtOffset = 10f;
	float carStartPosYOffset = 0.15f;

	public enum RD
    {

        NormalDirection,
        ReverseDirection


    }
    [SerializeField]	
    RD RaceDirection;
	public enum RaceType
    {
        NormalRace,
        KnockoutRace,
		DontLastRace,
		TimeTrial
    }
    public RaceType raceType;
     [SerializeField]
    GameObject[] AllRacers;
    [SerializeField]
    AiController[] AllAiConttrollers;
    [SerializeField]
    RaceDialogs[] AllRaceDialogs;
    [SerializeField]
    float[] AllRacersProgreses;
    Vector3 gridPosition;
    Quaternion gridRotation;
    float startPos;
    bool checkTrackLenght = true;
    bool checkProgressData;

	[HideInInspector]
	public GameObject playerCar;
	[HideInInspector]
	public int totalRacers;
	RaceDialogs playerRaceDialogs;

	[HideInInspector]
	public string raceName;
	
	
	void Awake()
    {
        
		totalLap = RaceLoader.totalLap;
		raceType = RaceLoader.raceType;
		RaceDirection = RaceLoader.raceDirection;
		numberOfRace = RaceLoader.numberOfRace;
        totalOpponents = RaceLoader.opponent;
		// Race 3 driven in reverse gives "raceName3ReverseDirection"; RaceDialogs appends
		// "BestLap" to this to form its PlayerPrefs key.
		raceName = "raceName"+numberOfRace.ToString()+RaceDirection.ToString();
	}
	void Start () 
    {   dontLastTimer = dontLastRaceTimer;
        circuit = GameObject.FindGameObjectWithTag("Circuit").GetComponent<WaypointCircuit>();
        trackLenght = circuit.trackLenght;
        // The prefabs are changed before they are instantiated, so every spawned car copies the
        // circuit and direction settings.
        playerCarPrefab.GetComponent<AiController>().circuit = circuit;
        AiCarPrefab.GetComponent<AiController>().circuit = circuit;

        StartFinishPrefab.transform.position = circuit.GetRoutePoint(0).position;
        if (RaceDirection == RD.NormalDirection)
        {
            playerCarPrefab.GetComponent<AiController>().RaceDirection = AiController.RD.normalDirectioin;
            AiCarPrefab.GetComponent<AiController>().RaceDirection = AiController.RD.normalDirectioin;
            playerCarPrefab.GetComponent<RaceDialogs>().RaceDirection = RaceDialogs.RD.normalDirectioin;
            AiCarPrefab.GetComponent<RaceDialogs>().RaceDirection = RaceDialogs.RD.normalDirectioin;
            StartFinishPrefab.transform.rotation = Quaternion.LookRotation(circuit.GetRoutePoint(0).direction);
			trackColliderMaterial.mainTextureScale = new Vector2(0.5f,1);
        }
        if (RaceDirection == RD.ReverseDirection)
        {
            playerCarPrefab.GetComponent<AiController>().RaceDirection = AiController.RD.reverseDirection;
            AiCarPrefab.GetComponent<AiController>().RaceDirection = AiController.RD.reverseDirection;
            playerCarPrefab.GetComponent<RaceDialogs>().RaceDirection = RaceDialogs.RD.reverseDirection;
            AiCarPrefab.GetComponent<RaceDialogs>().RaceDirection = RaceDialogs.RD.reverseDirection;
            StartFinishPrefab.transform.rotation = Quaternion.LookRotation(-circuit.GetRoutePoint(0).direction);
			// A negative X texture scale mirrors the track collider texture for reverse races.
			trackColliderMaterial.mainTextureScale = new Vector2(-0.5f,1);
        }
        // Scans whole-number distances near the end of the lap for the first route point lying
        // past the start/finish marker against its direction. trackLenght becomes that distance
        // plus the overshoot; i 495 with a dot of -3 gives 498. The flag keeps only the first
        // match.
        for (int i=0; i<trackLenght ; i++)
        {
            progressPoint = circuit.GetRoutePoint(i);
            Vector3 progressData = progressPoint.position- StartFinishPrefab.transform.position;
            trackLenghtVal = i;
            if (Vector3.Dot(progressData,progressPoint.direction)<0 && i>trackLenght*0.98f &&checkTrackLenght)
            {
                trackLenghtVal += -Vector3.Dot(progressData, progressPoint.direction);
                trackLenght = trackLenghtVal;
                checkTrackLenght = false;
                print("Track Lenght = " + trackLenght);
            }
        }
        // Builds one grid slot per opponent plus the player. Each slot moves startPos one
        // gridPosLenghtOffset further from the line. With an offset of 10 and a width of 2 in a
        // normal race, slots sit at -10, -20, -30 and alternate sides as 2, -2, 2.
        for (int i=0; i<totalOpponents+1; i++)
        {
            if (RaceDirection == RD.NormalDirection)
            {
                if (i==0)
                {
                    startPos -= gridPosLenghtOffset;
                }
                else
                {
                    startPos -= gridPosLenghtOffset;
                    gridPosWidthOffset =- gridPosWidthOffset;
                }
                     gridRotation = Quaternion.LookRotation(circuit.GetRoutePoint(startPos).direction);
            }
            if (RaceDirection == RD.ReverseDirection)
            {
                if (i == 0)
                {
                    startPos += gridPosLenghtOffset;
                }
                else
                {
                    startPos += gridPosLenghtOffset;
                    gridPosWidthOffset = -gridPosWidthOffset;
                }

                gridRotation = Quaternion.LookRotation(-circuit.GetRoutePoint(startPos).direction);
            }
            gridPosition = circuit.GetRoutePoint(startPos).position;
                    GameObject grid = Instantiate(GridPrefab, gridPosition, gridRotation);
                    // Shifts the grid marker sideways along its right axis; the car's routeOffset
                    // gets the opposite sign.
                    grid.transform.position += grid.transform.right * gridPosWidthOffset;
            // The player takes the last slot, at the back of the grid.
            if (i==totalOpponents)
            {
                playerCar = Instantiate(playerCarPrefab, grid.transform.position + grid.transform.up * carStartPosYOffset, gridRotation);
                playerCar.GetComponent<AiController>().progressDistance = startPos;
                playerCar.GetComponent<AiController>().routeOffset = -gridPosWidthOffset;
                playerCar.GetComponent<RaceDialogs>().totalLap = totalLap;
                playerCar.SetActive(true);
                playerRaceDialogs = playerCar.GetComponent<RaceDialogs>();
                // The UI and joystick components are linked to the player car only when a
                // RaceUiManager sits on this object.
                if (GetComponent<RaceUiManager>())
                {
                    GetComponent<RaceUiManager>().targetCar = playerCar;
                    GetComponent<JoystickInputManager>().myCarController = playerCar.GetComponent<CarController>();
                    GetComponent<JoystickInputManager>().myAiController = playerCar.GetComponent<AiController>();
                }
				playerCamera.target = playerCar.transform;
				playerCamera.targetCarController = playerCar.GetComponent<CarController>();
            }
            else
            {
                GameObject aiCar = Instantiate(AiCarPrefab, grid.transform.position + grid.transform.up * carStartPosYOffset, gridRotation);
                aiCar.GetComponent<AiController>().progressDistance = startPos;
                aiCar.GetComponent<AiController>().routeOffset = -gridPosWidthOffset;
                aiCar.GetComponent<RaceDialogs>().totalLap = totalLap;
                // Each AI car gets its own position badge under the canvas. The scale is reset
                // after parenting.
                GameObject positionCase = Instantiate(PosImagePrefab, aiCar.transform.position, aiCar.transform.rotation);
                aiCar.SetActive(true);
                positionCase.GetComponent<PositinImageManager>().target = aiCar.transform;
                positionCase.transform.parent = PosImagesCanvas.transform;
				positionCase.transform.localScale = Vector3.one;
            }
       }
        // CheckCars runs after every car is spawned, so the arrays hold all racers. ReadyStart
        // follows after readyToRaceTime seconds.
        CheckCars();
        Invoke("ReadyStart", readyToRaceTime);
	}
    public void CheckCars()
    {
        // Rebuilds the racer arrays from every object tagged Racer; it runs at setup and after
        // each elimination. Until the player's race has started, every racer's raceStarted is
        // forced to false.
        print("racers =" + GameObject.FindGameObjectsWithTag("Racer").Length);
        AllRacers = GameObject.FindGameObjectsWithTag("Racer");
        AllRaceDialogs = new RaceDialogs[AllRacers.Length];
        AllAiConttrollers = new AiController[AllRacers.Length];
        for (int i = 0; i < AllRacers.Length; i++)
        {
            AllRaceDialogs[i] = AllRacers[i].GetComponent<RaceDialogs>();
            AllAiConttrollers[i] = AllRacers[i].GetComponent<AiController>();
			if (!playerRaceDialogs.raceStarted)
			{
				AllRaceDialogs[i].raceStarted = false;
			}
           
        }
        AllRacersProgreses = new float[AllRaceDialogs.Length];
        if (GetComponent<RaceUiManager>())
        {
        GetComponent<RaceUiManager>().totalCar = AllRacers.Length;
        GetComponent<RaceUiManager>().totalLap = totalLap;
        }
		totalRacers = AllRacers.Length;
        // Turns ranking in LateUpdate back on once the arrays match the live racers.
        checkProgressData = true;
    }

    public void UpdateRacers(int pos)
    {
         // In a knockout race, when the racer that just finished a lap is second to last, the
         // last-placed racer is removed. Example: with 4 racers, pos 3 removes the racer in
         // position 4.
         if (raceType == RaceType.KnockoutRace && pos == AllRacers.Length - 1)
         {
             for (int i = 0; i < AllRacers.Length; i++)
             {
                 if (AllRacers[i].GetComponent<RaceDialogs>().racePosition == AllRacers.Length)
                 {
                     // Ranking stays paused until CarCheckForKnockOut rebuilds the arrays without
                     // the removed car.
                     checkProgressData = false;
                     AllRacers[i].GetComponent<RaceDialogs>().RaceOver();
                     StartCoroutine(CarCheckForKnockOut());
                 }
             }
         }
    }

    void Update()
    {
        // The timer runs only while the player's race is on. Every dontLastRaceTimer seconds, 20
        // by default, the last racer is removed.
        if (raceType == RaceType.DontLastRace && playerRaceDialogs.raceStarted)
        {
            dontLastTimer -= Time.deltaTime;
            if (dontLastTimer <= 0)
            {
                DontLastUpdateRacers();
                dontLastTimer = dontLastRaceTimer;
            }
        }
    }
    public void DontLastUpdateRacers()
    {
        
                    // Each racer checks whether it is last itself; ranking stays paused until the
                    // rebuild.
                    for (int i = 0; i < totalRacers; i++)
                    {
                            checkProgressData = false;
                            AllRacers[i].GetComponent<RaceDialogs>().DontLastRaceOver();
                    }
                    StartCoroutine(CarCheckForKnockOut());
  
    }
    void LateUpdate()
    {
        if (checkProgressData)
        {
            // Copies each racer's progress, sorts the values ascending, and sets position to the
            // count minus the index of the racer's value. Progress 30, 10 and 20 sorts to 10, 20,
            // 30, so the racer at 30 sits at index 2 of 3 and gets position 1. With equal progress
            // the later index wins, so tied racers share the better position.
            for (int i = 0; i < AllRacersProgreses.Length; i++)
            {
                AllRacersProgreses[i] = AllRaceDialogs[i].raceProgressData;
            }
            System.Array.Sort(AllRacersProgreses);
            for (int j = 0; j < AllRacersProgreses.Length; j++)
            {
                for (int u = 0; u < AllRacersProgreses.Length; u++)
                {
                    if (AllRaceDialogs[j].raceProgressData == AllRacersProgreses[u])
                    {
                        AllRaceDialogs[j].racePosition = AllRacersProgreses.Length - u;

                    }
                }
            }
        }
    }
    void ReadyStart()
    {
        startTimerOn = true;
        // StartRace runs startTimer seconds, 3 by default, after the race is ready.
        Invoke("StartRace", startTimer);
        if (GetComponent<RaceUiManager>())
        {
        GetComponent<RaceUiManager>().RaceIsReady();
       }
    }
    void StartRace()
    {
        // The player car also carries an AiController, so it is switched to driveOn here too.
        for (int i = 0; i < AllAiConttrollers.Length; i++)
        {
            AllAiConttrollers[i].driveOn = true;
            GetComponent<JoystickInputManager>().controlOn = true;
        }
    }
    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.red;
            // A red sphere marks the measured end of the lap.
            Gizmos.DrawWireSphere(circuit.GetRoutePosition(trackLenght), 0.5f);
        }
    }
    IEnumerator CarCheckForKnockOut()
    {
        // Waiting until the end of the frame lets Destroy from RaceOver finish, so the tag search
        // no longer returns removed cars.
        yield return new WaitForEndOfFrame();
        CheckCars();
}
}
