// Stand-in for the Unity engine: NavMeshAgent (no navigation mesh: it heads straight for its destination).
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		private const float StoppingDistance = 0.01f;
		private Vector3 destination;
		private bool hasDestination;

		public float speed { get; set; } = 3.5f;

		public Vector3 desiredVelocity
		{
			get
			{
				if (!hasDestination)
					return Vector3.zero;
				Vector3 toTarget = destination - transform.position;
				return toTarget.magnitude <= StoppingDistance ? Vector3.zero : toTarget.normalized * speed;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasDestination = true;
			return true;
		}
	}
}
