/*
 * Base component for activity props: it holds the prop's data model and a destroy delay, and logs
 * its lifecycle through virtual Awake, OnDestroy, Run and Stop that subclasses override.
 */
using UnityEngine;

/// <summary>
/// Base of the activity props.
/// </summary>
public class ActivityProp : MonoBehaviour {

	public	PropDataModel	DataModel;
	public	float			destroyDelay = 0.0f;

	public	virtual void Awake() {
		Utils.DebugLog.Info("[ActivityProp] {0} created", name);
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
