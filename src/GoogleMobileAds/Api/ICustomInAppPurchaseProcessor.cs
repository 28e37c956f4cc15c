namespace GoogleMobileAds.Api
{

	// A processor that handles custom in-app purchases.
	public interface ICustomInAppPurchaseProcessor
	{
		// Process an in-app purchase.
		void ProcessInAppPurchase(ICustomInAppPurchase purchase);
  }
}
