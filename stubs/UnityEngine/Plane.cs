// Stand-in for the Unity engine: Plane.
namespace UnityEngine
{
	public struct Plane
	{
		/// <summary>
		/// Unlike Unity's Plane, normal and distance are not exposed.
		/// </summary>
		private readonly Vector3 normal;
		private readonly float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public bool GetSide(Vector3 point)
		{
			return Vector3.Dot(normal, point) + distance > 0f;
		}
	}
}
