/*
 * Relays an animation event's name to Target through SendMessage.
 */
using UnityEngine;

public class AnimationEventForwarder : MonoBehaviour {
    public GameObject Target;
	
    public void AnimationEvent(string eventName) {
        Target.SendMessage(eventName);
    }
}
