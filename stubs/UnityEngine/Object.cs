// Stand-in for the Unity engine: Object (names, destroyed objects comparing equal to null, Instantiate, Destroy).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : objectName; }
			set
			{
				if (this is Component c)
					c.gameObject.name = value;
				else
					objectName = value;
			}
		}

		internal static bool IsNull(Object o)
		{
			return o is null || o.destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other is null)
				return destroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		internal virtual Object CloneAsset()
		{
			return (Object)MemberwiseClone();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)World.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return World.Instantiate(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			World.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (IsNull(go))
				return;
			// This keeps the whole hierarchy from its root even when given a child, whereas
			// Unity's DontDestroyOnLoad works only on root objects and warns otherwise.
			go.transform.Root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in World.LiveObjects())
			{
				if (go is T g)
					return g;
				foreach (Component c in go.components)
					if (c is T found && !c.destroyed)
						return found;
			}
			return null;
		}
	}
}
