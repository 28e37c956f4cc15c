/*
 * Carries the product code of a completed default purchase and lets the receiver finish it.
 */
namespace GoogleMobileAds.Api
{

	// Contains details about a default in-app purchase.
	public interface IInAppPurchaseResult
	{
		// The productId or SKU for this purchase.
		string ProductId {
			get;
		}

		// Finish the purchase.
		void FinishPurchase();
	}
}
