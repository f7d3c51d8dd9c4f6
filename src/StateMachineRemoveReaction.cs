using UnityEngine;

/// <summary>
/// State machine behavior that calls <see cref="Player.StopCurrentReaction"/> on enter or on exit, depending on the mode. 
/// </summary>
public class StateMachineRemoveReaction : StateMachineBehaviour {

	public enum ActivityMode
	{
		Start,
		End
	}

	public ActivityMode mode;

	// Called on the first frame of the state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Weight is read from the player's animator, not the animator passed in, using this
		// state's layer index.
		float currentWeight = MonoBehaviourSingleton<Player>.Instance.animator.GetLayerWeight(layerIndex);

		// A layer weight above zero is taken as a reaction still running; with zero weight there
		// is nothing to stop.
		if (mode == ActivityMode.Start && currentWeight > 0f)
		{
			// revoke current reaction and remove the layer weight
            MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
		}
	}

	// Called when exiting a state
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
		float currentWeight = MonoBehaviourSingleton<Player>.Instance.animator.GetLayerWeight(layerIndex);

		if (mode == ActivityMode.End && currentWeight > 0f) 
		{
			// revoke current reaction and remove the layer weight
			MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
		}
	}
}
