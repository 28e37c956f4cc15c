/*
 * Keeps steering sensitivity and brake power in step between two UI sliders, PlayerPrefs and a
 * JoystickInputManager. Awake hooks the slider events, Start loads the saved values into the
 * sliders, and every change saves both values and forwards them.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriveAdjustManager : MonoBehaviour
{
  [SerializeField] private Slider steeringSensSlider = null;
  [SerializeField] private Slider brakePowerSlider = null;

  [SerializeField] private float steeringSens;
  [SerializeField] private float brakePower;

  [SerializeField] private JoystickInputManager JIM;

  private void Awake()
  {
    steeringSensSlider.onValueChanged.AddListener(delegate { SteeringSens(); });
    brakePowerSlider.onValueChanged.AddListener(delegate { BrakePower(); });
  }

  // Use this for initialization
  void Start()
  {
    // PlayerPrefs.GetFloat returns 0 for a key that has never been saved, so a first run starts
    // both sliders at 0 or at their minimum.
    steeringSens = PlayerPrefs.GetFloat("SteeringSens");
    steeringSensSlider.value = steeringSens;

    brakePower = PlayerPrefs.GetFloat("BrakePower");
    brakePowerSlider.value = brakePower;

    // These are called directly because assigning a slider the value it already holds raises no
    // onValueChanged event.
    SteeringSens();
    BrakePower();

    OutData();
  }

  public void SteeringSens()
  {
    steeringSens = steeringSensSlider.value;
    PlayerPrefs.SetFloat("SteeringSens", steeringSens);
    OutData();
  }

  public void BrakePower()
  {
    brakePower = brakePowerSlider.value;
    PlayerPrefs.SetFloat("BrakePower", brakePower);
    OutData();
  }

  private void OutData()
  {
    if (JIM != null)
    {
      JIM.DriveAdjustData(steeringSens,brakePower);
    }
  }


}
