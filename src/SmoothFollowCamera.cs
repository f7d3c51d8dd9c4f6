using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the main camera: follows the player's camera target with the settings on top of its stack.
/// The default settings are pushed first at start-up and stay at the bottom; an activity pushes its
/// own settings and pops them when it ends. Settings values, by name: Height, Distance and
/// SideOffset (metres from the target), Angle (pitch in degrees) and Damping (share of the way
/// covered per second).
/// </summary>
public class SmoothFollowCamera : MonoBehaviour
{
	private readonly List<CameraSettingsDataModel> settings = new List<CameraSettingsDataModel>();

	public void PushSettings(CameraSettingsDataModel cameraSettings)
	{
		settings.Add(cameraSettings);
	}

	public void PopSettings()
	{
		if (settings.Count > 1)
		{
			settings.RemoveAt(settings.Count - 1);
		}
	}

	public void LateUpdate()
	{
		if (settings.Count == 0 || Player.Instance == null)
		{
			return;
		}

		CameraSettingsDataModel current = settings[settings.Count - 1];
		Vector3 offset = new Vector3(current.GetProperty<float>(0f, "SideOffset"), current.GetProperty<float>(1.5f, "Height"), -current.GetProperty<float>(5f, "Distance"));
		float step = Mathf.Clamp01(current.GetProperty<float>(4f, "Damping") * Time.deltaTime);

		transform.position = Vector3.Lerp(transform.position, Player.Instance.cameraTransform.position + offset, step);
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(current.GetProperty<float>(10f, "Angle"), 0f, 0f), step);
	}
}
