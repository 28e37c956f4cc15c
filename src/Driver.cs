/*
 * Turns a steering value into the Animator float "DriverCycle", eased over time so the driver's
 * steering pose changes gradually.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class Driver : MonoBehaviour
{

  Animator anim;
  [SerializeField] private bool playerCar = false;
  [SerializeField] CarController myCarController;
  RaceDialogs myRaceDialogs;

  float cycle = 0.5f;

  [Range(1f, 10f)]
  [SerializeField] private float cyleSpeed = 1f;
  float cycleRange = 0.5f;
  // Use this for initialization
  void Start()
  {
    myRaceDialogs = myCarController.gameObject.GetComponent<RaceDialogs>();
    anim = GetComponent<Animator>();
  }

  // Update is called once per frame
  void LateUpdate()
  {

    if (playerCar)
    {
      // Once the race has started, the player's car follows ControllerManager.steering; before
      // that, and for other cars, it follows the car's own steerOut.
      if (myRaceDialogs.raceStarted)
      {
        // A steering of 0 maps to 0.5 and 1 maps to about 1. Because the lerp is unclamped, -1
        // gives about 0 and -0.5 gives 0.25.
        cycle = Mathf.LerpUnclamped(0.5f, 0.999999f, ControllerManager.steering);
      }
      else
      {
        cycle = Mathf.LerpUnclamped(0.5f, 0.999999f, myCarController.steerOut);
      }
    }
    else
    {
      cycle = Mathf.LerpUnclamped(0.5f, 0.999999f, myCarController.steerOut);
    }

    // This moves at most cyleSpeed per second, so at speed 1 a full sweep from 0 to 1 takes one
    // second.
    cycleRange = Mathf.MoveTowards(cycleRange, cycle, Time.deltaTime * cyleSpeed);

    anim.SetFloat("DriverCycle", cycleRange);
  }
}
