/*
 * Exposes one Name value, read and written through the base model's property store.
 */
using PlayFab.Json;

public class SettingsGlobalsDataModel : BaseDataModel
{
    public string Name
    {
        get
        {
            return GetProperty<string>("Name");
        }
        set
        {
            SetProperty<string>(value, "Name");
        }
    }
}
