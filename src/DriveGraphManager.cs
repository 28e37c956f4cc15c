/*
 * Switches the on-screen driving graph between shown (mode 0) and hidden (mode 1), and saves the
 * mode in PlayerPrefs. Start applies the saved mode unchanged, and each later BaseMode call, such
 * as from a button, moves to the next mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriveGraphManager : MonoBehaviour
{

  [SerializeField] private Image baseImage;
  [SerializeField] private GameObject steerBase;
  [SerializeField] private GameObject gasBase;
  [SerializeField] private GameObject brakeBase;
 
  private int basemode;

  Color onColor;

  bool levelStarted;

  // Use this for initialization
  void Start()
  {
    onColor = baseImage.color;
    basemode = PlayerPrefs.GetInt("DraveGraphMode");
    BaseMode();
  }

  public void BaseMode()
  {

    // levelStarted is false only during the first call from Start, so the saved mode is applied as
    // it is rather than flipped.
    if (levelStarted)
    {
      basemode++;
      // The mode goes 0, 1, 0; a saved value outside 0–1 matches neither branch below.
      if (basemode > 1)
      {
        basemode = 0;
      }
      PlayerPrefs.SetInt("DraveGraphMode", basemode);
    }
    

    if (basemode == 0)
    {

      steerBase.SetActive(true);
      gasBase.SetActive(true);
      brakeBase.SetActive(true);

      baseImage.color = onColor;
    }
    if (basemode == 1)
    {
      steerBase.SetActive(false);
      gasBase.SetActive(false);
      brakeBase.SetActive(false);

      baseImage.color = Color.clear;
    }

    levelStarted = true;
  }

}
