/*
 * Keeps one persistent player character in step with its stats and animation state. Each frame,
 * once the StatsManager is ready, Update runs in a fixed order: body-shape blend shapes, the tired
 * idle, facial expressions, reactions, and the power-up colour pulse. Reactions and the idle share
 * the animator's Idle parameter. While a reaction, or the reaction fading out after it, has
 * RemoveTiredIdle set, UpdateIdle stands aside and UpdateReactions moves that parameter instead.
 * Awake must run before Start, because Start and Update use the animator layer indices that Awake
 * resolves. Start also equips the stored wardrobe, subscribes to animation events and announces
 * the player's creation.
 */
#pragma warning disable 1591

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SRF;
using PlayFab.Json;
using System.Linq;

public interface PlayerSkeletonInterface
{
    Renderer GetMesh();
    float GetFatBlendAmount();
    bool TryGetBone(HumanBodyBones bone, out Transform transform);
    bool TryGetBoneInHierarchy(Transform current, string name, out Transform bone);
}

/// <summary>
/// A singleton manager for the player.  Higher layers should always access the player through this interface for consistency.
/// </summary>
public class Player : MonoBehaviourSingleton<Player>, PlayerSkeletonInterface
{
    public Animator animator;
    public Utils.AnimationEventDispatcher animationEventDispatcher;
    public Transform playerTransform;
    public Transform cameraTransform;
    public SkinnedMeshRenderer skinnedMesh;
    [HideInInspector]
    public Material defaultMaterial;

    private int fatBlendShapeIndex;
    private int muscleBlendShapeIndex;
    private int skinnyBlendShapeIndex;

    private int facialLayerIndex;
    private int fatBlendLayerIndex;
    private int reactionsLayerIndex;

    private Vector3 originalCameraPos;

    private TimedAnimation currentExpression;
    private TimedAnimation temporaryExpression;
    private TimedAnimation reactionExpression;
    private TimedAnimation lastReactionExpression;

    private PowerupEffectState powerupEffectState;
    public float fadeInSpeed = 0.5f;
    public float fadeOutSpeed = 0.5f;
    private float effectColor = 1;
    private float effectTime = 1;

    private BaseStat staminaStat;

    public enum PlayerState
    {
        None = 0,
        Idle = 1,
        Walk = 2,
        RecoverIdlePosition = 3,
    };

    private PlayerState playerState;
    public float TravellingSpeed = 2f;

    #region Customization Variables
    //whether player is sleeping or not.Personalization color is different whether player is sleeping or not.
    [SerializeField]
    private Color sleepingColor;
    #endregion

    #region efficiency
    private Dictionary<HumanBodyBones, Transform> mBonesDictionary;
    [SerializeField]
    private List<BoneObject> Bones;
    private PlayerWardrobe currentWardrobe;
    #endregion

    public float FatBlend
    {
        // Muscle counts at 40% toward the fat pose, e.g. Fat 30 and Muscle 100 give max(0.3, 0.4)
        // = 0.4, and Fat 120 clamps to 1.
        get { return Mathf.Clamp01(Mathf.Max(Fat / 100f, Muscle / 100f * 0.4f)); }
    }

    public float Fat
    {
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT); }
    }

    public float Muscle
    {
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE); }
    }

    public float Thin
    {
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN); }
    }

    /// <summary>
    /// Precreating dictionary to avoid complex code, prevent false positives from costing huge framerate drops
    /// </summary>
    private Dictionary<HumanBodyBones, Transform> BonesDictionary
    {
        get
        {
            // The dictionary is built once on first access from the serialized Bones list, so
            // later edits to that list are not reflected.
            if (mBonesDictionary == null)
            {
                mBonesDictionary = new Dictionary<HumanBodyBones, Transform>();

                //filling the dictionary
                Bones.ForEach((bone) =>
                {
                    // Dictionary.Add throws on a repeated key, so each entry in Bones needs a
                    // distinct name.
                    mBonesDictionary.Add(bone.name, bone.transform);
                });
            }

            return mBonesDictionary;
        }
    }

    /// <summary>
    /// Defines the category for a facial expression animation
    /// </summary>
    private class TimedAnimation
    {
        float currentTime;
        public float Timeout;
        public float Animation;
        public bool RemoveTiredIdle { get; private set; }
        public bool ManualControl { get; private set; }

        /// <summary>
        /// A time of zero or less creates an entry that never expires; its clock only advances when
        /// its owner calls Update each frame.
        /// </summary>
        public TimedAnimation(float animation, float time, bool removeTiredIdle = false, bool manualControl = false)
        {
            currentTime = 0;
            Animation = animation;
            Timeout = time;
            RemoveTiredIdle = removeTiredIdle;
            ManualControl = manualControl;
        }

        public bool Expired
        {
            get
            {
                // Example: with Timeout 3, Expired becomes true after about three seconds of
                // Update calls.
                if (Timeout > 0)
                {
                    return currentTime >= Timeout;
                }

                return false;
            }
        }

        public void Update()
        {
            currentTime += Time.deltaTime;
        }
    }

    public void Awake()
    {
        name = "Player";

        facialLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.Facial);
        fatBlendLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.FatPose);
        reactionsLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.ReactionsAdditive);

        // The shared material is captured before anything else changes the mesh's materials.
        defaultMaterial = skinnedMesh.sharedMaterial;

        // The player object survives scene loads, so this singleton and its state persist across
        // scenes.
        DontDestroyOnLoad(gameObject);
    }

    public void Start()
    {
        staminaStat = MonoBehaviourSingleton<StatsManager>.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA);

        // Blend-shape indices are looked up only when the mesh has at least three shapes; Update
        // checks the same condition before using them.
        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {
            fatBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Fat");
            muscleBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Strong");
            skinnyBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Thin");
        }

        // The current wardrobe is read from the manager and passed back through SetWardrobe, which
        // also writes it to the manager again.
        SetWardrobe(MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe);
        SetWardrobeColor(false);

        animationEventDispatcher.AnimationEvent += OnAnimationEvent;

        // Stored so that ResetCameraPosition can restore the camera's local offset later.
        originalCameraPos = MonoBehaviourSingleton<Player>.Instance.cameraTransform.localPosition;

        //send a message out that the player has been created
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.PlayerCreated());
    }

    public void Update()
    {
        // All per-frame work, including expressions and the colour pulse, waits until the stats
        // are ready.
        if (!MonoBehaviourSingleton<StatsManager>.Instance.Ready())
        {
            return;
        }

        // set the blendshapes for fat/muscle on the mesh based off the player stats 
        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {
            skinnedMesh.SetBlendShapeWeight(fatBlendShapeIndex, Fat);
            skinnedMesh.SetBlendShapeWeight(muscleBlendShapeIndex, Muscle);
            skinnedMesh.SetBlendShapeWeight(skinnyBlendShapeIndex, Thin);

            // The fat-pose layer weight and the activity blend parameter both follow FatBlend,
            // which is 0..1.
            animator.SetLayerWeight(fatBlendLayerIndex, FatBlend);
            animator.SetFloat(AnimationConstants.Parameters.ActivityFatBlend, FatBlend);
        }

        UpdateIdle();
        UpdateFacialExpressions();
        UpdateReactions();
        UpdateColor();
    }

    private void UpdateIdle()
    {
        if (staminaStat == null)
        {
            return;
        }

        // While a reaction controls the Idle parameter, this method leaves it alone so the two
        // don't fight.
        if (ReactionRemovesIdle())
        {
            return;
        }

        // The character counts as tired below 20% of maximum stamina, e.g. Max 100 gives 20, and a
        // Value of 5 gives tiredness 1 − 5/20 = 0.75.
        float minStamina = staminaStat.Max * 0.2f;

        if (staminaStat.Value < minStamina)
        {
            float tiredAmount = Mathf.Clamp01(1 - staminaStat.Value / minStamina);
            animator.SetFloat(AnimationConstants.Parameters.Idle, tiredAmount);
        }
        else
        {
            animator.SetFloat(AnimationConstants.Parameters.Idle, AnimationConstants.Idle.Normal);
        }
    }

    private void UpdateFacialExpressions()
    {
        float layerWeight = animator.GetLayerWeight(facialLayerIndex);

        TimedAnimation toUpdate = null;

        // An unexpired pushed expression takes precedence over the persistent one.
        if (temporaryExpression != null && !temporaryExpression.Expired)
        {
            toUpdate = temporaryExpression;
        }
        else if (currentExpression != null)
        {
            // if our animation has a timeout, restore the current animation
            if (temporaryExpression != null && temporaryExpression.Expired)
            {
                // The expired pushed expression is cleared only here, when a persistent one takes
                // over. With no persistent expression the branch below fades the layer out
                // instead.
                temporaryExpression = null;
            }

            toUpdate = currentExpression;
        }

        if (toUpdate != null)
        {
            // With manual control, the weight and the parameter are left to
            // SetFacialExpressionWeight, but the entry's clock still advances.
            if (!toUpdate.ManualControl)
            {
                // The layer fades in at 1 per second, so it reaches full weight within one second.
                layerWeight = Mathf.Clamp01(layerWeight + Time.deltaTime);
                animator.SetLayerWeight(facialLayerIndex, layerWeight);

                animator.SetFloat(AnimationConstants.Parameters.FacialExpression, toUpdate.Animation);
            }

            toUpdate.Update();
        }
        else
        {
            // With no expression the layer fades out at the same rate of 1 per second, and the
            // parameter returns to neutral.
            layerWeight = Mathf.Clamp01(layerWeight - Time.deltaTime);
            animator.SetLayerWeight(facialLayerIndex, layerWeight);

            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, AnimationConstants.Facial.Normal);
        }
    }

    private void UpdateReactions()
    {
        float layerWeight = animator.GetLayerWeight(reactionsLayerIndex);

        if (reactionExpression != null)
        {
            // The reaction layer fades in at 1.5 per second, about two thirds of a second to full
            // weight. Reactions are created with no timeout, so only StopCurrentReaction ends one.
            layerWeight = Mathf.Clamp01(layerWeight + 1.5f * Time.deltaTime);
            animator.SetLayerWeight(reactionsLayerIndex, layerWeight);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, reactionExpression.Animation);
            reactionExpression.Update();

            if (reactionExpression.RemoveTiredIdle)
            {
                // move towards non-tired idle pose
                float idleAmount = animator.GetFloat(AnimationConstants.Parameters.Idle);
                // Pulls Idle toward the non-tired pose at 1.5 per second while the reaction plays.
                idleAmount = Mathf.Clamp01(idleAmount - 1.5f * Time.deltaTime);
                animator.SetFloat(AnimationConstants.Parameters.Idle, idleAmount);
            }
        }
        else if (lastReactionExpression != null)
        {
            // After StopCurrentReaction, the stopped reaction is kept in lastReactionExpression so
            // its layer can fade out at 1.5 per second.
            layerWeight = Mathf.Clamp01(layerWeight - 1.5f * Time.deltaTime);
            animator.SetLayerWeight(reactionsLayerIndex, layerWeight);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, AnimationConstants.Facial.Normal);

            // move towards tired idle pose
            if (lastReactionExpression.RemoveTiredIdle)
            {
                // The tiredness is recomputed with the same 20% rule as UpdateIdle, and Idle moves
                // back toward it at 3 per second.
                float minStamina = staminaStat.Max * 0.2f;
                float tiredAmount = Mathf.Clamp01(1 - staminaStat.Value / minStamina);
                float idleAmount = animator.GetFloat(AnimationConstants.Parameters.Idle);
                idleAmount = Mathf.MoveTowards(idleAmount, tiredAmount, 3f * Time.deltaTime);
                idleAmount = Mathf.Clamp01(idleAmount);
                animator.SetFloat(AnimationConstants.Parameters.Idle, idleAmount);
            }

            // Clearing the last reaction once its layer is fully faded lets UpdateIdle take over
            // the Idle parameter again.
            if (layerWeight <= 0)
            {
                lastReactionExpression = null;
            }
        }
    }

    /// <summary>
    /// Sets a persistent facial expression
    /// </summary>
    /// <param name="expression"></param>
    public void SetFacialExpression(float expression, bool removeTired = false, bool manualControl = false)
    {
        // A timeout of -1 makes the expression persist until it is replaced or
        // RemoveFacialExpression is called.
        currentExpression = new TimedAnimation(expression, -1, removeTired, manualControl);
    }

    public void SetFacialExpressionWeight(float weight)
    {
        // Takes effect only when the persistent expression was set with manualControl; otherwise
        // the call is ignored.
        if (currentExpression != null && currentExpression.ManualControl)
        {
            animator.SetLayerWeight(facialLayerIndex, weight);
            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, currentExpression.Animation);
        }
    }

    /// <summary>
    /// Removes the current facial expression, restoring the current default (or the neutral expression)
    /// </summary>
    public void RemoveFacialExpression(bool animated = true)
    {
        currentExpression = null;
        temporaryExpression = null;

        // When animated, UpdateFacialExpressions fades the layer out over about a second;
        // otherwise the weight drops to zero at once.
        if (!animated)
        {
            animator.SetLayerWeight(facialLayerIndex, 0);
        }
    }

    public void PushFacialExpression(float expression, float time = 1f)
    {
        // A non-positive time would create an entry that never expires, so such calls are ignored.
        // The parameter is set at once rather than on the next frame.
        if (time > 0)
        {
            temporaryExpression = new TimedAnimation(expression, time);
            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, expression);
        }
    }

    public void SetTriggerAnimation(string anim)
    {
        // Any running reaction is stopped first, so it fades out while the triggered animation
        // plays.
        if (IsPlayingReaction())
        {
            StopCurrentReaction();
        }

        animator.SetTrigger(anim);
    }

    public void PlayReaction(float reaction, bool removeTiredIdle = false)
    {
        // A request is dropped while another reaction is playing; there is no queue.
        if (!IsPlayingReaction())
        {
            reactionExpression = new TimedAnimation(reaction, -1, removeTiredIdle);
            animator.SetTrigger(AnimationConstants.Triggers.PlayReaction);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, reaction);
        }
    }

    public void StopCurrentReaction()
    {
        lastReactionExpression = reactionExpression;
        reactionExpression = null;
    }

    public bool IsPlayingReaction(float reaction = -1)
    {
        // The default -1 matches any reaction; a value of 0 or more must equal the playing
        // reaction exactly.
        return reactionExpression != null && (reaction >= 0 ? reactionExpression.Animation == reaction : true);
    }

    public bool ReactionRemovesIdle()
    {
        // Also checks the reaction that is still fading out, since UpdateReactions keeps
        // controlling Idle until that fade ends.
        TimedAnimation current = (reactionExpression != null) ? reactionExpression : lastReactionExpression;
        return current != null && current.RemoveTiredIdle;
    }

    public void PlayConfused()
    {
        if (!IsPlayingReaction())
        {
            // A three-second confused face plus the head-scratch reaction, skipped entirely while
            // another reaction runs.
            PushFacialExpression(AnimationConstants.Facial.Confused, 3);
            PlayReaction(AnimationConstants.Reaction.ScratchHead);
        }
    }

    public float GetFatBlendAmount()
    {
        // FatBlend is scaled to 0..100.
        return FatBlend * 100f;
    }

    public Renderer GetMesh()
    {
        return skinnedMesh;
    }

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
        // A depth-first, pre-order search in which the first transform whose name matches exactly
        // is returned. The out value is null when nothing matches.
        bone = null;

        //if we found it, then don't traverse anymore
        if (current.name.Equals(name))
            bone = current;
        else
        {
            // The loop returns as soon as a subtree reports a match, so later siblings are not
            // searched.
            for (int i = 0; i < current.transform.childCount; i++)
            {
                //once we've found it stop checking
                if (TryGetBoneInHierarchy(current.GetChild(i), name, out bone))
                    return true;
            }
        }

        return bone != null;
    }

    public void SetWardrobe(WardrobeDataModel wardrobe)
    {
        Utils.DebugLog.Info("[Player] Settings wardrobe to {0}", wardrobe != null ? wardrobe.ItemId : "nothing");

        // The previous item is unequipped and destroyed before a new one is created, so only one
        // wardrobe object is kept at a time.
        if (currentWardrobe != null)
        {
            currentWardrobe.UnEquip();
            Destroy(currentWardrobe);
            currentWardrobe = null;
        }

        // The manager's stored wardrobe is updated even when the argument is null.
        MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe = wardrobe;

        // An entry without a prefab name clears the wardrobe without creating a replacement.
        if (wardrobe != null && !string.IsNullOrEmpty(wardrobe.PrefabName))
        {
            currentWardrobe = Instantiate<PlayerWardrobe>(wardrobe.LoadedWardrobeItem);
            currentWardrobe.Equip(this);
            // The new item is parented to the player after Equip has run.
            currentWardrobe.transform.parent = transform;
        }
    }

    public void SetWardrobeColor(bool active)
    {
        if (currentWardrobe != null)
        {
            // Active selects the sleeping tint; otherwise the wardrobe goes back to plain white.
            currentWardrobe.SetColor(active ? sleepingColor : Color.white);
        }
    }

    public Vector3 CameraPosition()
    {
        return cameraTransform.position;
    }

    public Vector3 PlayerPosition()
    {
        return playerTransform.position;
    }

    public void ResetCameraPosition()
    {
        // Restores the local offset captured in Start.
        MonoBehaviourSingleton<Player>.Instance.cameraTransform.localPosition = originalCameraPos;
    }

    public void RotateTowards(Vector3 rotation)
    {
        // The coroutine is started by its name, so it can be stopped by name as well.
        StartCoroutine("UpdateRotation", rotation);
    }

    IEnumerator UpdateRotation(Vector3 rotation)
    {
        float time = 0f;
        // The Vector3 is taken as Euler angles in degrees.
        Quaternion orientation = Quaternion.Euler(rotation);
        while (time < 1f)
        {
            // Lerping from the current rotation with a growing fraction closes the gap faster than
            // a linear turn and reaches the target when the fraction reaches 1.
            transform.rotation = Quaternion.Lerp(transform.rotation, orientation, time);
            // The fraction grows by half a fixed step per fixed update, e.g. 0.02 s steps give
            // 0.01 each, so the turn takes 100 steps or about two seconds.
            time += Time.fixedDeltaTime * 0.5f;
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    private bool RestorePosition(Vector3 from, Vector3 to, float speed)
    {
        Vector3 pos = transform.position;
        // Moves from the given start point rather than the current position. MoveTowards never
        // overshoots, so the exact comparison below becomes true on arrival.
        pos = Vector3.MoveTowards(from, to, speed * Time.deltaTime);
        transform.position = pos;

        return transform.position == to;
    }

    private float Rotate(float angleToBeRotated, float speed)
    {
        Vector3 angle = transform.localEulerAngles;
        // LerpAngle takes the shorter way around the 360° wrap, e.g. from 350° toward 10° it
        // passes through 0°.
        angle.y = Mathf.LerpAngle(angle.y, angleToBeRotated, speed * Time.deltaTime);
        transform.localEulerAngles = angle;
        return angle.y;
    }

    /// <summary>
    /// Handle when an animation event occurs within the character's animations.
    /// </summary>
    private void OnAnimationEvent(GameObject sender, string eventName)
    {
        // The event goes to the active game state first, then to the sound manager for any
        // matching sound.
        MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState.OnAnimationEvent(sender, eventName);
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySoundByPlayerAnimEvent(eventName);
    }

    public void SetPowerupColor()
    {
        // Starts or restarts the pulse. UpdateColor moves it from SHOW to STAY to HIDE and finally
        // to NONE.
        powerupEffectState = PowerupEffectState.SHOW;
    }

    private void UpdateColor()
    {
        // NONE means no pulse is running, so the wardrobe colour is left untouched.
        if (powerupEffectState == PowerupEffectState.NONE)
            return;

        if (powerupEffectState == PowerupEffectState.HIDE)
        {
            effectColor -= Time.deltaTime * fadeOutSpeed;
            // Fading out at fadeOutSpeed 0.5 from 2 down to 1 takes two seconds. The brightness is
            // reset to exactly 1 on the way to NONE.
            if (effectColor <= 1)
            {
                powerupEffectState = PowerupEffectState.NONE;
                effectColor = 1;
            }


        }
        else if (powerupEffectState == PowerupEffectState.STAY)
        {
            // STAY holds the peak until one second has passed.
            effectTime += Time.deltaTime;
            if (effectTime >= 1)
            {
                powerupEffectState = PowerupEffectState.HIDE;
            }
        }
        else if (powerupEffectState == PowerupEffectState.SHOW)
        {
            // Fading in at fadeInSpeed 0.5 takes two seconds, from 1 up to 2.
            effectColor += Time.deltaTime * fadeInSpeed;
            if (effectColor >= 2)
            {
                // effectTime starts from 0, so STAY holds full brightness for a second before HIDE.
                effectTime = 0;
                powerupEffectState = PowerupEffectState.STAY;
            }
        }

        // Applied every frame the pulse runs, including the final frame, which leaves the wardrobe
        // white at brightness 1.
        if (currentWardrobe != null)
        {
            currentWardrobe.SetColor(new Color(effectColor, effectColor, effectColor));
        }
    }

    public enum PowerupEffectState
    {
        NONE = 0,
        HIDE = 1,
        STAY = 2,
        SHOW = 3
    };
}
