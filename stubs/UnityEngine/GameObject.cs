// Stand-in for the Unity engine: GameObject (components, active flags, tags, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool inWorld;
		internal bool template;
		internal bool keep;
		internal bool dying;
		private readonly Transform ownTransform;

		/// <summary>
		/// Any string is taken as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			World.Register(this);
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
		}

		public Transform transform => ownTransform;
		public GameObject gameObject => this;
		public bool activeSelf => activeFlag;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t is not null; t = t.parentTransform)
					if (!t.gameObject.activeFlag)
						return false;
				return true;
			}
		}

		internal bool Live => inWorld && !destroyed && !dying && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (activeFlag == value)
				return;
			activeFlag = value;
			World.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
				return ownTransform;
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) is null)
					AddComponent(req.m_Type0);
			Component c = (Component)World.Create(type);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b)
				World.Apply(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(found, true);
			return found.Count > 0 ? found[0] : default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(found, false);
			return found.ToArray();
		}

		private bool Collect<T>(List<T> found, bool first)
		{
			if (!activeInHierarchy)
				return false;
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed)
				{
					found.Add(t);
					if (first)
						return true;
				}
			}
			foreach (Transform child in ownTransform.children)
				if (child.gameObject.Collect(found, first) && first)
					return true;
			return false;
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, null, false, true);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true, true);
		}

		// As Unity: every MonoBehaviour of the object whose method of that name takes no argument or one argument.
		internal bool Send(string methodName, object value, bool hasValue, bool requireReceiver)
		{
			bool received = false;
			if (!Live)
				return false;
			foreach (Component c in components.ToArray())
			{
				if (c is not MonoBehaviour || c.destroyed)
					continue;
				MethodInfo m = World.FindMethod(c.GetType(), methodName, hasValue ? value : null, hasValue);
				if (m == null)
					continue;
				received = true;
				World.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			if (!received && requireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			return received;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in World.LiveObjects())
				if (World.PathMatches(go, name))
					return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in World.LiveObjects())
				if (go.tag == tag)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}
	}
}
