/*
 * Drives three blend shapes on a skinned mesh every frame, in edit mode too, and mirrors the body
 * shape onto an animator layer. In animate mode it cross-fades the shapes in a 0, 1, 2 cycle;
 * otherwise it copies the sliders onto the mesh, with skinny on index 0, fat on 1 and muscle on 2.
 */
using UnityEngine;


[ExecuteInEditMode]
public class BlendShapeTest : MonoBehaviour {

	[Range(0f, 100f)]public float fat;
	[Range(0f, 100f)]public float skinny;
	[Range(0f, 100f)]public float muscle;

	public SkinnedMeshRenderer skinnedMesh;
	public Animator animator;

	public bool animate;

	private int blendIndex;
	private int prevBlendIndex = -1;
	// Update is called once per frame
	void Update () {
		if(skinnedMesh && skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
		{
			if(animate) {
				// The weight rises by 20 per second, so a shape climbs from 0 to 100 in about five
				// seconds while the previous shape falls at the same rate.
				float weight = skinnedMesh.GetBlendShapeWeight(blendIndex) + 20 * Time.deltaTime;
				skinnedMesh.SetBlendShapeWeight(blendIndex, weight);

				if(prevBlendIndex > -1) {
					float prevWeight = skinnedMesh.GetBlendShapeWeight(prevBlendIndex) - 20 * Time.deltaTime;
					skinnedMesh.SetBlendShapeWeight(prevBlendIndex, prevWeight);

				}

				// Once the current shape reaches 100 it becomes the one that fades out, and the
				// index wraps from 2 back to 0.
				if(weight >= 100) {
					prevBlendIndex = blendIndex;
					blendIndex++;
					if(blendIndex == 3) blendIndex = 0;

				}
			} else {
				skinnedMesh.SetBlendShapeWeight(0, skinny);
				skinnedMesh.SetBlendShapeWeight(1, fat);
				skinnedMesh.SetBlendShapeWeight(2, muscle);
			}

			// Fat takes precedence over muscle. Fat 50 gives a layer weight of 0.5; with fat at 0,
			// muscle 80 gives 0.4.
			if(fat > 0)
				animator.SetLayerWeight(animator.GetLayerIndex(AnimationConstants.Layers.FatPose),fat / 100);
			else if(muscle > 0)
				animator.SetLayerWeight(animator.GetLayerIndex(AnimationConstants.Layers.FatPose), (muscle / 100) * 0.5f);
			else
				animator.SetLayerWeight(animator.GetLayerIndex(AnimationConstants.Layers.FatPose), 0);
		}
	}
}
