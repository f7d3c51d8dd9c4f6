using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// A wardrobe item's prefab: its pieces are moved onto the bones of the skeleton that wears it,
/// keeping the pose they have in the prefab relative to the bone, and its skinned pieces follow the
/// wearer's fat blend.
/// </summary>
public class PlayerWardrobe : MonoBehaviour
{
	public List<BoneObject> Pieces = new List<BoneObject>();
	public List<Renderer> Renderers = new List<Renderer>();

	private PlayerSkeletonInterface skeleton;

	public void Update()
	{
		if (skeleton == null)
		{
			return;
		}

		foreach (Renderer wardrobeRenderer in Renderers)
		{
			SkinnedMeshRenderer skinned = wardrobeRenderer as SkinnedMeshRenderer;
			if (skinned != null && skinned.sharedMesh != null)
			{
				int fatIndex = skinned.sharedMesh.GetBlendShapeIndex("Fat");
				if (fatIndex >= 0)
				{
					skinned.SetBlendShapeWeight(fatIndex, skeleton.GetFatBlendAmount());
				}
			}
		}
	}

	public void Equip(PlayerSkeletonInterface skeleton)
	{
		this.skeleton = skeleton;
		foreach (BoneObject piece in Pieces)
		{
			Transform bone;
			if (skeleton.TryGetBone(piece.name, out bone))
			{
				Vector3 position = piece.transform.localPosition;
				Quaternion rotation = piece.transform.localRotation;
				piece.transform.parent = bone;
				piece.transform.localPosition = position;
				piece.transform.localRotation = rotation;
			}
			else
			{
				DebugLog.Warning("[PlayerWardrobe] {0} has no bone {1}", name, piece.name);
			}
		}
	}

	/// <summary>
	/// The pieces leave the skeleton with the item: the item and its pieces are destroyed.
	/// </summary>
	public void UnEquip()
	{
		foreach (BoneObject piece in Pieces)
		{
			if (piece.transform != null)
			{
				Destroy(piece.transform.gameObject);
			}
		}
		Destroy(gameObject);
		skeleton = null;
	}

	public void SetColor(Color color)
	{
		foreach (Renderer wardrobeRenderer in Renderers)
		{
			foreach (Material material in wardrobeRenderer.materials)
			{
				material.color = color;
			}
		}
	}

	public void SetShader(Shader shader, string propertyName, float value)
	{
		foreach (Renderer wardrobeRenderer in Renderers)
		{
			foreach (Material material in wardrobeRenderer.materials)
			{
				material.shader = shader;
				if (!string.IsNullOrEmpty(propertyName) && material.HasProperty(propertyName))
				{
					material.SetFloat(propertyName, value);
				}
			}
		}
	}
}
