// Stand-in for the Unity engine: Collider and BoxCollider (what the pointer lands on; no physics).
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool colliderEnabled = true;

		public bool enabled
		{
			get { return colliderEnabled; }
			set { colliderEnabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
	}
}
