// Stand-in for the Unity engine: Physics, Ray, RaycastHit (no simulation: a ray hits the collider the pointer is on).
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			Collider c = Input.pointerCollider;
			if (c != null && c.enabled && c.gameObject.Live)
			{
				hitInfo = new RaycastHit(c, c.transform.position);
				return true;
			}
			hitInfo = default;
			return false;
		}
	}

	public struct Ray
	{
	}

	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point)
		{
			this.collider = collider;
			this.point = point;
		}

		public Collider collider { get; }
		public Vector3 point { get; }
	}
}
