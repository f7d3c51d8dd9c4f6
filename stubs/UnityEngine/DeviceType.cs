// Stand-in for the Unity engine: DeviceType.
namespace UnityEngine
{
	public enum DeviceType
	{
		Desktop = 3
	}
}
