// Stand-in for the StartApp ad SDK's wrapper: it shows no ad, it only prints what it would show.
namespace StartApp
{
	public static class StartAppWrapper
	{
		public static void loadAd()
		{
			System.Console.WriteLine("[ads] load interstitial");
		}

		public static void showSplash()
		{
			System.Console.WriteLine("[ads] show splash");
		}

		public static void addBanner()
		{
			System.Console.WriteLine("[ads] show banner");
		}

		public static void removeBanner()
		{
			System.Console.WriteLine("[ads] hide banner");
		}

		public static void showAd()
		{
			System.Console.WriteLine("[ads] show interstitial");
		}

		/// <summary>
		/// Returns false: there is never an exit ad to show, so the caller handles Back itself.
		/// </summary>
		public static bool onBackPressed(string gameObjectName)
		{
			System.Console.WriteLine("[ads] back pressed on " + gameObjectName + ", no exit ad");
			return false;
		}
	}
}
