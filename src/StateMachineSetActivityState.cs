using System.Reflection;
using UnityEngine;

public class StateMachineSetActivityState : StateMachineBehaviour {

	public enum ActivityMode
	{
		Start,
		End
	}

	public ActivityMode Mode;
	public GameStateActivity<ActivityProp>.State ActivityState;

	// Called on the first frame of the state
	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Update it to it's final value
		if (Mode == ActivityMode.Start) 
		{
			// Throws if no current game state is set.
			var gameStateType = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState.GetType();

			// Check for the parent game state being ActivityState<T> instead of inheriting from the base class GameStateActivity<T> 
			if (gameStateType.BaseType.ToString().StartsWith("GameStateActivity"))
			{
				// The method is found by name through reflection, so any state type with a public
				// SetState taking this enum will accept it.
				var method = gameStateType.GetMethod("SetState");
				if(method != null)
				{
					method.Invoke(MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState, new object[] {ActivityState});
				}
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
			// Same lookup as on enter, applied when leaving an End-mode state.
			var gameStateType = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState.GetType();

			// Check for the parent game state being ActivityState<T> instead of inheriting from the base class GameStateActivity<T> 
			if (gameStateType.BaseType.ToString().StartsWith("GameStateActivity"))
			{
				var method = gameStateType.GetMethod("SetState");
				if(method != null)
				{
					method.Invoke(MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState, new object[] {ActivityState});
				}
			}
		}
	}

} // end of cls
