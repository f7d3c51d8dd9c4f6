// Stand-in for the Unity engine: Material and Shader (placeholders that keep what is set).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; }

		internal Material()
		{
		}

		/// <summary>
		/// True for _Color and _MainTex whatever the shader, and for any float set before, while in
		/// Unity the shader decides.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || floats.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.floats = new Dictionary<string, float>(floats);
			return copy;
		}
	}

	public sealed class Shader : Object
	{
		internal Shader()
		{
		}
	}
}
