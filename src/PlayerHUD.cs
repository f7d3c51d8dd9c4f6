using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Player HUD - Responsible for displaying the player's stats & resources. 
/// </summary>
public class PlayerHUD : MonoBehaviour, PlayerSkeletonInterface
{
    public SkinnedMeshRenderer skinnedMesh;
    public Animator animator;

    private int fatBlendShapeIndex;
    private int muscleBlendShapeIndex;
    private int thinBlendShapeIndex;

    #region efficiency
    private Dictionary<HumanBodyBones, Transform> mBonesDictionary;
    [SerializeField]
    private List<BoneObject> Bones;
    private PlayerWardrobe currentWardrobe;
    private BoxCollider[] colliders;
    #endregion

    /// <summary>
    /// Precreating dictionary to avoid complex code, prevent false positives from costing huge framerate drops
    /// </summary>
    public Dictionary<HumanBodyBones, Transform> BonesDictionary
    {
        get
        {
            // Built on first use from the serialized list; a bone listed twice makes Add throw.
            if (mBonesDictionary == null)
            {
                mBonesDictionary = new Dictionary<HumanBodyBones, Transform>();

                //filling the dictionary
                Bones.ForEach((bone) =>
                {
                    mBonesDictionary.Add(bone.name, bone.transform);
                });
            }

            return mBonesDictionary;
        }
    }


    public void Start()
    {
        // If the mesh has fewer than three blend shapes the indices stay 0, yet Update still
        // writes all three weights to that index.
        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {
            fatBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Fat");
            muscleBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Strong");
            thinBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Thin");
        }

        // Box colliders in children are turned off so this display copy takes no part in physics.
        colliders = GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = false;//disable the colliders as they are unneccessary

    }

    public void Update()
    {
        // set the blendshapes for fat/muscle on the mesh based off the player stats 
        skinnedMesh.SetBlendShapeWeight(fatBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Fat);
        skinnedMesh.SetBlendShapeWeight(muscleBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Muscle);
        skinnedMesh.SetBlendShapeWeight(thinBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Thin);
    }

    public float GetFatBlendAmount()
    {
        // This returns the 0 to 1 blend, whereas Player.GetFatBlendAmount returns it scaled to 0
        // to 100.
        return MonoBehaviourSingleton<Player>.Instance.FatBlend;
    }

    public Renderer GetMesh()
    {
        return skinnedMesh;
    }

    /// <summary>
    /// Tries to search for a specific bone from the predefined dictionary for bones
    /// </summary>
    public bool TryGetBone(HumanBodyBones bone, out Transform transform)
    {
        transform = null;

        if (BonesDictionary.ContainsKey(bone))
        {
            transform = BonesDictionary[bone];
            return true;
        }

        return false;
    }

    /// <summary>
    /// recursively search through a transform hierarchy for a bone and stop checking once it has been found
    /// </summary>
    public bool TryGetBoneInHierarchy(Transform current, string name, out Transform bone)
    {
        bone = null;

        //if we found it, then don't traverse anymore
        if (current.name.Equals(name))
            bone = current;
        else
        {
            for (int i = 0; i < current.transform.childCount; i++)
            {
                //once we've found it stop checking
                if (TryGetBoneInHierarchy(current.GetChild(i), name, out bone))
                    return true;
            }
        }

        return bone != null;
    }


    public void SetWardrobe(string wardrobe)
    {

        if (currentWardrobe != null)
        {
            currentWardrobe.UnEquip();
            Destroy(currentWardrobe);
            currentWardrobe = null;
        }

        // The wardrobe is looked up by ID, and the manager's current wardrobe is left unchanged,
        // unlike Player.SetWardrobe.
        WardrobeDataModel wardrobeDataModel = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(wardrobe);
        if (wardrobeDataModel != null && !string.IsNullOrEmpty(wardrobeDataModel.PrefabName))
        {
            currentWardrobe = Instantiate<PlayerWardrobe>(wardrobeDataModel.LoadedWardrobeItem);
            currentWardrobe.Equip(this);
            currentWardrobe.transform.parent = transform;
        }
    }

    public void SetShader(Shader shader, string propertyName = "", float value = 0)
    {
        if (skinnedMesh != null)
        {
            // Accessing materials creates per-renderer material instances, so shader changes do
            // not touch the shared assets.
            for (int i = 0; i < skinnedMesh.sharedMaterials.Length; i++)
            {
                Material material = skinnedMesh.materials[i];
                material.shader = shader;
                // An empty property name changes only the shader.
                if (!string.IsNullOrEmpty(propertyName) && material.HasProperty(propertyName))
                    material.SetFloat(propertyName, value);
            }
        }

        if (currentWardrobe != null)
        {
            currentWardrobe.SetShader(shader, propertyName, value);
        }
    }
}
