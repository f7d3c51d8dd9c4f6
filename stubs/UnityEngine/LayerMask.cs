// Stand-in for the Unity engine: LayerMask (Unity's built-in layer numbers; other names get the next free user layer).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

		internal static void Reset()
		{
			layers.Clear();
			layers["Default"] = 0;
			layers["TransparentFX"] = 1;
			layers["Ignore Raycast"] = 2;
			layers["Water"] = 4;
			layers["UI"] = 5;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			if (layers.Count == 0)
				Reset();
			if (layers.TryGetValue(layerName, out int layer))
				return layer;
			int next = 8;
			while (layers.ContainsValue(next))
				next++;
			if (next > 31)
				return -1;
			layers[layerName] = next;
			return next;
		}
	}
}
