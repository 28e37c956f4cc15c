/*
 * Counts the frames in each second of unscaled time and shows the count on this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsData : MonoBehaviour
{
  int frameData;
  float timer;

  void Start()
  {

  }

  void Update()
  {
    frameData++;

    // Unscaled time keeps the counter running even when timeScale is 0.
    timer += Time.unscaledDeltaTime;
    if (timer >= 1f)
    {
      GetComponent<Text>().text = frameData.ToString() + " fps ";
      timer = 0;
      frameData = 0;
    }
  }

}
