using System;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Sits beside an Animator: its animation events call OnAnimationEvent with the event's name,
	/// which is handed to every subscriber together with this object.
	/// </summary>
	public class AnimationEventDispatcher : MonoBehaviour
	{
		public event Action<GameObject, string> AnimationEvent;

		public void OnAnimationEvent(string eventName)
		{
			if (AnimationEvent != null)
			{
				AnimationEvent(gameObject, eventName);
			}
		}
	}
}
