using UnityEngine;

/// <summary>
/// Switches the room's baked lighting between its lit and its dark version by giving the room's
/// renderers the matching material.
/// </summary>
public class LightMapSwitcher : MonoBehaviour
{
	public Renderer[] Renderers;
	public Material LightsOnMaterial;
	public Material LightsOffMaterial;

	public void SetLight(bool lightsOn)
	{
		foreach (Renderer roomRenderer in Renderers)
		{
			roomRenderer.sharedMaterial = lightsOn ? LightsOnMaterial : LightsOffMaterial;
		}
		Utils.DebugLog.Info("[LightMapSwitcher] Lights {0}", lightsOn ? "on" : "off");
	}
}
