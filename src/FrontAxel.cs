/*
 * Each frame after Update, rotates both front axle transforms about local Z by the car's
 * steerAxelOut angle and rotates their paired rot transforms by the opposite angle.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class FrontAxel : MonoBehaviour
{
  [SerializeField] private Transform leftAxel;
  [SerializeField] private Transform leftRot;
  [SerializeField] private Transform rightAxel;
  [SerializeField] private Transform rightRot;

  [SerializeField] CarController myCarController;

  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void LateUpdate()
  {

    Vector3 myRot = new Vector3(0, 0, myCarController.steerAxelOut);

    leftAxel.localEulerAngles = myRot;
    leftRot.localEulerAngles = -myRot;

    rightAxel.localEulerAngles = myRot;
    rightRot.localEulerAngles = -myRot;
  }
}
