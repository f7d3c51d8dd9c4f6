/*
 * Scene holder for sleep-activity references, reached through the static Instance: player
 * positions, light objects, mirror assets and a reflection probe.
 */
using BeldaVel;
using UnityEngine;
using Utils;

public class SleepActivityPropManager : MonoBehaviour {
    public static SleepActivityPropManager Instance;
    public Transform FinalPlayerPosition;
    public Transform InitialPlayerPosition;
    public GameObject LightsOn;
    public GameObject LightsOff;

    public Transform MirrorPlayerPosition;
    public GameObject MirrorAssetsFake;

    public ReflectionProbe ReflectionProbe;
	
	void Awake () {
        // The first instance to wake keeps Instance, and later instances leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
	}
}
