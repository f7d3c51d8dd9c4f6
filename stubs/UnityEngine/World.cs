// Stand-in for the Unity engine: the world behind UnityHost (objects, life cycle, coroutines, Instantiate, deferred Destroy, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		internal static readonly List<Action> posted = new List<Action>();
		internal static int frame;
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<(Type, string, bool, Type), MethodInfo> methods = new Dictionary<(Type, string, bool, Type), MethodInfo>();
		private static readonly object Keep = new object();
		private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Tears the old world down as an application quit does (OnDisable, OnDestroy), newest objects first.
		internal static void Reset()
		{
			for (int i = objects.Count - 1; i >= 0; i--)
				if (i < objects.Count && objects[i].transform.parentTransform is null)
					DestroyNow(objects[i]);
			foreach (GameObject go in objects)
				MarkDestroyed(go);
			foreach (Coroutine co in coroutines)
				co.done = true;
			objects.Clear();
			operations.Clear();
			posted.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			frame = 0;
		}

		internal static void Register(GameObject go)
		{
			go.inWorld = true;
			objects.Add(go);
		}

		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in objects)
				if (go.Live)
					live.Add(go);
			return live;
		}

		internal static object Create(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static bool PathMatches(GameObject go, string path)
		{
			if (path.IndexOf('/') < 0)
				return go.name == path;
			string[] parts = path.Trim('/').Split('/');
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t is null || t.gameObject.name != parts[i])
					return false;
				t = t.parentTransform;
			}
			return !path.StartsWith("/") || t is null;
		}

		// Life cycle: Awake and OnEnable when an object becomes active, OnDisable when it stops being so.
		internal static void Refresh(GameObject go)
		{
			if (!go.inWorld || go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b)
					Apply(b);
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal static void Apply(Behaviour b)
		{
			GameObject go = b.owner;
			if (b.destroyed || !go.inWorld)
				return;
			if (go.Live && !b.awoken)
			{
				b.awoken = true;
				Message(b, "Awake");
			}
			bool shouldRun = go.Live && b.enabledFlag && !b.destroyed;
			if (shouldRun && !b.enableCalled)
			{
				b.enableCalled = true;
				Message(b, "OnEnable");
			}
			else if (!shouldRun && b.enableCalled)
			{
				b.enableCalled = false;
				Message(b, "OnDisable");
			}
			if (!go.Live)
				StopCoroutines(b);
		}

		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
		{
			var key = (type, name, hasValue, value?.GetType());
			if (methods.TryGetValue(key, out MethodInfo found))
				return found;
			MethodInfo withValue = null, noValue = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && noValue == null)
						noValue = m;
					else if (ps.Length == 1 && hasValue && withValue == null
						&& (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
						withValue = m;
				}
			}
			found = withValue ?? noValue;
			methods[key] = found;
			return found;
		}

		internal static void Message(Component target, string name)
		{
			if (target is not MonoBehaviour)
				return;
			MethodInfo m = FindMethod(target.GetType(), name, null, false);
			if (m != null)
				Call(target, m, null);
		}

		internal static void Call(Component target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && m.Name == "Start" && target is MonoBehaviour mb)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException(nameof(routine));
			if (!owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Behaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner) && co.methodName == methodName)
					co.done = true;
		}

		private static void StopCoroutines(Behaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
		}

		// Runs the coroutine up to its next yield; nested enumerators run inside it.
		private static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
						co.done = true;
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				// Any other yielded value, null and WaitForFixedUpdate included, resumes the
				// coroutine on the next frame in this stub, whereas Unity resumes a
				// WaitForFixedUpdate only after its next physics step.
				co.readyFrame = frame + 1;
				co.wait = null;
				if (yielded is WaitForSeconds w)
				{
					double until = Time.now + w.seconds;
					co.wait = () => Time.now + 1e-6 >= until;
				}
				else if (yielded is Coroutine other)
					co.wait = () => other.done;
				else if (yielded is AsyncOperation op)
					co.wait = () => op.isDone;
				return;
			}
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (Object.IsNull(co.owner) || !co.owner.gameObject.Live)
				{
					co.done = true;
					continue;
				}
				if (co.readyFrame > frame || (co.wait != null && !co.wait()))
					continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static Object Instantiate(Object original, Vector3? position = null, Quaternion? rotation = null)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return CloneTree(go, position, rotation, out _);
			if (original is Component c)
			{
				CloneTree(c.gameObject, position, rotation, out Dictionary<object, object> map);
				return (Object)map[c];
			}
			Object copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Clones the tree; references to objects and components inside it (also in lists, arrays and
		// [Serializable] objects) point at the clones; delegates stay unset; other references are shared
		// unless the clone made its own.
		private static GameObject CloneTree(GameObject src, Vector3? position, Quaternion? rotation, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs)
				p.Value.OnCloned();
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			RegisterTree(root);
			Refresh(root);
			return root;
		}

		private static void RegisterTree(GameObject go)
		{
			Register(go);
			foreach (Transform child in go.transform.children)
				RegisterTree(child.gameObject);
		}

		private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeFlag = src.activeFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			go.transform.Attach(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component k = (Component)Create(c.GetType());
				k.owner = go;
				go.components.Add(k);
				map[c] = k;
				pairs.Add(new KeyValuePair<Component, Component>(c, k));
			}
			foreach (Transform child in src.transform.children)
				CloneObject(child.gameObject, go.transform, map, pairs);
			return go;
		}

		/// <summary>
		/// Every instance field of the component's own types above MonoBehaviour is copied, private
		/// and [NonSerialized] ones too, whereas Unity's Instantiate copies only serialized fields
		/// and leaves the clone's other fields as its own construction set them.
		/// </summary>
		private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					object value = f.GetValue(src);
					object copy = CopyValue(value, map);
					if (copy != Keep)
						f.SetValue(dst, copy);
					else if (value is not Delegate && f.GetValue(dst) == null)
						f.SetValue(dst, value);
				}
			}
			if (src is Behaviour b)
				((Behaviour)dst).enabledFlag = b.enabledFlag;
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value is null)
				return null;
			if (value is Object uo)
				return map.TryGetValue(uo, out object clone) ? clone : uo;
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (map.TryGetValue(value, out object done))
				return done;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Element(array.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object e in (IList)value)
					copy.Add(Element(e, map));
				return copy;
			}
			if (Attribute.IsDefined(t, typeof(SerializableAttribute), false) && value is not Delegate && !(t.Namespace ?? "").StartsWith("System"))
			{
				object copy = MemberwiseCloneMethod.Invoke(value, null);
				map[value] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(Declared))
					{
						object fieldCopy = CopyValue(f.GetValue(copy), map);
						if (fieldCopy != Keep)
							f.SetValue(copy, fieldCopy);
					}
				}
				return copy;
			}
			return Keep;
		}

		private static object Element(object value, Dictionary<object, object> map)
		{
			object copy = CopyValue(value, map);
			return copy == Keep ? value : copy;
		}

		internal static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, delay)));
		}

		private static void RunDestroys()
		{
			while (true)
			{
				List<Object> due = new List<Object>();
				pendingDestroy.RemoveAll(p =>
				{
					if (p.Value > Time.now + 1e-6)
						return false;
					due.Add(p.Key);
					return true;
				});
				if (due.Count == 0)
					return;
				foreach (Object o in due)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.template)
				{
					Debug.LogError("Destroying assets is not permitted (" + go.name + ").");
					return;
				}
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					g.dying = true;
				Refresh(go);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b && b.awoken && !c.destroyed)
							Message(c, "OnDestroy");
				go.transform.Attach(null);
				foreach (GameObject g in tree)
				{
					MarkDestroyed(g);
					objects.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				if (c is Behaviour b)
				{
					if (b.enableCalled)
					{
						b.enableCalled = false;
						Message(b, "OnDisable");
					}
					StopCoroutines(b);
					if (b.awoken)
						Message(b, "OnDestroy");
				}
				c.owner.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		private static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, tree);
		}

		internal static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is Behaviour b)
					StopCoroutines(b);
			}
		}

		private static void ForEachBehaviour(Action<MonoBehaviour> action)
		{
			foreach (GameObject go in LiveObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!go.Live)
						break;
					if (c is MonoBehaviour mb && !c.destroyed)
						action(mb);
				}
			}
		}

		internal static void SendToAll(string name, object value, bool hasValue)
		{
			ForEachBehaviour(mb =>
			{
				if (!mb.awoken)
					return;
				MethodInfo m = FindMethod(mb.GetType(), name, value, hasValue);
				if (m != null)
					Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			});
		}

		// One frame, in the order of the engine/host contract.
		internal static void RunFrame()
		{
			frame++;
			Input.BeginFrame();
			Action[] actions;
			lock (posted)
			{
				actions = posted.ToArray();
				posted.Clear();
			}
			foreach (Action a in actions)
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			foreach (AsyncOperation op in operations.ToArray())
			{
				if (op.startFrame >= frame)
					continue;
				operations.Remove(op);
				try
				{
					op.Finish();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			// This stub's frame sends no FixedUpdate message at all, while Unity calls FixedUpdate
			// on its fixed timestep, zero or more times per frame.
			ForEachBehaviour(mb =>
			{
				if (mb.enableCalled && !mb.started)
				{
					mb.started = true;
					Message(mb, "Start");
				}
			});
			ForEachBehaviour(mb =>
			{
				if (mb.enableCalled && mb.started)
					Message(mb, "Update");
			});
			RunCoroutines();
			foreach (GameObject go in LiveObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour || c.destroyed || (c is Behaviour b && !b.enabledFlag) || !go.Live)
						continue;
					try
					{
						c.EngineUpdate();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			ForEachBehaviour(mb =>
			{
				if (mb.enableCalled && mb.started)
					Message(mb, "LateUpdate");
			});
			// OnGUI is sent once per frame here, while Unity calls it once for each GUI event, so
			// at least a layout pass and a repaint pass every frame.
			ForEachBehaviour(mb =>
			{
				if (mb.enableCalled && mb.started)
					Message(mb, "OnGUI");
			});
			RunDestroys();
			Time.Advance();
			Input.EndFrame();
		}
	}
}
