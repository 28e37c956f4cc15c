/*
 * Describes a purchase the game handles itself, whose outcome is reported back through a
 * PurchaseResolutionType value.
 */
namespace GoogleMobileAds.Api
{

	// Represents information about a user's custom in-app
	// purchase details.
	public interface ICustomInAppPurchase
	{
		// The SKU for this in-app purchase.
		string ProductId {
			get;
		}

		// Record the resolution of this purchase.
		void RecordResolution(PurchaseResolutionType resolution);
	}
}
