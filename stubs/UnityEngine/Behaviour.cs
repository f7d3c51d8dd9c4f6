// Stand-in for the Unity engine: Behaviour (the enabled flag).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (!IsNull(owner))
					World.Apply(this);
			}
		}
	}
}
