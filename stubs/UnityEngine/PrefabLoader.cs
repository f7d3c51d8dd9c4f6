// Stand-in for the Unity engine: reads a prefab file (JSON) into a template object kept outside the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Load(string file, string defaultName)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), Options);
			List<KeyValuePair<object, JsonElement>> bindings = new List<KeyValuePair<object, JsonElement>>();
			GameObject root = Build(doc.RootElement, null, defaultName, bindings, file);
			foreach (KeyValuePair<object, JsonElement> b in bindings)
				Bind(b.Key, b.Value, root, file);
			return root;
		}

		private static GameObject Build(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<object, JsonElement>> bindings, string file)
		{
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, true);
			if (e.TryGetProperty("tag", out JsonElement v))
				go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v))
				go.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
			if (e.TryGetProperty("active", out v))
				go.activeFlag = v.GetBoolean();
			if (e.TryGetProperty("position", out v))
				go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null, file);
			if (e.TryGetProperty("rotation", out v))
				go.transform.localRotation = (Quaternion)Convert(v, typeof(Quaternion), null, file);
			if (e.TryGetProperty("scale", out v))
				go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null, file);
			go.transform.Attach(parent);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type type = FindType(typeName) ?? throw new InvalidDataException(file + ": no component type " + typeName);
					Component component = go.AddComponent(type);
					if (c.TryGetProperty("fields", out JsonElement fields))
						bindings.Add(new KeyValuePair<object, JsonElement>(component, fields));
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray())
					Build(child, go.transform, null, bindings, file);
			return go;
		}

		private static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type found))
				return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = asm.GetType(name);
				if (found != null)
					break;
			}
			if (found != null)
				types[name] = found;
			return found;
		}

		private static void Bind(object target, JsonElement fields, GameObject root, string file)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				FieldInfo field = null;
				PropertyInfo property = null;
				// Unity's serializer reads only public or [SerializeField] fields and ignores data
				// for fields it lacks; here any declared field of any visibility, or else any
				// settable property, is set, and a name matching neither stops the load.
				for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
					field = t.GetField(p.Name, Declared);
				for (Type t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
				{
					property = t.GetProperty(p.Name, Declared);
					if (property != null && property.SetMethod == null)
						property = null;
				}
				if (field != null)
					field.SetValue(target, Convert(p.Value, field.FieldType, root, file));
				else if (property != null)
					property.SetValue(target, Convert(p.Value, property.PropertyType, root, file));
				else
					throw new InvalidDataException(file + ": " + target.GetType().FullName + " has no field " + p.Name);
			}
		}

		private static object Convert(JsonElement v, Type t, GameObject root, string file)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
				return v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
			{
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
				return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
			}
			if (t == typeof(Vector3))
			{
				float[] a = Floats(v);
				return new Vector3(a[0], a[1], a[2]);
			}
			if (t == typeof(Vector2))
			{
				float[] a = Floats(v);
				return new Vector2(a[0], a[1]);
			}
			if (t == typeof(Quaternion))
			{
				float[] a = Floats(v);
				// Three values are read as Euler angles in degrees; Unity's prefab data stores the
				// four quaternion components.
				return a.Length == 4 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(a[0], a[1], a[2]);
			}
			if (t == typeof(Color))
			{
				float[] a = Floats(v);
				return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
			}
			// References are slash-separated child names below the prefab root, with the first
			// child of each name taken, where Unity's prefab data refers by file ID instead.
			if (v.ValueKind == JsonValueKind.String && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t.IsInterface))
			{
				GameObject go = FindPath(root, v.GetString(), file);
				if (t == typeof(GameObject))
					return go;
				return (object)go.GetComponent(t) ?? throw new InvalidDataException(file + ": no " + t.FullName + " at '" + v.GetString() + "'");
			}
			if (v.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(t))
				return Resources.Load(v.GetString(), t);
			if (t.IsArray)
			{
				List<object> items = Items(v, t.GetElementType(), root, file);
				Array array = Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in Items(v, t.GetGenericArguments()[0], root, file))
					list.Add(item);
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object && !t.IsAbstract && !t.IsInterface)
			{
				object o = t.IsValueType ? Activator.CreateInstance(t) : World.Create(t);
				Bind(o, v, root, file);
				return o;
			}
			throw new InvalidDataException(file + ": can't read " + v.GetRawText() + " as " + t.FullName);
		}

		private static List<object> Items(JsonElement v, Type elementType, GameObject root, string file)
		{
			List<object> items = new List<object>();
			foreach (JsonElement e in v.EnumerateArray())
				items.Add(Convert(e, elementType, root, file));
			return items;
		}

		private static float[] Floats(JsonElement v)
		{
			List<float> values = new List<float>();
			foreach (JsonElement e in v.EnumerateArray())
				values.Add(e.GetSingle());
			return values.ToArray();
		}

		private static GameObject FindPath(GameObject root, string path, string file)
		{
			Transform t = root.transform;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				t = next ?? throw new InvalidDataException(file + ": no object at '" + path + "'");
			}
			return t.gameObject;
		}
	}
}
