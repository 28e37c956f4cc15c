/*
 * Floats a position badge over one target racer and shows that racer's race position only while it
 * is close to the player on the track and in the standings. Each frame the badge is placed above
 * the target and turned to match the main camera. The target's RaceDialogs progress and position
 * are then compared with the player's RaceDialogs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositinImageManager : MonoBehaviour {

    public Transform target;
    Image CaseImage;
    [SerializeField]
    Text positionText;
    public float heightOfset = 1.5f;
    [Range(5, 20)]
    [SerializeField]
    float cameraDistance = 15.0f;
    [SerializeField]
    [Range(1, 5)]
    int posRange = 2;
    Transform CamTransform;
    public RaceDialogs playerRaceDialogs;
    RaceDialogs myRaceDialogs;
    RaceManager raceManager;
    float reverseCameraDistance;
	void Start () {
        CaseImage = GetComponent<Image>();
        if (FindObjectOfType(typeof(RaceManager)) != null)
        {
            raceManager = FindObjectOfType(typeof(RaceManager)) as RaceManager;
            playerRaceDialogs = raceManager.playerCar.GetComponent<RaceDialogs>();
        }
        CamTransform = Camera.main.transform;
        transform.eulerAngles = Vector3.zero;
        // A negative Y scale flips the badge vertically. Start runs once, so the flip is set only
        // here.
        transform.localScale = new Vector3(1, -1, 1);
    }
	
	
	void Update () {
	    
        if (!myRaceDialogs && target)
        {
            myRaceDialogs = target.GetComponent<RaceDialogs>();
        }
         if (target && myRaceDialogs.raceStarted)
         {
             transform.position = new Vector3(target.position.x, target.position.y + heightOfset, target.position.z);
             transform.rotation = CamTransform.rotation;
             // When the player faces more than 140 degrees away from the route, the allowed gap
             // behind the player widens from 2 units to cameraDistance.
             if (playerRaceDialogs.routePosAngle > 140)
             {
                 reverseCameraDistance = -cameraDistance;
             }
             else
             {
                 reverseCameraDistance = -2;
             }
             // The badge shows only if target progress minus player progress lies between
             // reverseCameraDistance and cameraDistance, and the positions differ by at most
             // posRange. Example: cameraDistance 15, posRange 2, player at 100 in 3rd and target
             // at 110 in 4th give a gap of 10 and a difference of 1, so "4" is shown.
             if ((myRaceDialogs.raceProgressData - playerRaceDialogs.raceProgressData <= cameraDistance) && ( (myRaceDialogs.raceProgressData - playerRaceDialogs.raceProgressData >= reverseCameraDistance))
             && ((playerRaceDialogs.racePosition - posRange <= myRaceDialogs.racePosition) && (playerRaceDialogs.racePosition + posRange >= myRaceDialogs.racePosition)))
             {
                 CaseImage.enabled = true;
                 positionText.enabled = true;
                 positionText.text = myRaceDialogs.racePosition.ToString();
             }
             else
             {
                 CaseImage.enabled = false;
                 positionText.enabled = false;
             }
         }
             
            // Hides the badge once the target's race is no longer running, for example after it
            // finishes.
            if (!myRaceDialogs.raceStarted && CaseImage.enabled)
            {
                CaseImage.enabled = false;
                positionText.enabled = false;
            }
    }
}
