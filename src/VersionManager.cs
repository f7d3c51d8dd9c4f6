/// <summary>
/// The Versions title data. A build may be played only while its own bundle version is listed
/// there as current.
/// </summary>
public class VersionManager : DataManagerSingleton<VersionManager, VersionDataModel>
{
	public bool IsCurrent
	{
		get
		{
			VersionDataModel data = GetData(CurrentBundleVersion.version);
			return data != null && data.IsCurrent;
		}
	}

	public VersionDataModel GetData(string version)
	{
		return itemList.Find(v => v.Version == version);
	}
}
