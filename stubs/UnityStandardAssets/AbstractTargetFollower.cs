// Stand-in for the Unity Standard Assets base class of camera rigs that follow a target; empty.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public abstract class AbstractTargetFollower : MonoBehaviour { }
}
