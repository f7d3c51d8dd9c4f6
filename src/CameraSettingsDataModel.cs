using PlayFab.Json;

/// <summary>
/// A camera set-up (title data "DefaultCameraSettings", or an activity's "CameraSettings"); the
/// camera reads its values by name.
/// </summary>
public class CameraSettingsDataModel : BaseDataModel
{
	public CameraSettingsDataModel(string data)
		: base(data)
	{
	}

	public CameraSettingsDataModel(JsonObject data)
		: base(data)
	{
	}
}
