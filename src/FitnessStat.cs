/*
 * Handles the FAT, MUSCLE and THIN resources, whose combined total is held to MaxLimitValue. When
 * one of them grows, Consume asks StatsManager for the other two. If the new total would pass the
 * limit, the excess is removed from the others through StatsManager.AddResource and this stat
 * keeps its own gain. Restore adds an offline gain to saved FAT unless a no-weight-gain powerup is
 * active, and any change in Value raises a weight update computed from FitnessManager.
 */
using UnityEngine;
using Utils;

public class FitnessStat : DynamicStat
{
    protected const float MaxLimitValue = 120.0f;

    public FitnessStat(StatDataModel model) : base(model)
    {
    }

    protected FitnessStat(FitnessStat stat) : base(stat)
    {
    }

   
    public override void Restore()
    {
        // Only FAT without the no-weight-gain powerup gains while suspended; other stats, and FAT
        // with the powerup, use DynamicStat's restore, which clamps the saved value at Min only.
        if (StatType == StatDataModel.EnumStatsType.FAT && !MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasNoWeightGain)
        {
            string key = Name + "CurrentValue";
            float _previousValue = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<float>(key, InitialValue);
            float amount = (float)StringToFormula.Eval(RestoreFormula) * modifiedRestoreFormula;
            // Unlike the inherited restore, this result is clamped to Max as well as Min.
            float finalValue = Mathf.Clamp(_previousValue + amount, Min, Max);
            Value = finalValue;
            // A gain above 15 is only logged as an error; the value is still applied.
            if ((finalValue - _previousValue) > 15)
            {
                DebugLog.Error("[FitnessStat] Fat restore really high! Check user settings! {0} - {1} - {2} Restore Formula: {3}", _previousValue, finalValue, Timers.ElapsedSuspendTime, RestoreFormula);
            }

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent
            {
                ResourceType = EnumUtils.ToEnum<Resource.ResourceType>(Name),
                CurrentValue = (uint)Value,
                Source = "FitnessStat.Restore"
            });

            DebugLog.Warning("[FitnessStat {0}] Previous Value {1} - Restore Amount {2} - Final Value {3} - Time {4}", Name, _previousValue, amount, Value, Timers.ElapsedSuspendTime);
        }
        else
        {
            base.Restore();
        }
    }

    public override void Consume(float amount, float multiplier = 1.0f)
    {
        // Weight is read before any change so the event below can report the difference.
        float currentWeight = MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight;
        float lastValue = Value;

        float newDeltaAmount = amount * multiplier * modifiedValue;

        // Only gains need the shared limit; a zero or negative delta is clamped to [Min, Max]
        // alone.
        if (newDeltaAmount > 0) { 
            // Adding Weight - Need to check limits
            float currentFat = MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT);
            float currentMuscle = MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE);
            float currentThin = MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN);

            float newValue = 0;
            float finalValue = Mathf.Clamp(Value + newDeltaAmount, Min, Max);            

            // Each limit helper returns the cap for this stat and may lower the other two stats as
            // a side effect.
            if (StatType == StatDataModel.EnumStatsType.FAT)
            {
                newValue = ApplyFatLimits(currentMuscle, currentThin, finalValue);
            }
            else if (StatType == StatDataModel.EnumStatsType.MUSCLE)
            {
                newValue = ApplyMuscleLimits(currentFat, currentThin, finalValue);
            }
            else if (StatType == StatDataModel.EnumStatsType.THIN)
            {
                newValue = ApplyThinLimits(currentFat, currentMuscle, finalValue);
            }

            newValue = Mathf.Min(Max, newValue);

            // The helpers return at least finalValue, except ApplyThinLimits while fat remains, so
            // this normally keeps finalValue; with fat present a THIN gain is capped at its
            // current Value.
            Value = Mathf.Clamp(finalValue, Min, newValue);
        }
        else
        {
            // Do not need to check limits to remove weight
            Value = Mathf.Clamp(Value + newDeltaAmount, Min, Max);
        }

        if (Value != lastValue)
        {
            // LbsLost converts the drop in weight by the kilogram-to-pound factor, e.g. a weight
            // falling from 60 to 59 reports 2.20462, and a gain gives a negative value.
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.WeightUpdateEvent
            {
                Weight = MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight,
                LbsLost = (currentWeight - MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight) * 2.20462f,
                Delay = 0.0f
            });
        }
    }

    private float ApplyFatLimits(float currentMuscle, float currentThin, float newAmount)
    {
        // The room left for fat is the limit minus muscle and thin; e.g. muscle 50 and thin 30
        // leave 40, so a new fat value of 50 gives deltaTotal 10.
        float maxValueForStat = MaxLimitValue - (currentMuscle + currentThin);
        float deltaTotal = newAmount - maxValueForStat;
        if (deltaTotal > 0)
        {
            // The excess comes wholly from THIN when there is any, otherwise from MUSCLE; in the
            // example THIN drops by 10.
            if (currentThin <= 0)
            {
                // Substract from Muscle
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.MUSCLE, -deltaTotal, 1);
            }
            else
            {
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.THIN, -deltaTotal, 1);
            }
            // Raising the cap by the excess makes it equal newAmount, so fat keeps its full gain.
            maxValueForStat += deltaTotal;

        }
        return maxValueForStat;
    }

    private float ApplyMuscleLimits(float currentFat, float currentThin, float newAmount)
    {
        float maxValueForStat = MaxLimitValue - (currentFat + currentThin);
        float deltaTotal = newAmount - maxValueForStat;
        if (deltaTotal > 0)
        {
            // Muscle takes its excess from FAT when THIN is empty, from THIN when FAT is empty,
            // and half from each otherwise; e.g. fat 40, thin 20 and a new muscle value of 70 give
            // an excess of 10, with 5 taken from each.
            if (currentThin <= 0)
            {
                // Substract from Fat
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, -deltaTotal, 1);
            }
            else if(currentFat <= 0)
            {
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.THIN, -deltaTotal, 1);
            }
            else
            {
                //remove half from fat and half from thin
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, -deltaTotal * 0.5f, 1);
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.THIN, -deltaTotal * 0.5f, 1);
            }
            maxValueForStat += deltaTotal;
        }
        return maxValueForStat;
    }

    private float ApplyThinLimits(float currentFat, float currentMuscle, float newAmount)
    {

        //If has fat return to this stat
        if (currentFat > 0)
        {
            // Returning the current Value as the cap means THIN cannot grow at all while any fat
            // remains.
            return Value;
        }

        float maxValueForStat = MaxLimitValue - (currentFat + currentMuscle);
        float deltaTotal = newAmount - maxValueForStat;
        // With no fat left, the room for THIN is the limit minus muscle, and the excess is taken
        // from MUSCLE.
        if (deltaTotal > 0)
        {
            if (currentFat <= 0)
            {
                // Substract from muscle
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.MUSCLE, -deltaTotal, 1);
            }
            else
            {
                //remove half from fat and half from muscle
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, -deltaTotal * 0.5f, 1);
                MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.MUSCLE, -deltaTotal * 0.5f, 1);
            }
            maxValueForStat += deltaTotal;
        }
        return maxValueForStat;
    }

    public override BaseStat DeepCopy()
    {
        return new FitnessStat(this);
    }
}
