/*
 * Drives a NavMeshAgent toward a target object and feeds a walk speed and a turn angle to an
 * Animator so the animation follows the agent's path. Start records the agent's configured speed
 * and zeroes it. Update then ramps the speed back up over one second of travel, steers toward the
 * target, and resets the ramp when the horizontal distance to the target is roughly zero.
 */
using UnityEngine;
using SRF;

[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
public class NavMeshLocomotion : MonoBehaviour
{
    public Animator animator { get; private set; }
    public UnityEngine.NavMeshAgent agent { get; private set; }

    public GameObject target;

    /// <summary>
    /// The agent's configured speed, captured in Start before the live speed is set to zero; the
    /// ramp in Update scales toward this value.
    /// </summary>
    private float agentDesiredSpeed;
    /// <summary>
    /// Seconds spent travelling since the last arrival; Mathf.Lerp clamps it to 1, so the ramp is
    /// complete after one second.
    /// </summary>
    private float speedupTime;

    // Use this for initialization
    void Start ()
    {
        agent = GetComponentInChildren<UnityEngine.NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        agentDesiredSpeed = agent.speed;
        agent.speed = 0;

        speedupTime = 0;
    }

    // Update is called once per frame
    void Update ()
    {
        if (target != null)
        {
            // Both positions are flattened onto the ground plane, so height differences such as
            // stairs don't count toward the distance.
            float distance = Vector3.Distance(Vector3.ProjectOnPlane(transform.position, Vector3.up), Vector3.ProjectOnPlane(target.transform.position, Vector3.up));

            // The speed parameter is capped at 1 and shrinks when closer than one unit, e.g.
            // speedupTime 0.5 and distance 0.4 give 0.5 × 0.4 = 0.2.
            float walkSpeed = Mathf.Lerp(0, Mathf.Clamp01(distance), speedupTime);
            // Example: with a configured speed of 3.5, half a second into the ramp the agent moves
            // at 1.75.
            agent.speed = Mathf.Lerp(0, agentDesiredSpeed, speedupTime);
            agent.SetDestination(target.transform.position);

            // normalize 
            Vector3 directionToTravel = agent.desiredVelocity;
            // Only vectors longer than 1 are normalised, so slower desired velocities keep their
            // smaller length.
            if (directionToTravel.magnitude > 1)
            {
                directionToTravel.Normalize();
            }
            // Converted to the character's local space, so z is forward and x is sideways.
            directionToTravel = transform.InverseTransformDirection(directionToTravel);
            directionToTravel = Vector3.ProjectOnPlane(directionToTravel, Vector3.up);

            // Signed heading in radians: 0 straight ahead and positive to the right, e.g. local
            // direction (1, 0, 0) gives π/2, with ±π directly behind.
            float turn = Mathf.Atan2(directionToTravel.x, directionToTravel.z);

            animator.SetFloat(AnimationConstants.Parameters.WalkSpeed, walkSpeed);
            animator.SetFloat(AnimationConstants.Parameters.WalkTurn, turn);

            // On arrival the speed and the ramp reset, so the next move starts again from
            // standing.
            if (distance.ApproxZero())
            {
                agent.speed = 0;
                speedupTime = 0;
            }
            else
            {
                speedupTime += 1 * Time.deltaTime;
            }
        }
    }
} 
