// Stand-in for the Unity Standard Assets cross-platform input namespace, so the scripts' using compiles.
namespace UnityStandardAssets.CrossPlatformInput
{
	internal static class CrossPlatformInputStandIn { }
}
