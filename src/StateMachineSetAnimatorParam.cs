using UnityEngine;
using SRF;

/// <summary>
/// <c>StateMachineBehaviour</c> for modifying animator parameters based on state
/// </summary>
public class StateMachineSetAnimatorParam : StateMachineBehaviour {

	public enum ParameterType
	{
		Integer,
		Float,
		Trigger
	}

	[Range(0, 1)]
	public float time;
	public string ParamName;
	public string ParamValue;
	public ParameterType ParamType;

	// Called on the first frame of the state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Update it to it's final value
		if (time.ApproxZero()){
			SetParamValue(animator);
		}
	}

	// Called on every Update() while the current state is active.
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		float animParam = animator.GetFloat(ParamName);
		// Only the fraction of a looping state counts, so the threshold is checked again on each
		// loop.
		float animTime = (stateInfo.normalizedTime % 1.0f);

		// Disallow duplciate triggers
		float value;
		if (!(float.TryParse(ParamValue, out value) && animParam.Equals(value)) && animTime >= time){
			SetParamValue(animator);
		}
	}

	// Called when exiting a state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Ensure the parameter is reset if the total animation length was less than 1
		if (time.Approx(1f)) {
			SetParamValue(animator);
		}
	}

	/// <summary>
	/// Actually set the parameter value here
	/// </summary>
	private void SetParamValue(Animator animator)
	{
		switch (ParamType) {
			case ParameterType.Integer:
				// ParamValue must parse as an integer or float for these types, otherwise Parse
				// throws.
				animator.SetInteger (ParamName, int.Parse(ParamValue));
				break;
			case ParameterType.Float:
				animator.SetFloat (ParamName, float.Parse(ParamValue));
				break;
			case ParameterType.Trigger:
				animator.SetTrigger (ParamName);
				break;
		}
	}
}
