// Stand-in for the Unity engine: Renderer, MeshRenderer, SkinnedMeshRenderer (materials and blend shape weights; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] shared = new Material[0];
		private bool instanced;

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { SetFirst(value, false); }
		}

		// As in Unity, reading materials gives this renderer its own copies of the shared ones.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null)
							shared[i] = (Material)Object.Instantiate((Object)shared[i]);
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
		}

		// A renderer always has one material slot; an empty one gets a blank material.
		public Material material
		{
			get
			{
				if (shared.Length == 0)
					shared = new[] { new Material { name = "Default-Material" } };
				return materials[0];
			}
			set { SetFirst(value, true); }
		}

		private void SetFirst(Material value, bool own)
		{
			if (shared.Length == 0)
				shared = new Material[1];
			shared[0] = value;
			instanced = own && shared.Length == 1;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; }

		public float GetBlendShapeWeight(int index)
		{
			return blendShapeWeights.TryGetValue(index, out float w) ? w : 0f;
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			blendShapeWeights[index] = value;
		}
	}
}
