using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the main camera: follows the player's camera target with the settings on top of its stack.
/// The default settings are pushed first at start-up and stay at the bottom; an activity pushes its
/// own settings and pops them when it ends. Settings values, by name: Distance and Height (metres
/// behind and above the target), LookAtHeight (the height above the target it looks at) and
/// Damping (share of the way covered per second).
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
		float distance = current.GetProperty<float>(6f, "Distance");
		float height = current.GetProperty<float>(2f, "Height");
		float pitch = Mathf.Atan2(height - current.GetProperty<float>(1f, "LookAtHeight"), distance) * Mathf.Rad2Deg;
		float step = Mathf.Clamp01(current.GetProperty<float>(3f, "Damping") * Time.deltaTime);

		transform.position = Vector3.Lerp(transform.position, Player.Instance.cameraTransform.position + new Vector3(0f, height, -distance), step);
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(pitch, 0f, 0f), step);
	}
}
