using UnityEngine;

//------------------------------------------------------------------------------
public class SocialManager : MonoBehaviourSingleton<SocialManager>, ManagerInterface {

    private ISocialPlatform socialPlatform;

    //------------------------------------------------------------------------------
    public SocialManager() {
    }

    //------------------------------------------------------------------------------
    public void Awake() {
        GameEngine.Instance.AddManager(this);
    }

    //------------------------------------------------------------------------------
    public void Update() {
        if (socialPlatform != null)
            socialPlatform.Update();
    }
    //------------------------------------------------------------------------------
    public bool Ready() {
        return true;
    }
    //------------------------------------------------------------------------------
    public void Initialize() {
#if UNITY_ANDROID
        socialPlatform = new AndroidPlatform();
#endif

        if (socialPlatform != null) {
            socialPlatform.Initialize();
        }

    }
    //------------------------------------------------------------------------------
    public void PostInitialize() {
    }
    //------------------------------------------------------------------------------
    public void ReportAchievementProgress(string id, float progress = 100.0f) {
        if (socialPlatform != null)
            socialPlatform.ReportAchievementProgress(id, progress);
    }
    //------------------------------------------------------------------------------
    public void ReportLeaderboardProgress(string id, long score) {
        if (socialPlatform != null)
            socialPlatform.ReportLeaderboardProgress(id, score);
    }
}
//------------------------------------------------------------------------------
