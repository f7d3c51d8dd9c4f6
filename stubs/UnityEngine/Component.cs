// Stand-in for the Unity engine: Component.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform => owner.transform;

		public string tag
		{
			get { return owner.tag; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		// Per-frame work of a built-in component (called for enabled ones on active objects).
		internal virtual void EngineUpdate()
		{
		}

		// Called on each component of a cloned tree after its fields were copied.
		internal virtual void OnCloned()
		{
		}
	}
}
