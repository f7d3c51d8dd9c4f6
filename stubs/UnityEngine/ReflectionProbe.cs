// Stand-in for the Unity engine: ReflectionProbe (nothing is rendered; each request gets its own id).
namespace UnityEngine
{
	public class ReflectionProbe : Behaviour
	{
		private static int lastRenderId;

		public int RenderProbe()
		{
			return ++lastRenderId;
		}
	}
}
