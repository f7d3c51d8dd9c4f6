/// <summary>
/// The bundle version of this build; it must be listed as current in the Versions title data.
/// </summary>
public static class CurrentBundleVersion
{
	public const string version = "1.0.0";
}
