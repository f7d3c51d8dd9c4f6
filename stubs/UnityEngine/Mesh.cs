// Stand-in for the Unity engine: Mesh (a placeholder: art is not shipped, so it has no blend shapes unless named).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private List<string> blendShapes = new List<string>();

		public int blendShapeCount => blendShapes.Count;

		public int GetBlendShapeIndex(string blendShapeName)
		{
			return blendShapes.IndexOf(blendShapeName);
		}
	}
}
