// Stand-in for the StartApp ad SDK's wrapper: it shows no ad, it only prints what it would show.
namespace StartApp
{
	public static class StartAppWrapper
	{
		public static void loadAd()
		{
			UnityEngine.Debug.Log("[ads] load interstitial");
		}

		public static void showSplash()
		{
			UnityEngine.Debug.Log("[ads] show splash");
		}

		public static void addBanner()
		{
			UnityEngine.Debug.Log("[ads] show banner");
		}

		public static void removeBanner()
		{
			UnityEngine.Debug.Log("[ads] hide banner");
		}

		public static void showAd()
		{
			UnityEngine.Debug.Log("[ads] show interstitial");
		}

		/// <summary>
		/// Returns false: there is never an exit ad to show, so the caller handles Back itself.
		/// </summary>
		public static bool onBackPressed(string gameObjectName)
		{
			UnityEngine.Debug.Log("[ads] back pressed on " + gameObjectName + ", no exit ad");
			return false;
		}
	}
}
