/*
 * Tags a scene object with the kind of interaction it offers.
 */
using UnityEngine;
public class InteractiveObject : MonoBehaviour {

    public InteractiveType Type;
    
    public enum InteractiveType {
        LIGHTS,
        MIRROR,
        GIFT,
        BED,
        CLOCK
    }
}
