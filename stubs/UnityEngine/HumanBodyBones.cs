// Stand-in for the Unity engine: HumanBodyBones.
namespace UnityEngine
{
	public enum HumanBodyBones
	{
		Hips = 0,
		LeftFoot = 5,
		RightFoot = 6,
		Head = 10,
		LeftHand = 17,
		RightHand = 18
	}
}
