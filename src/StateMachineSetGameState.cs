using UnityEngine;


public class StateMachineSetGameState : StateMachineBehaviour
{

	public enum ActivityMode
	{
		Start,
		End
	}

	public ActivityMode Mode;

	public string GameStateName;

	// Called on the first frame of the state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Update it to it's final value
		if (Mode == ActivityMode.Start)
		{
			// Game states only switch when the current one is an activity state.
			var gameState = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateActivity<ActivityProp>;
			if (gameState != null)
			{
				// GameStateName must be a type name Type.GetType can resolve; otherwise gameStateType
				// is null and CreateInstance throws.
				var gameStateType = System.Type.GetType(GameStateName);
				// A type that is not a GameState gives a null instance to ChangeGameState.
				var instance = System.Activator.CreateInstance(gameStateType) as GameStateManager.GameState;
				MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(instance);
			}
		}
	}

	// Called on every Update() while the current state is active.
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	// Called when exiting a state
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// need to revert back to previous animation state
		if (Mode == ActivityMode.End)
		{
			var gameState = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateActivity<ActivityProp>;
			if (gameState != null)
			{
				var gameStateType = System.Type.GetType(GameStateName);
				var instance = System.Activator.CreateInstance(gameStateType) as GameStateManager.GameState;
				MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(instance);
			}
		}
	}

} // end of cls
