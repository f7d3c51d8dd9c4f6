using UnityEngine;

/// <summary>
/// Base of the activity props. Tagged ActivityProp so the states can find the prop in the scene.
/// </summary>
public class ActivityProp : MonoBehaviour {

	public	PropDataModel	DataModel;
	public	float			destroyDelay = 0.0f;

	public	virtual void Awake() {
		gameObject.tag = "ActivityProp";
	}

	public	virtual void OnDestroy() {
		Utils.DebugLog.Info("[ActivityProp] {0} destroyed", name);
	}

	public	virtual void Run() {
		Utils.DebugLog.Info("[ActivityProp] {0} running", name);
	}

	public	virtual void Stop() {
		Utils.DebugLog.Info("[ActivityProp] {0} stopped", name);
	}
}
