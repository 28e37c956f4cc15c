/*
 * Declares what a game supplies for default in-app purchases: a check on whether a product code is
 * valid, a handler for completed purchases that receives a result object, and an optional Android
 * key.
 */
namespace GoogleMobileAds.Api
{
	// A processor that handles default in-app purchases.
	public interface IDefaultInAppPurchaseProcessor
	{
		// Process a successful purchase. Callback that is invoked
		// when the client application informs the Google Mobile Ads SDK
		// that a default in-app purchase was completed.
		void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

		// Determine if a purchase is valid.
		//
		// Return true to indicate that a default purchase is valid,
		// and should be completed.
		bool IsValidPurchase(string sku);

		// Android in-app purchase public key, if one is required.
		string AndroidPublicKey {
			get;
		}
	}

}
