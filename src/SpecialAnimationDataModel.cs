/*
 * Reads one special animation entry from the base model's properties: an id, a type string,
 * inactivity bounds and a list of animation names. EAnimationType parses the type string on first
 * use, and Animations copies the JSON array on first use; both are cached afterwards. The
 * real-time bounds turn -1 or below into an unbounded value. RandomAnimation draws from the cached
 * names and avoids pushups while the player is fat.
 */
using PlayFab.Json;
using System;
using System.Collections.Generic;

public class SpecialAnimationDataModel : BaseDataModel
{
    /// <summary>
    /// The aliases are the names matched against Animations entries, as RandomAnimation does with
    /// the pushups alias.
    /// </summary>
    public enum EnumAnimationString
	{
        NONE = 0,
        [Utils.FieldAlias("body_builder")]
        BODY_BUILDER = 7,
        [Utils.FieldAlias("pushups")]
        PUSHUPS = 10,
		[Utils.FieldAlias("stretch")]
		STRETCH = 11,
		[Utils.FieldAlias("funny_faces")]
		FUNNY_FACES = 12,
		[Utils.FieldAlias("hungry")]
		HUNGRY = 13,
		[Utils.FieldAlias("farting")]
		FARTING = 15,
        [Utils.FieldAlias("robot")]
        ROBOT_DANCING = 16,
		[Utils.FieldAlias("scratch_head")]
		SCRATCH_HEAD = 18,
		[Utils.FieldAlias("sit_tired")]
		SIT_TIRED = 21
	}

    public enum EnumAnimationType
    {
        NONE,
        [Utils.FieldAlias("less_one_minute")]
        LESS_ONE_MINUTE,
        [Utils.FieldAlias("more_than_one_hour")]
        MORE_THAN_ONE_HOUR,
        [Utils.FieldAlias("more_than_one_day")]
        MORE_THAN_ONE_DAY,
        [Utils.FieldAlias("hunger")]
        HUNGER,
        [Utils.FieldAlias("activity_perfect")]
        ACTIVITY_PERFECT,
        [Utils.FieldAlias("press_stuff")]
        PRESS_STUFF
    }

    EnumAnimationType _eAnimationType;
    public EnumAnimationType EAnimationType
    {
        get
        {
            // NONE doubles as the not-yet-parsed marker, so a type string that yields NONE is
            // parsed again on every read.
            if (_eAnimationType == EnumAnimationType.NONE)
            {
                _eAnimationType = Utils.EnumUtils.ToEnum<EnumAnimationType>(AnimationType);
            }

            return _eAnimationType;
        }
    }

    public int AnimationId
    {
        get
        {
            return GetProperty<int>(0, "AnimationId");
        }
        private set
        {
            SetProperty<int>(value, "AnimationId");
        }
    }

    public string AnimationType
    {
        get
        {
            return GetProperty<string>(string.Empty, "AnimationType");
        }
        private set
        {
            SetProperty<string>(value, "AnimationType");
        }
    }

    public long MinInactivityTime
    {
        get
        {
            return GetProperty<long>(0, "MinInactivityTime");
        }
        private set
        {
            SetProperty<long>(value, "MinInactivityTime");
        }
    }

    public long MaxInactivityTime
    {
        get
        {
            return GetProperty<long>(0, "MaxInactivityTime");
        }
        private set
        {
            SetProperty<long>(value, "MaxInactivityTime");
        }
    }

    List<string> _animations;
    public List<string> Animations
    {
        get
        {
            // The list is built once, so later changes to the stored property are not seen. Each
            // array element is cast to string, so a non-string element throws
            // InvalidCastException.
            if (_animations == null)
            {
                _animations = new List<string>();
                JsonArray animations = GetProperty<JsonArray>("Animations");
                foreach (string anim in animations)
                {
                    _animations.Add(anim);
                }
            }
            return _animations;
        }
    }

    public long MinInactivityRealTime
    {
        get
        {
            // Any value of -1 or below means no bound and becomes long.MaxValue, so no real
            // inactivity time exceeds it.
            if (MinInactivityTime <= -1)
                return long.MaxValue;
            else
                return MinInactivityTime;
        }
    }

    public long MaxInactivityRealTime
    {
        get
        {
            if (MaxInactivityTime <= -1)
                return long.MaxValue;
            else
                return MaxInactivityTime;
        }
    }

    public string RandomAnimation
    {
        get
        {
            // With an empty list, Random.Range(0, 0) returns 0 and the indexing below throws
            // ArgumentOutOfRangeException.
            int index = UnityEngine.Random.Range(0, Animations.Count);

            // Random pushups animations pick up is not acceptable when player is fat; with nothing
            // else listed, no animation (an empty name) is picked.
            while (Animations[index].Equals(EnumAnimationString.PUSHUPS.AliasAttribute()) && Player.Instance.Fat > 0)
            {
                // The loop redraws until a non-pushups name comes up; without this check, a list
                // holding only pushups would loop forever.
                if (Animations.TrueForAll(anim => anim.Equals(EnumAnimationString.PUSHUPS.AliasAttribute())))
                    return string.Empty;
                index = UnityEngine.Random.Range(0, Animations.Count);
            }

            return Animations[index];
        }
    }
}
