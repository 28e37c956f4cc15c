/*
 * Waits three seconds, then loads scene index 1 in the background. The loading bar fills as the
 * scene loads, and the scene is activated half a second after loading is complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameIntroManager : MonoBehaviour
{
  [SerializeField] private Image loadingBar = null;

  void Start()
  {
    Invoke("StartGame", 3f);
  }

  void StartGame()
  {
    loadingBar.fillAmount = (.1f);

    StartCoroutine(LoadALevel());
  }

  IEnumerator LoadALevel()
  {
    yield return null;

    AsyncOperation ao = Application.LoadLevelAsync(1);
    ao.allowSceneActivation = false;

    while (!ao.isDone)
    {
      // With activation held back, progress stops at 0.9, so dividing by 0.9 gives a 0–1 value.
      // The extra 0.1 means the bar starts at 0.1 and is full once progress reaches 0.81.
      float progress = Mathf.Clamp01(ao.progress / 0.9f);
      loadingBar.fillAmount = progress + (.1f);

      // Activation is allowed only after the wait. Until then isDone stays false and the loop
      // keeps running.
      if (ao.progress >= 0.9f)
      {
        yield return new WaitForSeconds(0.5f);
        ao.allowSceneActivation = true;

      }
      yield return null;
    }
  }

}
