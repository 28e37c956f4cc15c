/*
 * Raises the SplashAd PlayerPrefs counter until it reaches 2, and calls StartAppWrapper.showSplash
 * once, on the first OnGUI call.
 */
using UnityEngine;
using StartApp;

public class StartAppSplashAdsWiewer : MonoBehaviour
{
	private int splashOpen;
	private bool splashWiewed;
	void Awake () {
		splashOpen = PlayerPrefs.GetInt ("SplashAd");
		if(splashOpen < 2)
		{
			splashOpen += 1;
			PlayerPrefs.SetInt("SplashAd",splashOpen);
		}
	}
	void OnGUI() {
		if (splashWiewed == false) {
						StartAppWrapper.showSplash ();	
						splashWiewed = true;
				}
	}

}
