/*
 * Keeps a list of named settings records, loaded through the data-singleton base, and registers
 * itself with the game engine as a manager whose readiness depends on that data arriving. Engine
 * code can poll Ready until SetData has run. Each getter searches the base's itemList by Name,
 * either for a caller-given name or for a fixed record name.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

//------------------------------------------------------------------------------
public class SettingsGlobalsManager : DataManagerSingleton<SettingsGlobalsManager, SettingsGlobalsDataModel>, ManagerInterface {

    /// <summary>
    /// Stays false until SetData runs. Initialize and PostInitialize are empty, so this flag is the
    /// only sign of readiness.
    /// </summary>
    private bool ready = false;
    //------------------------------------------------------------------------------
    public SettingsGlobalsManager() {
    }
    //------------------------------------------------------------------------------
    public override void Awake() {
        GameEngine.Instance.AddManager(this);
        base.Awake();
    }

    //------------------------------------------------------------------------------
    public override void SetData(string data) {
        base.SetData(data);
        // Set only after base.SetData returns, so Ready never reports true before the base has
        // taken the data.
        ready = true;
    }

    //------------------------------------------------------------------------------
    public void Initialize() {
    }
    //------------------------------------------------------------------------------
    public void PostInitialize() {
    }
    //------------------------------------------------------------------------------
    public bool Ready() {
        return ready;
    }
    //------------------------------------------------------------------------------
    public SettingsGlobalsDataModel GetSettings(string name) {
        return itemList.Find(e => e.Name == name);
    }

    //------------------------------------------------------------------------------
    public SettingsGlobalsDataModel GetCPLByName(string name) {
        // Performs the same Name lookup as GetSettings.
        return itemList.Find(e => e.Name == name);
    }

    //------------------------------------------------------------------------------
    public SettingsGlobalsDataModel GetSecondsForNextGift() {
        return itemList.Find(e => e.Name == "SecondsNextFreeGift");
    }

    //------------------------------------------------------------------------------
    public SettingsGlobalsDataModel GetHealthDataDailyLimits() {
        return itemList.Find(e => e.Name == "HealthDataDailyLimits");
    }

    //------------------------------------------------------------------------------
    public SettingsGlobalsDataModel GetGameSettings() {
        return itemList.Find(e => e.Name == "GameSettings");
    }
    //------------------------------------------------------------------------------
    public bool IsCostFixed() {
        // Returns false in every case.
        return false;
    }
}
//------------------------------------------------------------------------------
