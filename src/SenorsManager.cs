/*
 * Watches an AI-driven car on every physics step and writes its decisions into the car's
 * AiController. It drifts the side offset from the side triggers, starts and ends crash reversing,
 * raises crash alerts, and picks an overtaking lane when a slower car enters its trigger. Several
 * watchdogs call ResetCar, which puts the car back on the current route point. They fire when the
 * car is not upright and nearly still for m_WaitTime, when the route angle stays at or above 120
 * for 10 seconds, or when a route error lasts 15 seconds. Overtaking and crash reactions are
 * skipped while the player drives.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class SenorsManager : MonoBehaviour
{
    /// <summary>
    /// Last Time.time at which the car was upright or moving faster than m_VelocityThreshold; the
    /// stuck watchdog measures from here.
    /// </summary>
    private float m_LastOkTime;
    private Rigidbody m_Rigidbody;
    private float overtakeStartDistance;
    private RaycastHit hit;
    private AiController myAiController;
    private AiController hitedAiController;
    private CarController myCarController;
    private CarController hitedCarController;
    private Transform hitedCarTransform;
    public LayerMask reverseDetectLayer;
    public LayerMask carLayers;
    private float myRouteOfset;
    private float overtakeTimer;
    public bool sensorsWorkingOn;
    public bool overtake;
    public bool crashReverse;
    public bool crashAlert;

    /// <summary>
    /// Lateral gap, in CarRoadPos units, below which a car in the trigger counts as in our lane and
    /// worth steering around.
    /// </summary>
    [Range(0.1f, 5.0f)]
    [SerializeField] private float carWidth = 1.2f;
    /// <summary>
    /// Sideways distance from the slower car's road position at which the passing line is placed.
    /// </summary>
    [SerializeField] [Range(1, 10)] private float overtakeRange = 1.5f;
    /// <summary>
    /// Scales the speed ratio into overtakeSpeedVal: a car at 30 seen from 40 with the default 10
    /// gives 7.5.
    /// </summary>
    [SerializeField] [Range(1, 30)] private float overtakeTimeRange = 10f;

    public float overtakeCheckDistanse;
    private Collider hitedCarCollider;
    private float chekReverseOff;

    [Range(1, 10)]
    [SerializeField] private float m_WaitTime = 3f;
    [SerializeField] [Range(1, 10)] private float m_VelocityThreshold = 1f;

    /// <summary>
    /// Drifts by Time.deltaTime per step while exactly one side trigger is on, positive for the
    /// right trigger and negative for the left. It stays near ±targetRouteOffset and is copied to
    /// the AI on every change.
    /// </summary>
    private float sideTriggerVal;
    private float angleErrorTimer;
    private float routeErrorTimer;

    /// <summary>
    /// Latches a route error reported by the AI; routePosErrorDetect keeps the AI's
    /// oldProgressDistance from that moment.
    /// </summary>
    private bool routeErrorCheck;
    private float routePosErrorDetect;
    private float crashReverseStartTimer;
    public bool leftTriggerOn;
    public bool rightTriggerOn;
    private bool playerControl;


    private void Start()
    {
        myAiController = GetComponent<AiController>();
        myCarController = GetComponent<CarController>();
        m_Rigidbody = GetComponent<Rigidbody>();
        // Invoked by name, so renaming StartSensors breaks the call without a compile error.
        Invoke("StartSensors", 3f);
    }

    private void StartSensors()
    {
        sensorsWorkingOn = true;
    }

    private void FixedUpdate()
    {
        if(playerControl != myAiController.playerControl)
        {
            playerControl = myAiController.playerControl;
        }

        if (Input.GetKeyDown(KeyCode.R) && playerControl)
        {
            ResetCar();
        }

        // Reversing runs in two phases. Once steering is within ±0.1, the AI switches from plain
        // reverse to route reverse. All reversing ends when CarRoadPos is inside
        // targetRouteOffset/1.5 of the centre, e.g. ±2 for an offset of 3.
        if (crashReverse)
        {
            chekReverseOff = Vector3.Distance(transform.position, myAiController.target.position);

            if (myAiController.steer < 0.1f && myAiController.steer > -0.1f)
            {
                myAiController.crashReverseMode = false;  //  запускаем движение назад
                myAiController.crashReverseRouteMode = true;
            }

            if (myAiController.CarRoadPos > -myAiController.targetRouteOffset / 1.5f && myAiController.CarRoadPos < myAiController.targetRouteOffset / 1.5f)
            {
                myAiController.crashReverseRouteMode = false;  // заканчиваем движение назад
                myAiController.crashReverseMode = false;
                crashReverse = false;
            }
        }

        // The bound is checked before adding, so the value can pass the limit by one step's
        // deltaTime.
        if (!leftTriggerOn && rightTriggerOn && sideTriggerVal <= myAiController.targetRouteOffset)
        {
            sideTriggerVal += Time.deltaTime;
            myAiController.sideTriggerVal = sideTriggerVal;
        }

        if (leftTriggerOn && !rightTriggerOn && sideTriggerVal >= -myAiController.targetRouteOffset)
        {
            sideTriggerVal -= Time.deltaTime;
            myAiController.sideTriggerVal = sideTriggerVal;        
        }

        // && binds tighter than ||, so this zeroes the drift when both triggers are on, or when
        // neither is on and the drift is not already zero.
        if(leftTriggerOn && rightTriggerOn || !leftTriggerOn && !rightTriggerOn && sideTriggerVal != 0)
        {
            sideTriggerVal = 0;
            myAiController.sideTriggerVal = sideTriggerVal;
        }

        // Only an unbroken 10 seconds at 120 or more resets the car; any step below clears the
        // timer.
        if (myAiController.routePosAngle >= 120f)
        {
            angleErrorTimer += Time.deltaTime;
            if (angleErrorTimer >= 10f)
            {
                ResetCar();
                angleErrorTimer = 0f;
            }
        }
        else
        {
            angleErrorTimer = 0f;
        }

        if (!routeErrorCheck && myAiController.routeError)
        {
            routeErrorCheck = myAiController.routeError;
            routePosErrorDetect = myAiController.oldProgressDistance;
        }

        // Without progress the car is reset after 15 seconds. In forward racing the latch clears
        // without a reset once progress passes the latched point by 10; reverse racing has its own
        // check.
        if (routeErrorCheck)
        {
            routeErrorTimer += Time.deltaTime;
            if (routeErrorTimer >= 15f)
            {
                myAiController.routeError = false;
                ResetCar();
                routeErrorCheck = false;
                routeErrorTimer = 0;
            }
            if (myAiController.progressDistance >= routePosErrorDetect + 10 && myAiController.RaceDirection == AiController.RD.normalDirectioin)
            {
                myAiController.routeError = false;
                routeErrorCheck = false;
                routeErrorTimer = 0;
            }
            if (myAiController.progressDistance <= routePosErrorDetect - 10 && myAiController.RaceDirection == AiController.RD.reverseDirection)
            {
                myAiController.routeError = false;
                routeErrorCheck = false;
                routeErrorTimer = 0;
            }
        }

        // возврат машины
        if (transform.up.y > 0 || m_Rigidbody.velocity.magnitude > m_VelocityThreshold)
        {
            m_LastOkTime = Time.time;
        }

        // Fires when the car has been on its side or upside down and no faster than
        // m_VelocityThreshold for over m_WaitTime seconds.
        if (Time.time > m_LastOkTime + m_WaitTime)
        {
            ResetCar();
        }
    }

    /// <summary>
    /// Puts the car on RoutePosTransform, shifted along its right axis by targetRouteOffset, raised
    /// 0.2 and aligned to its rotation. Velocities are zeroed so old motion does not carry over,
    /// and the controls and both AI reverse modes are cleared.
    /// </summary>
    public void ResetCar()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        transform.position = myAiController.RoutePosTransform.position + (myAiController.RoutePosTransform.right * myAiController.targetRouteOffset) + new Vector3(0f, 0.2f, 0f);
        transform.rotation = myAiController.RoutePosTransform.rotation;
        myAiController.gas = 0f;
        myAiController.brake = 0f;
        myAiController.steer = 0f;
        myAiController.crashReverseRouteMode = false;
        myAiController.crashReverseMode = false;
    }

    private void OnTriggerEnter(Collider coll)
    {
        if(!playerControl)
        {
            // Starts an overtake only for a "Car" slower than 90% of our speed, with no overtake
            // or crash alert running and speedAngle under 60. The car components are read from the
            // collider's parents.
            if (coll.tag == "Car" && coll.GetComponentInParent<CarController>().carSpeed < myCarController.carSpeed * 0.9f && overtake == false && crashAlert == false && myAiController.speedAngle < 60)
            {
                overtake = true;
                hitedCarCollider = coll;
                hitedCarTransform = coll.transform.parent;
                hitedAiController = coll.GetComponentInParent<AiController>();
                hitedCarController = coll.GetComponentInParent<CarController>();

                myAiController.overtake = true;
                Vector3 dv = myAiController.progressPoint.position - hitedCarTransform.position;

                // With both y values zero, this is just the absolute difference of the two
                // CarRoadPos values.
                overtakeCheckDistanse = Vector2.Distance(new Vector2(hitedAiController.CarRoadPos, 0), new Vector2(myAiController.CarRoadPos, 0));
                if (overtakeCheckDistanse < carWidth)
                {
                    // Passes when the progress point is less than 1 unit ahead of the other car
                    // along the route direction.
                    if (Vector3.Dot(dv, myAiController.progressPoint.direction) < 1f)
                    {
                        myAiController.overtakeSpeedVal = (hitedCarController.carSpeed / myCarController.carSpeed) * overtakeTimeRange;
                        // Both cars are left of centre: pass further left if that stays within
                        // -targetRouteOffset and we are already at or left of the other car,
                        // otherwise pass right. E.g. other at -1, range 1.5, offset 3: -2.5 is
                        // allowed.
                        if (myAiController.CarRoadPos < 0 && hitedAiController.CarRoadPos < 0)
                        {
                            if (hitedAiController.CarRoadPos - overtakeRange >= -myAiController.targetRouteOffset && myAiController.CarRoadPos <= hitedAiController.CarRoadPos)
                            {
                                myAiController.overtakeOfsset = hitedAiController.CarRoadPos - overtakeRange;
                            }
                            else
                            {
                                myAiController.overtakeOfsset = hitedAiController.CarRoadPos + overtakeRange;
                            }
                        }
                        // When the cars are on opposite sides, the pass goes on our own side of
                        // the other car.
                        if (myAiController.CarRoadPos < 0 && hitedAiController.CarRoadPos >= 0)
                        {
                            myAiController.overtakeOfsset = hitedAiController.CarRoadPos - overtakeRange;
                        }
                        if (myAiController.CarRoadPos >= 0 && hitedAiController.CarRoadPos < 0)
                        {
                            myAiController.overtakeOfsset = hitedAiController.CarRoadPos + overtakeRange;
                        }
                        // Mirror of the left-side case: pass further right only if it stays within
                        // targetRouteOffset and we are at or right of the other car.
                        if (myAiController.CarRoadPos >= 0 && hitedAiController.CarRoadPos >= 0)
                        {
                            if (hitedAiController.CarRoadPos + overtakeRange <= myAiController.targetRouteOffset && myAiController.CarRoadPos >= hitedAiController.CarRoadPos)
                            {
                                myAiController.overtakeOfsset = hitedAiController.CarRoadPos + overtakeRange;
                            }
                            else
                            {
                                myAiController.overtakeOfsset = hitedAiController.CarRoadPos - overtakeRange;
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if(!playerControl)
        {
            // Only the collider that started the overtake can end it.
            if (coll == hitedCarCollider)
            {
                myAiController.overtake = false;
                overtake = false;
            }
        } 
    }

    private void OnCollisionExit(Collision coll)
    {
        if (!playerControl)
        {
            // Any contact ending clears the alert 0.2 s later, so the alert outlasts the contact.
            Invoke("CloseCrashAlert", 0.2f);
        }
    }

    /// <summary>
    /// At speed 3 or less, aims the reverse at half the route offset on the car's current side,
    /// e.g. -1.5 for CarRoadPos -0.4 and offset 3, then arms reversing.
    /// </summary>
    public void ReverseMode()
    {
        if (!playerControl && myCarController.carSpeed <= 3)
        {
            if (myAiController.CarRoadPos < 0)
            {
                myAiController.routeOffset = -myAiController.targetRouteOffset / 2;
            }
            else
            {
                myAiController.routeOffset = myAiController.targetRouteOffset / 2;
            }
           
            crashReverse = true;
            myAiController.crashReverseMode = true;
        }
    }

    /// <summary>
    /// At speed 10 or less, clears every reverse flag here and in the AI.
    /// </summary>
    public void ReverseRearTrigger()
    {
        if(myCarController.carSpeed <= 10)
        {
            crashReverse = false;
            myAiController.crashReverseMode = false;
            myAiController.crashReverseRouteMode = false;
        }
    }

    private void OnCollisionStay(Collision coll)
    {
        if (!playerControl)
        {
            if (coll.gameObject.tag == "Car" && myCarController.carSpeed >= 20)
            {
                Vector3 dv = myAiController.progressPoint.position - coll.transform.position;
                // A negative dot means the other car lies beyond the progress point along the
                // route, which is ahead when racing forward. The reverse case below uses the
                // opposite sign.
                if (Vector3.Dot(dv, myAiController.progressPoint.direction) < 0f && myAiController.RaceDirection == AiController.RD.normalDirectioin)
                {
                    myAiController.crashAlert = true;
                    crashAlert = true;
                }
                if (Vector3.Dot(dv, myAiController.progressPoint.direction) > 0f && myAiController.RaceDirection == AiController.RD.reverseDirection)
                {
                    myAiController.crashAlert = true;
                    crashAlert = true;
                }
            }
        }
    }

    private void CloseCrashAlert()
    {
        myAiController.crashAlert = false;
        crashAlert = false;
    }

    private void FrontSideDetected()
    {
    }
    private void LeftSideDetected()
    {
    }
    private void RightSideDetected()
    {
    }

}
