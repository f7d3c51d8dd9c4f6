using System.Reflection;
using UnityEngine;

public class StateMachineManageProp : StateMachineBehaviour {

	public enum ActivityMode
	{
		Start,
		End
	}

	public ActivityMode mode;

	[Range(0, 1)]
	public float time;

	// true is the setup was performed
	private bool ready;

	// the name of the prefab asset to load based on the current activity
	private string propName = string.Empty;

	// used to asynchronously load the required prefab
	private ResourceRequest loadRequest;

	// Called on the first frame of the state
	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Fetch the name of the prefab to load for the current activity
		Reset ();
		// Only Start mode loads a prop, and a request that is still set is reused, so re-entering
		// the state for the same activity does not load the prefab again.
		if (mode == ActivityMode.Start && loadRequest == null)
		{
			Utils.DebugLog.Info("[StateMachineManageProp] loading prop {0}", propName);
			loadRequest = Resources.LoadAsync<GameObject>(propName);
		}
	}

	// Called on every Update() while the current state is active.
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Runs once per entry: ready stays true until the next OnStateEnter calls Reset, and
		// nothing happens before the state reaches the normalized time set in the inspector.
		if (!ready && stateInfo.normalizedTime >= time)
		{
			if (mode == ActivityMode.Start)
			{
				// Keeps polling each frame until the async load completes and a game state exists
				// to receive the prop.
				if (loadRequest.isDone && MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState != null)
				{
						
					var prefab = loadRequest.asset as GameObject;
					if (prefab == null) 
					{
						string message = string.Format("[StateMachineManageProp] prefab {0} was not loaded",propName);
						Utils.DebugLog.Error (message);
						ready = true;
						return;
					}

					GameObject goInstance = Instantiate(prefab);
					var prop = goInstance.GetComponent<ActivityProp>();
					var gameStateType = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState.GetType();
						
					// SetProp is looked up by name on the runtime type; a game state without a
					// public SetProp gets no prop, and the instance is created once all the same.
					var method = gameStateType.GetMethod("SetProp");
					if(method != null)
					{
						method.Invoke(MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState, new object[] {prop});
					}
					ready = true;
					Utils.DebugLog.Info("[AnimationManageActivity] Created {0}", goInstance.name);
				}
			}
			else if (mode == ActivityMode.End)
			{
				// Try to find the gameobject
				var go = GameObject.FindGameObjectWithTag("ActivityProp");
				// With no tagged prop in the scene there is nothing to remove, so the step counts
				// as done.
				if (go == null)
				{
					ready = true;
					return;
				}

				var prop = go.GetComponentInChildren<ActivityProp>();

				if (prop != null)
				{
				}

				Utils.DebugLog.Info("[AnimationManageActivity] Destroying {0}", go.name);
				Destroy(go);
				ready = true;
			}
		}
	}

	// Called when exiting a state
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Clearing the current activity happens on exit, after the prop was destroyed during the
		// update.
		if (mode == ActivityMode.End)
		{
			// we did it, stop the current activity
			MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity = null;
		}
	}

	// Update the information about the activity and unload the old prefab if the activity has changed
	private void Reset()
	{
		//The current activity that the player is doing
		ActivityDataModel currentActivity = MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity;
		if (currentActivity != null)
		{
			// The prop name depends on the activity level, so the same activity can need a
			// different prefab after a level change.
			uint level = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(currentActivity.ItemId);
			var loadName = currentActivity.GetPropName(level);
			if (!string.IsNullOrEmpty(propName))
			{
				// Compare the old name with the current name
				if (loadName != propName) 
				{
					Utils.DebugLog.Info("[AnimationManageActivity] Unloading Prop asset {0}", propName);
					// Dropping the request forces OnStateEnter to start a fresh load under the new
					// name.
					Resources.UnloadUnusedAssets();
					// force reload as the name has changed
					loadRequest = null;
				}
			}
			propName = loadName;
		}
		// Reset runs on every entry, so the per-entry work in OnStateUpdate is armed again even
		// when the activity has not changed.
		ready = false;
	}

	// Try to convert an object into a different reated type
	public T Convert<T>(object input)
	{
		// ChangeType only handles IConvertible values and throws when no conversion exists.
		return (T)System.Convert.ChangeType(input, typeof(T));
	}
}
