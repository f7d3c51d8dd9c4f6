/*
 * A stat with no upper clamp: restoring and consuming enforce only Min. For the XP resource, each
 * change is turned into a level-progress fraction that is published as an event and rolled into
 * level-ups. SetXpPercent calls itself after each level increment, so overflow XP counts toward
 * the next level.
 */
using UnityEngine;
using Utils;

public class DynamicStat : BaseStat
{
    public DynamicStat(StatDataModel model) : base(model)
    {
    }

    protected DynamicStat(DynamicStat stat) : base(stat)
    {
    }

    public override void Restore()
    {
        float _previousValue = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<float>(Name + "CurrentValue", InitialValue);
        // Using the value itself as the upper bound makes this a lower clamp only, so a saved
        // value above Max is kept.
        Value = Mathf.Clamp(_previousValue, Min, _previousValue);
        DebugLog.Warning("[DynamicStat {0}] Previous Value {1} - Final Value {2}", Name, _previousValue, Value);
    }

    public override void Consume(float amount, float multiplier = 1.0f)
    {
        float newAmount = Value + amount * multiplier * modifiedValue;
        Value = Mathf.Clamp(newAmount, Min, newAmount);

        if (ResourceType == Resource.ResourceType.XP)
        {
            SetXpPercent(newAmount);
        }
    }

    public void SetXpPercent(float newValue)
    {

        PlayerLevelDataModel playerLevelData = MonoBehaviourSingleton<PlayerManager>.Instance.GetLevelData(PlayerManager.Instance.Level);

        float actualProgress = Mathf.Clamp(newValue, Min, newValue);
        float adjustedProgress = Mathf.Clamp(newValue, Min, playerLevelData.XP);

        int _maxXPLevel = playerLevelData.XP;

        // XP beyond the current level's threshold, truncated to int; e.g. a threshold of 250 and
        // progress of 300 give 50.
        int overflowXP = actualProgress > _maxXPLevel ? (int)(actualProgress - _maxXPLevel) : 0;
        
        float xpPercent;
        if (PlayerManager.Instance.Level > 1)
        {
            PlayerLevelDataModel previousLevelData = MonoBehaviourSingleton<PlayerManager>.Instance.GetLevelData(PlayerManager.Instance.Level - 1);

            // A value below the previous threshold is read as relative to it, e.g. a previous
            // threshold of 100 and a value of 50 give 150 before rescaling over the 100 to 250
            // range.
            if (adjustedProgress < previousLevelData.XP)
            {
                adjustedProgress += previousLevelData.XP;
            }

            xpPercent = MathUtils.Map(adjustedProgress, previousLevelData.XP, playerLevelData.XP, 0f, 1f);

        }
        else
        {
            xpPercent = MathUtils.Map(adjustedProgress, 0, playerLevelData.XP, 0f, 1f);
        }

        PlayerManager.Instance.XpPercent = xpPercent;

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.XPUpdateEvent
        {
            Delay = xpPercent < 1f ? 1 : 0
        });

        // Levels up once per call and recurses with the overflow, so a large gain climbs several
        // levels until no overflow remains or MaxLevels is reached.
        if (overflowXP > 0 && PlayerManager.Instance.Level < PlayerManager.Instance.MaxLevels)
        {
            MonoBehaviourSingleton<PlayerManager>.Instance.IncrementLevel();
            SetXpPercent(overflowXP);
        }

    }

    public override BaseStat DeepCopy()
    {
        return new DynamicStat(this);
    }
}
