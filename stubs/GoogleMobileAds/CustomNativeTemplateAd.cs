// Stand-in for the Google Mobile Ads SDK's native template ad type; it holds nothing.
namespace GoogleMobileAds.Api
{
	public class CustomNativeTemplateAd { }
}
