/*
 * Drives a car along a WaypointCircuit each physics step. It keeps a distance along the route,
 * progressDistance, and places helper transforms ahead of it: target for steering,
 * speedDetectTarget for the brake decision and speedOffsetTarget for spotting bends. The target is
 * shifted sideways by routeOffset, which blends a random lane from RandomRoute, sideTriggerVal, a
 * bend correction and overtaking. Steering, throttle and brake come from the angles to these
 * points and are passed to CarController.Move. Crash and hold flags switch FixedUpdate into
 * reversing, slow route recovery or handbrake.
 */
using UnityEngine;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

public class AiController : MonoBehaviour
{

    /// <summary>
    /// Chooses the travel direction; route lookups add offsets to progressDistance in normal
    /// direction and subtract them in reverse.
    /// </summary>
    public RD RaceDirection;

    public enum RD
    {
        normalDirectioin,
        reverseDirection
    }

    /// <summary>
    /// Look-ahead of the steering target at MaxSpeed; at standstill MinTargetDistanceOffset is
    /// used, and speeds between are interpolated.
    /// </summary>
    [SerializeField] [Range(10, 25)] private float MaxTargetDistanceOffset = 25;
    [SerializeField] [Range(1, 10)] private float MinTargetDistanceOffset = 8;
    /// <summary>
    /// Half-width of the lane band: routeOffset and CarRoadPos are both clamped to plus or minus
    /// this value.
    /// </summary>
    [Range(0, 15)]
    public float targetRouteOffset = 3.1f;
    /// <summary>
    /// Below this carSpeed the car only ramps up throttle and skips the bend check.
    /// </summary>
    [SerializeField] [Range(10,100)] private float minCarSpeed = 40;
    /// <summary>
    /// Angle in degrees between the motion direction and the route heading at speedDetectTarget
    /// above which the car brakes.
    /// </summary>
    [Range(10, 120)] [SerializeField] private float brakeAngle = 40;
    /// <summary>
    /// Upper bound of the bend look-ahead; the live value in turn ranges from half of this to all
    /// of it with speed.
    /// </summary>
    [Range(10, 120)] [SerializeField] private float turnDetectRange = 40;
    float turn = 40;

    [HideInInspector]
    public WaypointCircuit circuit;
    /// <summary>
    /// Point the car steers toward, rebuilt every step from progressDistance.
    /// </summary>
    public Transform target;

    [SerializeField] private Transform speedDetectTarget;
    [SerializeField] private Transform speedOffsetTarget;
    public Transform RoutePosTransform;
    [SerializeField] private Transform RoutePosMasure;


    private float targetDistanceOffset;
    private float speedDetectDistanceOffset;
    float turnR;
    [HideInInspector]
    public float routeOffset;
    /// <summary>
    /// Random lane bias set by RandomRoute.
    /// </summary>
    float randomRouteOffset;
    float turningOffset;

    [Range(1, 10)] [SerializeField] private float turnFactor = 5f;
    [Range(1, 2)] [SerializeField] private float speedFactor = 1.5f;
    [HideInInspector]
    public float oldProgressDistance;
    [HideInInspector]
    public bool routeError;

    [HideInInspector]
    public float progressDistance;

    [HideInInspector]
    public float reverseProgressDistance;

    /// <summary>
    /// Route sample at reverseProgressDistance, which trails progressDistance by 2 so backing along
    /// the route can be tracked.
    /// </summary>
    public WaypointCircuit.RoutePoint reverseProgressPoint { get; private set; }
    public WaypointCircuit.RoutePoint progressPoint { get; private set; }


    /// <summary>
    /// Negated in reverse direction so it grows as the car advances either way.
    /// </summary>
    public float ProgressData;
    public int lapCount;
    public float progressDistanceRaw;

    Vector3 lastPosition;
    float speed;
    [HideInInspector]
    public float steer;
    public float gas;
    public float brake;

    public bool driveOn;

    public bool playerControl;
    public bool holdMode;

    CarController carContrllr;
    Rigidbody rigid;

    [HideInInspector]
    public bool sendProgressData = true;

    [HideInInspector]
    public float speedAngle;
    [HideInInspector]
    public float trackLenght;

    public float routePosAngle;

    public bool crashReverseMode;
    public bool crashReverseRouteMode;
    public bool crashAlert;
    float nextProgresCheck;

    [HideInInspector]
    public bool overtake;
    [HideInInspector]
    public float overtakeOfsset;
    [HideInInspector]
    public float overtakeSpeedVal;
    [HideInInspector]
    public float sideTriggerVal;
    public float CarRoadPos;
    /// <summary>
    /// Latch so the progress pullback on entering crashReverseMode happens only once per crash.
    /// </summary>
    bool crashReverseStarted;

    // Use this for initialization
    void Start()
    {
        // Stores the starting progress.
        progressDistanceRaw = progressDistance;
        rigid = GetComponent<Rigidbody>();
        carContrllr = GetComponent<CarController>();
        turn = turnDetectRange;
        turnR = turnDetectRange;
        // Refreshes the random lane bias every 5 seconds after a 10-second delay.
        InvokeRepeating("RandomRoute", 10, 5);
        trackLenght = circuit.trackLenght;
    }

    void FixedUpdate()
    {
        // turningOffset still holds the previous step's value, as it is recomputed below. Example:
        // sideTriggerVal 0, randomRouteOffset 1, turningOffset 0.2, turnFactor 5 gives 0.
        float targetRouteClamp = Mathf.Clamp(sideTriggerVal + randomRouteOffset + (-turningOffset * turnFactor), -targetRouteOffset, targetRouteOffset);
        if (!crashReverseMode && !crashReverseRouteMode)
        {
            // Moves at most one unit per second so lane changes stay gradual; frozen while
            // recovering from a crash.
            routeOffset = Mathf.MoveTowards(routeOffset, targetRouteClamp, Time.deltaTime);
        }

        
        // Sideways local offset of the bend point divided by its look-ahead distance, a rough
        // measure of how sharply the road curves ahead; the lane bias above leans against it.
        turningOffset = speedOffsetTarget.localPosition.x/turn;
        // Example with defaults: at half of MaxSpeed the target sits 8 + 0.5 × 17 = 16.5 ahead
        // along the route.
        targetDistanceOffset = Mathf.Lerp(MinTargetDistanceOffset, MaxTargetDistanceOffset, carContrllr.carSpeed / carContrllr.MaxSpeed);
        // Overtaking overrides the gentler move above and sets the target distance to zero, so the
        // target sits level with the progress point.
        if (overtake && !crashReverseMode && !crashAlert)
        {
            routeOffset = Mathf.MoveTowards(routeOffset, overtakeOfsset, Time.deltaTime * overtakeSpeedVal);
            routeOffset = Mathf.Clamp(routeOffset, -targetRouteOffset, targetRouteOffset);
            targetDistanceOffset = 0;
        }
        // With defaults this spans 12 to 50, but t is scaled by 0.75, so at full speed it reaches
        // 12 + 0.75 × 38 = 40.5.
        speedDetectDistanceOffset = Mathf.Lerp(MinTargetDistanceOffset * 1.5f, MaxTargetDistanceOffset * 2, carContrllr.carSpeed / carContrllr.MaxSpeed * 0.75f);

        turn = Mathf.Lerp(turnDetectRange/2, turnDetectRange, carContrllr.carSpeed / carContrllr.MaxSpeed);

        // Guards the division when no time has elapsed.
        if (Time.deltaTime > 0)
        {
            speed = Mathf.Lerp(speed, (lastPosition - transform.position).magnitude / Time.deltaTime, Time.deltaTime);
        }

        // Below a tenth of MaxSpeed the velocity direction is unreliable, so the car's facing is
        // used instead.
        Vector3 speedVector = transform.forward;
        if (rigid.velocity.magnitude > carContrllr.MaxSpeed * 0.1f)
        {
            speedVector = rigid.velocity;
        }

        
        routePosAngle = Vector3.Angle(RoutePosTransform.forward, speedVector);

        progressPoint = circuit.GetRoutePoint(progressDistance);
        reverseProgressPoint = circuit.GetRoutePoint(reverseProgressDistance);
        Vector3 progressDelta = progressPoint.position - transform.position;
        Vector3 reverseProgressDelta = reverseProgressPoint.position - transform.position;

        // Kept to detect a step in which progress did not move.
        oldProgressDistance = progressDistance;
        nextProgresCheck = Vector3.Distance(transform.position, target.position);
        if (RaceDirection == RD.normalDirectioin)
        {
            // A large angle means a bend ahead or a car that is out of line with the route; it
            // drives the throttle and brake decision below.
            speedAngle = Vector3.Angle(speedVector, speedDetectTarget.forward);
            target.position = circuit.GetRoutePoint(progressDistance + targetDistanceOffset).position;
            target.rotation = Quaternion.LookRotation(circuit.GetRoutePoint(progressDistance + targetDistanceOffset).direction);
            // The target faces the travel direction, so its left axis shifts it to the driver's
            // left by routeOffset.
            target.position = target.position + target.TransformDirection(Vector3.left) * routeOffset;
            speedDetectTarget.position = circuit.GetRoutePoint(progressDistance + speedDetectDistanceOffset + targetDistanceOffset).position;
            // The bend point stays on the route centre line, not shifted by the lane offset.
            speedOffsetTarget.position = circuit.GetRoutePoint(progressDistance + turn).position;
            speedDetectTarget.rotation = Quaternion.LookRotation(circuit.GetRoutePoint(progressDistance + speedDetectDistanceOffset + targetDistanceOffset).direction);
            speedDetectTarget.position = speedDetectTarget.position + speedDetectTarget.TransformDirection(Vector3.left) * routeOffset;

            // Once the progress point falls behind the car, progress advances by half the gap;
            // repeated each step, it closes in on the car without overshooting.
            if (Vector3.Dot(progressDelta, progressPoint.direction) < 0)
            {
                progressDistance += progressDelta.magnitude * 0.5f;

                if (!crashReverseRouteMode)
                {
                    reverseProgressDistance = progressDistance - 2;
                }

                if (sendProgressData)
                {
                    ProgressData = progressDistance;
                }
            }
            // In route recovery the reverse point moves back as the car backs past it, dragging
            // progressDistance along 2 units ahead.
            if (Vector3.Dot(reverseProgressDelta, -reverseProgressPoint.direction) < 0 && (crashReverseRouteMode))
            {
                reverseProgressDistance -= reverseProgressDelta.magnitude * 0.5f;
                progressDistance = reverseProgressDistance + 2;

            }

            // routePosAngle above reads this pose from the previous step.
            RoutePosTransform.position = circuit.GetRoutePoint(progressDistance).position;
            RoutePosTransform.rotation = Quaternion.LookRotation(circuit.GetRoutePoint(progressDistance).direction);
        }

        if (RaceDirection == RD.reverseDirection)
        {
            speedAngle = Vector3.Angle(speedVector, speedDetectTarget.forward);
            target.position = circuit.GetRoutePoint(progressDistance - targetDistanceOffset).position;
            // The direction is negated so the target faces the way the car travels.
            target.rotation = Quaternion.LookRotation(-circuit.GetRoutePoint(progressDistance - targetDistanceOffset).direction);
            target.position = target.position + target.TransformDirection(Vector3.left) * routeOffset;
            speedDetectTarget.position = circuit.GetRoutePoint(progressDistance - speedDetectDistanceOffset - targetDistanceOffset).position;
            speedOffsetTarget.position = circuit.GetRoutePoint(progressDistance - turn).position;
            speedDetectTarget.rotation = Quaternion.LookRotation(-circuit.GetRoutePoint(progressDistance - speedDetectDistanceOffset - targetDistanceOffset).direction);
            speedDetectTarget.position = speedDetectTarget.position + speedDetectTarget.TransformDirection(Vector3.left) * routeOffset;

            // Mirrors the normal-direction tracking, with distances decreasing.
            if (Vector3.Dot(progressDelta, -progressPoint.direction) < 0)
            {
                progressDistance -= progressDelta.magnitude * 0.5f;

                if (!crashReverseRouteMode)
                {
                    reverseProgressDistance = progressDistance + 2;
                }

                if (sendProgressData)
                {
                    ProgressData = -progressDistance;
                }
            }

            if (Vector3.Dot(reverseProgressDelta, reverseProgressPoint.direction) < 0 && (crashReverseRouteMode))
            {
                reverseProgressDistance += reverseProgressDelta.magnitude * 0.5f;
                progressDistance = reverseProgressDistance - 2;

            }

            RoutePosTransform.position = circuit.GetRoutePoint(progressDistance).position;
            RoutePosTransform.rotation = Quaternion.LookRotation(-circuit.GetRoutePoint(progressDistance).direction);
        }
        // Flags a step where progress did not move; it stays true here once set.
        if (oldProgressDistance == progressDistance && !routeError)
        {
            routeError = true;
        }

        // Only the local x is kept and y and z are zeroed, leaving the car's sideways offset in
        // the parent's frame as CarRoadPos.
        RoutePosMasure.position = transform.position;
        RoutePosMasure.localPosition = new Vector3(RoutePosMasure.localPosition.x, 0,0);
        CarRoadPos = Mathf.Clamp(RoutePosMasure.localPosition.x, -targetRouteOffset, targetRouteOffset);

        lastPosition = transform.position;
        // Flattened to the car's height so slopes do not affect steering.
        Vector3 localTarget = transform.InverseTransformPoint(new Vector3(target.position.x, transform.position.y, target.position.z));
        float driftAngle = Mathf.Lerp(2, 3.5f, carContrllr.carSpeed / 110);
        // x over magnitude is the sine of the angle to the target, scaled by a gain from 2 to 3.5
        // as carSpeed nears 110. Example: a target 30° right at speed 55 gives 0.5 × 2.75 = 1.375.
        steer = (localTarget.x / localTarget.magnitude) * driftAngle;

        if (!playerControl)
        {
            if (!crashReverseMode)
            {
                crashReverseStarted = false;
            }

            // On entering this mode progress is pulled back 5 so the target lies behind the car;
            // the car then reverses with mirrored steering.
            if (crashReverseMode)
            {
                if (!crashReverseStarted)
                {
                    progressDistance = progressDistance - (RaceDirection == RD.normalDirectioin ? 5 : -5);
                    crashReverseStarted = true;
                }
                
                carContrllr.Move(-steer, 0, -1, 0);
            }

            if (carContrllr.carSpeed > minCarSpeed)
            {
                brake = 0;
                // Throttle falls as the angle grows: speedAngle 40 with speedFactor 1.5 gives (180
                // − 60) / 180 ≈ 0.67.
                gas = (180 - (speedAngle * speedFactor)) / 180;
                if (speedAngle > brakeAngle && carContrllr.carSpeed > minCarSpeed * 1.7f)
                {
                    brake = 1 - gas * 1.25f;
                    brake = Mathf.Clamp(brake, 0, 1);
                    gas = 0;
                }
                else
                {
                    brake = 0;
                }
            }
            else if(gas < 1)
            {
                // Adds a third per second, so throttle goes from zero to full in three seconds.
                gas = gas + Time.deltaTime / 3;
                brake = 0;
                }

            if (crashAlert)
            {
                gas = 0;
            }

            // Normal driving; brake is passed negated as the third Move argument.
            if (driveOn && !crashReverseMode && !crashReverseRouteMode && !holdMode)
                carContrllr.Move(steer, gas, -brake, 0);

            // Route recovery drives forward at a fixed half throttle with no brake.
            if (driveOn && crashReverseRouteMode && !crashReverseMode && !holdMode)
                carContrllr.Move(steer, 0.5f, 0, 0);

            // Zero steering and throttle with the last Move argument set to 1.
            if (holdMode)
                carContrllr.Move(0,0,0,1);
        }

        // Computes gas and brake the same way but calls no Move.
        if (playerControl)
        {
            if (carContrllr.carSpeed > minCarSpeed)
            {
                brake = 0;
                gas = (180 - (speedAngle * speedFactor)) / 180;
                if (speedAngle > brakeAngle && carContrllr.carSpeed > minCarSpeed * 1.7f)
                {
                    // Brake scales with how low gas fell: speedAngle 60 gives gas 0.5 and brake 1
                    // − 0.625 = 0.375 before gas is zeroed.
                    brake = 1 - gas*1.25f;
                    brake = Mathf.Clamp(brake, 0, 1);
                    if (speedAngle > brakeAngle)
                    {
                        gas = 0;
                    }
                }
                else
                {
                    brake = 0;
                }
            }
            else
            {
                if (gas < 1)
                {
                    gas = gas + Time.deltaTime / 3;
                }
                brake = 0;
            }

        }




    }
    /// <summary>
    /// Picks a random lane bias within the band for AI cars; player-controlled cars get zero.
    /// </summary>
    void RandomRoute()
    {

        if (playerControl)
        {
            randomRouteOffset = 0;
        }
        else
        {
            randomRouteOffset = Random.Range(-targetRouteOffset, targetRouteOffset);
        }
    }

    /// <summary>
    /// Draws colour-coded markers for the target, the progress points, the bend point and the
    /// lateral measure, only while playing, when the helpers have positions.
    /// </summary>
    private void OnDrawGizmos()
    {

        if (Application.isPlaying)
        {

            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, target.position);
            Gizmos.DrawWireSphere(circuit.GetRoutePosition(progressDistance), 1);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(circuit.GetRoutePosition(reverseProgressDistance), 1);
            Gizmos.DrawLine(target.position, target.position + target.forward);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(target.position, speedDetectTarget.position);
            if (RaceDirection == RD.normalDirectioin)
            {
                Gizmos.DrawWireSphere(circuit.GetRoutePosition(progressDistance + turn), 1);
            }
            else
            {
                Gizmos.DrawWireSphere(circuit.GetRoutePosition(progressDistance - turn), 1);
            }
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(RoutePosMasure.position, 0.5f);
            Gizmos.DrawLine(RoutePosMasure.position, RoutePosMasure.position + RoutePosMasure.forward *3);

        }
    }
}
