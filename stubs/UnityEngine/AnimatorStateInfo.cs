// Stand-in for the Unity engine: AnimatorStateInfo (the state a layer of an Animator is in).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string layerName;
		readonly string stateName;
		readonly string stateTag;

		internal AnimatorStateInfo(string layerName, string stateName, string stateTag, float normalizedTime)
		{
			this.layerName = layerName;
			this.stateName = stateName;
			this.stateTag = stateTag;
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; }

		public bool IsName(string name) => stateName != null && (name == stateName || name == layerName + "." + stateName);

		public bool IsTag(string tag) => stateTag != null && tag == stateTag;
	}
}
