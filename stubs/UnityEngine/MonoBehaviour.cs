// Stand-in for the Unity engine: MonoBehaviour (coroutines; the life cycle is run by the world).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return World.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = World.FindMethod(GetType(), methodName, value, true);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			Coroutine co = StartCoroutine((IEnumerator)m.Invoke(this, args));
			if (co != null)
				co.methodName = methodName;
			return co;
		}

		// Stops the coroutines of this behaviour started by that method name.
		public void StopCoroutine(string methodName)
		{
			World.StopCoroutines(this, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine is not null)
				routine.done = true;
		}
	}
}
