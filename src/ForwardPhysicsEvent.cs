using UnityEngine;

/// <summary>
/// Sits on a collider inside a prop (the jump rope) and passes its trigger callbacks on to Target,
/// which the prop sets to itself.
/// </summary>
public class ForwardPhysicsEvent : MonoBehaviour
{
	public GameObject Target;

	public void OnTriggerEnter(Collider collider)
	{
		if (Target != null)
		{
			Target.SendMessage("OnTriggerEnter", collider);
		}
	}

	public void OnTriggerExit(Collider collider)
	{
		if (Target != null)
		{
			Target.SendMessage("OnTriggerExit", collider);
		}
	}
}
