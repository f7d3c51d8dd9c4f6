// Stand-in for the Unity engine: Animator (runs the controller description Resources/<controller>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Plays a controller read from a JSON description in the resources folder, with behaviour
	/// types found by full name and their fields set by reflection, where Unity plays a compiled
	/// controller asset; the description is loaded on first use and every layer is stepped once per
	/// frame while the Animator is enabled.
	/// </summary>
	public class Animator : Behaviour
	{
		// Resources path of the controller description, e.g. "Animators/Player".
		public string controller;

		float animatorSpeed = 1f;
		List<Layer> layers;
		Dictionary<string, float> values;
		HashSet<string> triggers;
		bool reportedBadLayer;

		public float speed
		{
			get { return animatorSpeed; }
			set { animatorSpeed = value; }
		}

		public void SetFloat(string name, float value)
		{
			Load();
			values[name] = value;
		}

		public float GetFloat(string name)
		{
			Load();
			return values.TryGetValue(name, out float v) ? v : 0f;
		}

		public void SetInteger(string name, int value) => SetFloat(name, value);

		public int GetInteger(string name) => (int)GetFloat(name);

		public void SetBool(string name, bool value) => SetFloat(name, value ? 1f : 0f);

		public void SetTrigger(string name)
		{
			Load();
			triggers.Add(name);
			values[name] = 1f;
		}

		public void ResetTrigger(string name)
		{
			Load();
			triggers.Add(name);
			values[name] = 0f;
		}

		public int GetLayerIndex(string layerName)
		{
			Load();
			return layers.FindIndex(l => l.Name == layerName);
		}

		public float GetLayerWeight(int layerIndex)
		{
			return ValidLayer(layerIndex) ? layers[layerIndex].Weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (ValidLayer(layerIndex))
				layers[layerIndex].Weight = weight;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return ValidLayer(layerIndex) ? Info(layers[layerIndex]) : default;
		}

		internal override void EngineUpdate()
		{
			Load();
			float dt = Time.deltaTime * animatorSpeed;
			for (int i = 0; i < layers.Count; i++)
				Step(layers[i], i, dt);
		}

		internal override void OnCloned()
		{
			layers = null;
			values = null;
			triggers = null;
			animatorSpeed = 1f;
			reportedBadLayer = false;
		}

		// Each frame: advance time, fire the events passed, take the first transition that holds (or loop at the end),
		// OnStateUpdate, then the events of the (new) state whose time has come.
		void Step(Layer layer, int index, float dt)
		{
			if (layer.Current == null)
			{
				Enter(layer, index, layer.DefaultState);
			}
			else
			{
				layer.Time += dt;
				FireEvents(layer, Math.Min(layer.Time, layer.Current.Length));
				bool ended = layer.Time >= layer.Current.Length;
				Transition t = layer.Transitions.Find(tr => CanTake(layer, tr, ended));
				if (t != null)
				{
					foreach (Condition c in t.Conditions)
						if (triggers.Contains(c.Parameter))
							values[c.Parameter] = 0f;
					Notify(layer, (b, info) => b.OnStateExit(this, info, index));
					// The state changes at once here, with no cross-fade over a transition
					// duration as Unity can do.
					Enter(layer, index, t.To);
				}
				else if (ended)
				{
					// Every state loops on reaching its length when no transition is taken, and
					// its time wraps so normalizedTime stays below 1, whereas in Unity a clip
					// without loop time holds its last frame and normalizedTime keeps growing past
					// 1.
					layer.Time -= layer.Current.Length;
					layer.NextEvent = 0;
				}
			}
			Notify(layer, (b, info) => b.OnStateUpdate(this, info, index));
			FireEvents(layer, layer.Time);
		}

		void Enter(Layer layer, int index, State state)
		{
			layer.Current = state;
			layer.Time = 0f;
			layer.NextEvent = 0;
			Notify(layer, (b, info) => b.OnStateEnter(this, info, index));
		}

		// As Unity: an exception in one behaviour is logged and the state machine goes on.
		static void Notify(Layer layer, Action<StateMachineBehaviour, AnimatorStateInfo> call)
		{
			foreach (StateMachineBehaviour b in layer.Current.Behaviours)
			{
				try
				{
					call(b, Info(layer));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		void FireEvents(Layer layer, float upTo)
		{
			List<EventMark> events = layer.Current.Events;
			while (layer.NextEvent < events.Count && events[layer.NextEvent].Time <= upTo)
			{
				EventMark e = events[layer.NextEvent++];
				if (e.Parameter == null)
					gameObject.SendMessage(e.Function);
				else
					gameObject.SendMessage(e.Function, e.Parameter);
			}
		}

		bool CanTake(Layer layer, Transition t, bool ended)
		{
			if (t.From != null && t.From != layer.Current)
				return false;
			// An exit-time transition here waits for the state's full length, while in Unity exit
			// time is a chosen normalized point of the state.
			if (t.ExitTime ? !ended : t.Conditions.Count == 0)
				return false;
			return t.Conditions.TrueForAll(Holds);
		}

		bool Holds(Condition c)
		{
			float v = values.TryGetValue(c.Parameter, out float x) ? x : 0f;
			switch (c.Mode)
			{
				case "Trigger":
				case "If":
					return v != 0f;
				case "IfNot":
					return v == 0f;
				case "Greater":
					return v > c.Threshold;
				case "Less":
					return v < c.Threshold;
				case "Equals":
					return v == c.Threshold;
				default:
					return v != c.Threshold;
			}
		}

		static AnimatorStateInfo Info(Layer layer)
		{
			State s = layer.Current;
			return s == null ? default : new AnimatorStateInfo(layer.Name, s.Name, s.Tag, layer.Time / s.Length);
		}

		bool ValidLayer(int layerIndex)
		{
			Load();
			if (layerIndex >= 0 && layerIndex < layers.Count)
				return true;
			if (!reportedBadLayer)
				Debug.LogError("Animator on " + gameObject.name + ": invalid layer index " + layerIndex + " (controller " + controller + ")");
			reportedBadLayer = true;
			return false;
		}

		void Load()
		{
			if (layers != null)
				return;
			layers = new List<Layer>();
			values = new Dictionary<string, float>();
			triggers = new HashSet<string>();
			string path = Path.Combine(UnityHost.ResourcesFolder, (controller ?? "") + ".json");
			if (string.IsNullOrEmpty(controller) || !File.Exists(path))
			{
				Debug.LogError("Animator on " + gameObject.name + ": no controller file for '" + controller + "'");
				return;
			}
			try
			{
				using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
				Parse(doc.RootElement);
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is FormatException)
			{
				throw new InvalidDataException("Animator controller " + path + ": " + e.Message, e);
			}
		}

		void Parse(JsonElement root)
		{
			if (root.TryGetProperty("parameters", out JsonElement parameters))
			{
				foreach (JsonElement p in parameters.EnumerateArray())
				{
					string name = p.GetProperty("name").GetString();
					string type = p.GetProperty("type").GetString();
					if (type == "Trigger")
						triggers.Add(name);
					else if (type != "Float" && type != "Int" && type != "Bool")
						throw new FormatException("parameter " + name + " has unknown type " + type);
					values[name] = p.TryGetProperty("default", out JsonElement d) ? Number(d) : 0f;
				}
			}
			foreach (JsonElement l in root.GetProperty("layers").EnumerateArray())
			{
				var layer = new Layer { Name = l.GetProperty("name").GetString() };
				layer.Weight = l.TryGetProperty("weight", out JsonElement w) ? w.GetSingle() : (layers.Count == 0 ? 1f : 0f);
				foreach (JsonElement s in l.GetProperty("states").EnumerateArray())
				{
					var state = new State
					{
						Name = s.GetProperty("name").GetString(),
						Tag = s.TryGetProperty("tag", out JsonElement tag) ? tag.GetString() : "",
						Length = s.TryGetProperty("length", out JsonElement len) ? len.GetSingle() : 1f,
					};
					if (state.Length <= 0f)
						throw new FormatException("state " + state.Name + " has length " + state.Length);
					if (s.TryGetProperty("events", out JsonElement events))
						foreach (JsonElement e in events.EnumerateArray())
							state.Events.Add(new EventMark
							{
								Time = e.GetProperty("time").GetSingle(),
								Function = e.GetProperty("function").GetString(),
								Parameter = e.TryGetProperty("parameter", out JsonElement arg) ? arg.GetString() : null,
							});
					state.Events.Sort((a, b) => a.Time.CompareTo(b.Time));
					if (s.TryGetProperty("behaviours", out JsonElement behaviours))
						foreach (JsonElement b in behaviours.EnumerateArray())
							state.Behaviours.Add(CreateBehaviour(b));
					layer.States.Add(state.Name, state);
				}
				layer.DefaultState = FindState(layer, l.GetProperty("defaultState").GetString());
				if (l.TryGetProperty("transitions", out JsonElement transitions))
				{
					foreach (JsonElement t in transitions.EnumerateArray())
					{
						string from = t.GetProperty("from").GetString();
						var transition = new Transition
						{
							From = from == "Any" ? null : FindState(layer, from),
							To = FindState(layer, t.GetProperty("to").GetString()),
							ExitTime = t.TryGetProperty("exitTime", out JsonElement exit) && exit.GetBoolean(),
						};
						if (t.TryGetProperty("conditions", out JsonElement conditions))
						{
							foreach (JsonElement c in conditions.EnumerateArray())
							{
								var condition = new Condition
								{
									Parameter = c.GetProperty("parameter").GetString(),
									Mode = c.GetProperty("mode").GetString(),
									Threshold = c.TryGetProperty("threshold", out JsonElement th) ? th.GetSingle() : 0f,
								};
								if (Array.IndexOf(Modes, condition.Mode) < 0)
									throw new FormatException("unknown condition mode " + condition.Mode);
								if (condition.Mode == "Trigger")
									triggers.Add(condition.Parameter);
								transition.Conditions.Add(condition);
							}
						}
						layer.Transitions.Add(transition);
					}
				}
				layers.Add(layer);
			}
		}

		static readonly string[] Modes = { "Trigger", "If", "IfNot", "Greater", "Less", "Equals", "NotEqual" };

		static State FindState(Layer layer, string name)
		{
			if (!layer.States.TryGetValue(name, out State state))
				throw new FormatException("layer " + layer.Name + " has no state " + name);
			return state;
		}

		static float Number(JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
				return e.GetBoolean() ? 1f : 0f;
			return e.GetSingle();
		}

		// Behaviour types are the game's, by full name, looked up in every loaded assembly; fields set by reflection.
		static StateMachineBehaviour CreateBehaviour(JsonElement b)
		{
			string typeName = b.GetProperty("type").GetString();
			Type type = null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				type ??= assembly.GetType(typeName);
			if (type == null || !typeof(StateMachineBehaviour).IsAssignableFrom(type))
				throw new FormatException("no StateMachineBehaviour type " + typeName);
			var behaviour = (StateMachineBehaviour)Activator.CreateInstance(type);
			if (b.TryGetProperty("fields", out JsonElement fields))
			{
				foreach (JsonProperty f in fields.EnumerateObject())
				{
					FieldInfo field = type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						?? throw new FormatException(typeName + " has no field " + f.Name);
					field.SetValue(behaviour, FieldValue(f.Value, field.FieldType));
				}
			}
			return behaviour;
		}

		static object FieldValue(JsonElement v, Type type)
		{
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			if (type == typeof(string))
				return v.GetString();
			if (type == typeof(bool))
				return v.GetBoolean();
			if (type == typeof(Vector3))
				return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
			return Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
		}

		class State
		{
			public string Name;
			public string Tag;
			public float Length;
			public readonly List<EventMark> Events = new List<EventMark>();
			public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
		}

		class EventMark
		{
			public float Time;
			public string Function;
			public string Parameter;
		}

		class Condition
		{
			public string Parameter;
			public string Mode;
			public float Threshold;
		}

		class Transition
		{
			public State From;
			public State To;
			public bool ExitTime;
			public readonly List<Condition> Conditions = new List<Condition>();
		}

		class Layer
		{
			public string Name;
			public float Weight;
			public State DefaultState;
			public readonly Dictionary<string, State> States = new Dictionary<string, State>();
			public readonly List<Transition> Transitions = new List<Transition>();
			public State Current;
			public float Time;
			public int NextEvent;
		}
	}
}
