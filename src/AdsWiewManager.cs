/*
 * Sits on the object named "AdsManager" and survives scene loads. It shows and hides the banner ad,
 * keeping bannerIsShowing in step, and shows an interstitial ad when asked.
 */
using UnityEngine;
using StartApp;

public class AdsWiewManager : MonoBehaviour
{
	[HideInInspector]
	public bool bannerIsShowing;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void WiewBannerAds()
	{
		StartAppWrapper.addBanner();
		bannerIsShowing = true;
	}

	public void HideBannerAds()
	{
		StartAppWrapper.removeBanner();
		bannerIsShowing = false;
	}

	public void WiewAdd()
	{
		StartAppWrapper.showAd();
		// The next interstitial is loaded straight away so it is ready when asked for.
		StartAppWrapper.loadAd();
	}
}
