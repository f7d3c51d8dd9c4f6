/// <summary>
/// One entry of title data "Versions": a bundle version, whether it may still be played, and the
/// cloud-script revision and catalog version it uses.
/// </summary>
public class VersionDataModel : BaseDataModel
{
	public string Version
	{
		get { return GetProperty(string.Empty); }
	}

	public bool IsCurrent
	{
		get { return GetProperty(false); }
	}

	public int CloudScript
	{
		get { return GetProperty<int>(0); }
	}

	public string Catalog
	{
		get { return GetProperty(string.Empty); }
	}
}
