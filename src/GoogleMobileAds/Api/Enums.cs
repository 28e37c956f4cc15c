/*
 * Option sets for the ads and purchase interfaces: ad positions, native template, gender and
 * purchase outcomes.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center
	}

	public enum NativeAdType
	{
		CustomTemplate
	}

	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	public enum PurchaseResolutionType
	{
		Failure,
		Success,
		Cancelled,
		InvalidProduct
	}
}
